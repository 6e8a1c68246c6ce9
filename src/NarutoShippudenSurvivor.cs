/*
 * Builds the playable character and registers it through SurvivorBase. It sets body stats,
 * renderer materials, hitboxes, entity state machines, skills with two locked alternatives, skins,
 * an AI master and global stat and damage hooks. InitializeCharacter runs these steps in a fixed
 * order because later steps read what earlier ones produce. The clone combo def made during skill
 * setup goes to ShadowClones, Four Tails and Kurama content are linked only after both are
 * initialised, and hitboxes are sized only after the model is scaled. Two static handlers adjust
 * movement and attack speed from buffs and push enemies killed by a primary combo finisher.
 */
using BepInEx.Configuration;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Modules.Characters;
using NarutoShippudenMod.Survivors.NarutoShippuden.Bonds;
using NarutoShippudenMod.Survivors.NarutoShippuden.Boss;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using NarutoShippudenMod.Survivors.NarutoShippuden.Items;
using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    /// <summary>
    /// The string overrides below give SurvivorBase the names of the asset bundle and of the body,
    /// master, model and display prefabs.
    /// </summary>
    public class NarutoShippudenSurvivor : SurvivorBase<NarutoShippudenSurvivor>
    {
        public override string assetBundleName => "narutoshippudenbundle";
        public override string bodyName => "QuaneniaNarutoShippudenBody";
        public override string masterName => "QuaneniaNarutoShippudenMonsterMaster";
        public override string modelPrefabName => "mdlNarutoShippuden";
        public override string displayPrefabName => "NarutoShippudenDisplay";
        /// <summary>
        /// Every language token built in this class starts with this prefix, for example
        /// SHIPPUDEN_PREFIX + "NAME".
        /// </summary>
        public const string SHIPPUDEN_PREFIX = "QUANENIA_NARUTOSHIPPUDEN_";
        public override string survivorTokenPrefix => SHIPPUDEN_PREFIX;

        /// <summary>
        /// A second primary skill def, built in AddPrimarySkills but never added to this body's
        /// skill families; InitializeCharacter hands it to ShadowClones.Init, so that call must
        /// come after InitializeSkills.
        /// </summary>
        private RoR2.Skills.SkillDef cloneCombo;

        /// <summary>
        /// Expression-bodied, so each read builds a fresh BodyInfo and loads the portrait from
        /// assetBundle again; assetBundle must therefore be set before this is read. podPrefab is
        /// null, so no drop pod prefab is supplied.
        /// </summary>
        public override BodyInfo bodyInfo => new BodyInfo
        {
            bodyName = bodyName,
            bodyNameToken = SHIPPUDEN_PREFIX + "NAME",
            subtitleNameToken = SHIPPUDEN_PREFIX + "SUBTITLE",

            characterPortrait = assetBundle.LoadAsset<Texture>("texNarutoShippudenIcon"),
            bodyColor = new Color(1f, 0.6f, 0.15f),
            sortPosition = 103f,

            crosshair = Asset.LoadCrosshair("SimpleDot"),
            podPrefab = null,

            maxHealth = 130f,
            healthRegen = 2.5f,
            armor = 15f,
            damage = 12f,
            moveSpeed = 7f,
            jumpCount = 2
        };

        public override CustomRendererInfo[] customRendererInfos
        {
            // Also a fresh array on every read. Each entry pairs a child name on the model with a
            // material; KuramaLook.ChakraMaterial and LinkMaterial wrap the loaded material, with
            // the second argument true only for the hands entries.
            get => new CustomRendererInfo[]
            {
                new CustomRendererInfo { childName = "NarutoShippudenBody",  material = Materials.LoadMaterial(assetBundle, "matNarutoShippudenBody") },
                new CustomRendererInfo { childName = "NarutoShippudenEyes",  material = Materials.LoadMaterial(assetBundle, "matNarutoShippudenEyes") },
                new CustomRendererInfo { childName = "FourTailsBody",         material = Materials.LoadMaterial(assetBundle, "matFourTailsBody") },
                new CustomRendererInfo { childName = "FourTailsEyes",         material = Materials.LoadMaterial(assetBundle, "matFourTailsEyes") },
                new CustomRendererInfo { childName = "NarutoSkinBody",       material = Materials.LoadMaterial(assetBundle, "matNarutoSkinBody") },
                new CustomRendererInfo { childName = "NarutoSkinCloakBody",  material = Materials.LoadMaterial(assetBundle, "matNarutoSkinCloakBody") },
                new CustomRendererInfo { childName = "NarutoSkinCloak",      material = Materials.LoadMaterial(assetBundle, "matNarutoSkinCloak") },
                new CustomRendererInfo { childName = "KuramaBody",            material = KuramaLook.ChakraMaterial(Materials.LoadMaterial(assetBundle, "matKuramaBody"), false) },
                new CustomRendererInfo { childName = "KuramaEyes",            material = Materials.LoadMaterial(assetBundle, "matKuramaEyes") },
                new CustomRendererInfo { childName = "KuramaFire",            material = Materials.LoadMaterial(assetBundle, "matKuramaFire") },
                new CustomRendererInfo { childName = "KuramaHands",           material = KuramaLook.ChakraMaterial(Materials.LoadMaterial(assetBundle, "matKuramaHands"), true) },
                new CustomRendererInfo { childName = "LinkBody",              material = KuramaLook.LinkMaterial(Materials.LoadMaterial(assetBundle, "matLinkBody"), false) },
                new CustomRendererInfo { childName = "LinkEyes",              material = Materials.LoadMaterial(assetBundle, "matLinkEyes") },
                new CustomRendererInfo { childName = "LinkJacket",            material = KuramaLook.LinkMaterial(Materials.LoadMaterial(assetBundle, "matLinkJacket"), false) },
                new CustomRendererInfo { childName = "LinkFire",              material = Materials.LoadMaterial(assetBundle, "matLinkFire") },
                new CustomRendererInfo { childName = "LinkHands",             material = KuramaLook.LinkMaterial(Materials.LoadMaterial(assetBundle, "matLinkHands"), true) },
                new CustomRendererInfo { childName = "NarutoKunai",           material = Materials.LoadMaterial(assetBundle, "matNarutoKunai") }
            };
        }

        /// <summary>
        /// Returns null, so no unlockable is supplied for the body itself; only the Rendan and Talk
        /// skill variants are gated, in UnlockablesOfAlternatives.
        /// </summary>
        public override UnlockableDef characterUnlockableDef => null;

        /// <summary>
        /// No item display rules are supplied for this body.
        /// </summary>
        public override ItemDisplaysBase itemDisplays => null;

        /// <summary>
        /// These are filled through the protected setters, not in this class; InitializeCharacter
        /// uses bodyPrefab and characterModelObject without checks, while displayPrefab is always
        /// null-checked before use.
        /// </summary>
        public override AssetBundle assetBundle { get; protected set; }

        public override GameObject bodyPrefab { get; protected set; }
        public override CharacterBody prefabCharacterBody { get; protected set; }
        public override GameObject characterModelObject { get; protected set; }
        public override CharacterModel prefabCharacterModel { get; protected set; }
        public override GameObject displayPrefab { get; protected set; }

        public override void InitializeCharacter()
        {
            // Must come first: the prefab and model properties used by every later step are not
            // assigned anywhere in this class.
            base.InitializeCharacter();

            // Scaling happens before AdditionalBodySetup so CreateHitboxTransform sees the final
            // lossyScale when converting hitbox sizes.
            characterModelObject.transform.localScale = Vector3.one * ShippudenStaticValues.modelScale;
            // The display prefab may be absent, so it is scaled only when present; the same check
            // guards every later use of displayPrefab.
            if (displayPrefab) displayPrefab.transform.localScale = Vector3.one * ShippudenStaticValues.modelScale;

            ShippudenStates.Init();
            ShippudenTokens.Init();

            StormVoice.Init(new[] { "NarutoShippuden_Voices.bnk", "NarutoShippuden_Sfx.bnk" });
            // The silent predicate gets an object, looks up its CharacterBody and answers with
            // ShadowClones.IsClone for it.
            StormVoice.silent = body => ShadowClones.IsClone(body.GetComponent<CharacterBody>());
            ShippudenAssets.Init(assetBundle);
            ShippudenBuffs.Init(assetBundle);
            NarutoKizuna.Init(assetBundle);
            NarutoGift.Init();

            // InitializeSkills inside this sequence fills cloneCombo and calls
            // KuramaContent.AddChoice, which therefore runs before KuramaContent.Init further
            // down.
            InitializeEntityStateMachines();
            InitializeSkills();
            InitializeSkins();
            InitializeCharacterMaster();

            // Runs after the model was scaled at the top of this method, which the hitbox
            // conversion depends on.
            AdditionalBodySetup();

            // Handlers are added with +=, so calling InitializeCharacter twice would register each
            // one twice.
            AddHooks();

            // Needs cloneCombo, which is null until InitializeSkills has run.
            ShadowClones.Init(bodyPrefab, cloneCombo);

            // Reads ShadowClones.cloneBodyPrefab only after ShadowClones.Init has been given the
            // body prefab.
            ShippudenSkins.DressClones(ShadowClones.cloneBodyPrefab);

            FourTailsTokens.Init();
            FourTailsContent.Init(assetBundle, bodyName);
            FourTailsContent.AddHooks();

            KuramaContent.Init(assetBundle, bodyName);
            KuramaContent.AddHooks();
            LinkContent.Init(assetBundle);
            LinkContent.AddHooks();
            // Links the Four Tails definition to the Kurama content's choice; both Init calls
            // above must have run first.
            FourTailsContent.definition.choice = KuramaContent.fourChoice;

            // Components added to the prefab are carried by every body instantiated from it; these
            // three go on the body root, while tail physics and FourTailsChakra go on the model
            // object.
            bodyPrefab.AddComponent<KuramaOrbs>();
            bodyPrefab.AddComponent<LinkTracker>();
            bodyPrefab.AddComponent<FormController>();
            TailPhysics.Setup(characterModelObject);
            characterModelObject.AddComponent<FourTailsChakra>();

            // The lobby voice component goes only on the display prefab, and only when it exists.
            bodyPrefab.AddComponent<NarutoVoice>();
            if (displayPrefab) displayPrefab.AddComponent<NarutoLobbyVoice>();

            // Runs after all body components above have been added, so NarutoBoss receives the
            // prefab with them in place.
            NarutoBoss.Init(bodyPrefab, assetBundle);

            NarutoItems.Init(assetBundle);
        }

        /// <summary>
        /// Adds hitboxes, the intro state, model tilt and cloth physics, the death state, ragdoll
        /// and sound bank loaders; called once from InitializeCharacter after skins and the master
        /// are set up.
        /// </summary>
        private void AdditionalBodySetup()
        {
            AddHitboxes();

            // Stores NarutoIntro as the body's preferred initial state; this is separate from the
            // SpawnTeleporterState given to the Body machine in InitializeEntityStateMachines.
            prefabCharacterBody.preferredInitialStateType = new EntityStates.SerializableEntityStateType(typeof(NarutoIntro));

            characterModelObject.AddComponent<ModelTilt>();
            characterModelObject.AddComponent<KuramaChakra>();
            SkinClothPhysics.Setup(characterModelObject);
            // Cloth physics is set up on both the in-game model and the display prefab, the latter
            // only if present.
            if (displayPrefab) SkinClothPhysics.Setup(displayPrefab);

            // Reuses the game's Commando death state; GetComponent assumes the prefab already has
            // a CharacterDeathBehavior.
            bodyPrefab.GetComponent<CharacterDeathBehavior>().deathState = new EntityStates.SerializableEntityStateType(typeof(EntityStates.Commando.DeathState));

            Ragdoll.Setup(characterModelObject);

            // Each prefab gets its own SoundbankLoader with the same soundbank list; the null
            // check skips a missing display prefab.
            foreach (GameObject target in new[] { bodyPrefab, displayPrefab })
            {
                if (target)
                {
                    var loader = target.AddComponent<RoR2.WwiseUtils.SoundbankLoader>();
                    loader.soundbankStrings = ShippudenSounds.soundbanks;
                }
            }
        }

        /// <summary>
        /// Creates seven hitbox groups of one box each; offsets and sizes are given in world units,
        /// x sideways, y up and z forward from the model root, and CreateHitboxTransform converts
        /// them.
        /// </summary>
        public void AddHitboxes()
        {
            Prefabs.SetupHitBoxGroup(characterModelObject, "UzumakiGroup", new Transform[]
            {
                CreateHitboxTransform("UzumakiHitbox", new Vector3(0f, 1.1f, 1.5f), new Vector3(3f, 2.6f, 3.2f)),
            });

            Prefabs.SetupHitBoxGroup(characterModelObject, "UzumakiWideGroup", new Transform[]
            {
                CreateHitboxTransform("UzumakiWideHitbox", new Vector3(0f, 1.2f, 1.6f), new Vector3(4.2f, 3.4f, 3.6f)),
            });

            Prefabs.SetupHitBoxGroup(characterModelObject, "UzumakiFrogGroup", new Transform[]
            {
                CreateHitboxTransform("UzumakiFrogHitbox", new Vector3(0f, 1.3f, 2.4f), new Vector3(6.3f, 5.1f, 5.4f)),
            });

            // The Fuma box is fumaSize wide and deep but half as tall, 5.2 by 2.6 by 5.2, centred
            // at y 1 with no forward offset, so it surrounds the character and spans y -0.3 to
            // 2.3.
            float fumaSize = 5.2f;
            Prefabs.SetupHitBoxGroup(characterModelObject, "FumaGroup", new Transform[]
            {
                CreateHitboxTransform("FumaHitbox", new Vector3(0f, 1f, 0f), new Vector3(fumaSize, fumaSize * 0.5f, fumaSize)),
            });

            // Centring at armLength / 2 with depth armLength makes the box start at the model
            // root: with 6.4 it is centred at z 3.2 and spans z 0 to 6.4.
            float armLength = 6.4f;
            Prefabs.SetupHitBoxGroup(characterModelObject, "FourArmGroup", new Transform[]
            {
                CreateHitboxTransform("FourArmHitbox", new Vector3(0f, 1f, armLength / 2), new Vector3(3.6f, 3f, armLength)),
            });

            Prefabs.SetupHitBoxGroup(characterModelObject, "FourAirGroup", new Transform[]
            {
                CreateHitboxTransform("FourAirHitbox", new Vector3(0f, 0.8f, 2f), new Vector3(4.4f, 4.4f, 4.6f)),
            });

            // The largest box here, 8 wide, 4 tall and 6.5 deep, centred 2.6 forward, so it
            // reaches z 5.85 and extends 0.65 behind the root.
            Prefabs.SetupHitBoxGroup(characterModelObject, "LinkCrushGroup", new Transform[]
            {
                CreateHitboxTransform("LinkCrushHitbox", new Vector3(0f, 1.3f, 2.6f), new Vector3(8f, 4f, 6.5f)),
            });
        }

        /// <summary>
        /// Divides by the parent's lossyScale per axis so callers can pass world-space values: with
        /// a lossyScale of 0.5, a z offset of 1.5 becomes 3 local units, which is 1.5 world units
        /// again.
        /// </summary>
        private Transform CreateHitboxTransform(string name, Vector3 localPosition, Vector3 size)
        {
            Transform parent = characterModelObject.transform;
            Transform hitboxTransform = new GameObject(name).transform;
            // Passing false keeps the new object's local values rather than its world pose, so the
            // values set below stay purely local.
            hitboxTransform.SetParent(parent, false);
            Vector3 scale = parent.lossyScale;
            hitboxTransform.localPosition = new Vector3(
                localPosition.x / scale.x,
                localPosition.y / scale.y,
                localPosition.z / scale.z);
            hitboxTransform.localScale = new Vector3(
                size.x / scale.x,
                size.y / scale.y,
                size.z / scale.z);
            return hitboxTransform;
        }

        /// <summary>
        /// Clears existing machines and rebuilds them: "Body" runs ShippudenMain as its main state
        /// and starts in SpawnTeleporterState, and "Weapon" and "Weapon2" are extra machines. The
        /// primary runs on "Weapon" while every other skill here targets "Body", so the combo runs
        /// on its own machine.
        /// </summary>
        public override void InitializeEntityStateMachines()
        {
            Prefabs.ClearEntityStateMachines(bodyPrefab);

            Prefabs.AddMainEntityStateMachine(bodyPrefab, "Body", typeof(ShippudenMain), typeof(EntityStates.SpawnTeleporterState));

            Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon");
            Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon2");
        }

        public override void InitializeSkills()
        {
            // Removes generic skills already on the prefab so each slot's family below is created
            // fresh.
            Skills.ClearGenericSkills(bodyPrefab);
            AddPassiveSkill();

            AddPrimarySkills();

            AddSecondarySkills();

            AddUtilitySkills();

            AddSpecialSkills();

            KuramaTokens.Init();
            LinkTokens.Init();
            // Runs before KuramaContent.Init in InitializeCharacter; it takes the body prefab and
            // bundle directly.
            KuramaContent.AddChoice(bodyPrefab, assetBundle);
        }

        private void AddPassiveSkill()
        {
            // Sets only the passive's name, description and icon; no behaviour is attached here.
            bodyPrefab.GetComponent<SkillLocator>().passiveSkill = new SkillLocator.PassiveSkill
            {
                enabled = true,
                skillNameToken = SHIPPUDEN_PREFIX + "PASSIVE_NAME",
                skillDescriptionToken = SHIPPUDEN_PREFIX + "PASSIVE_DESCRIPTION",
                icon = assetBundle.LoadAsset<Sprite>("texNarutoShippudenPassiveIcon")
            };
        }

        private void AddPrimarySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Primary);

            var primary = Skills.CreateSkillDef<SlotSteppedSkillDef>(new SkillDefInfo
            (
                "NarutoShippudenUzumakiCombo",
                SHIPPUDEN_PREFIX + "PRIMARY_COMBO_NAME",
                SHIPPUDEN_PREFIX + "PRIMARY_COMBO_DESCRIPTION",
                assetBundle.LoadAsset<Sprite>("texNarutoShippudenPrimaryIcon"),
                new EntityStates.SerializableEntityStateType(typeof(ShippudenPrimary)),
                "Weapon",
                true));
            // stepCount and stepGraceDuration are set on the created def, not through
            // SkillDefInfo; the clone def below repeats both values, so the two combos match only
            // if edited together.
            primary.stepCount = 4;
            primary.stepGraceDuration = 0.6f;
            Skills.AddPrimarySkills(bodyPrefab, primary);

            // A separately named def with the same state, tokens and icon; it joins none of this
            // body's families and is kept only in cloneCombo.
            var cloneStep = Skills.CreateSkillDef<SlotSteppedSkillDef>(new SkillDefInfo
            (
                "NarutoShippudenCloneCombo",
                SHIPPUDEN_PREFIX + "PRIMARY_COMBO_NAME",
                SHIPPUDEN_PREFIX + "PRIMARY_COMBO_DESCRIPTION",
                assetBundle.LoadAsset<Sprite>("texNarutoShippudenPrimaryIcon"),
                new EntityStates.SerializableEntityStateType(typeof(ShippudenPrimary)),
                "Weapon",
                true));
            cloneStep.stepCount = 4;
            cloneStep.stepGraceDuration = 0.6f;
            cloneCombo = cloneStep;
        }

        private void AddSecondarySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Secondary);

            // One stock with a cooldown from ShippudenStaticValues.rasenganCooldown; it runs on
            // the Body machine at Skill priority and cancels sprinting when used.
            var rasengan = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "NarutoShippudenRasengan",
                skillNameToken = SHIPPUDEN_PREFIX + "SECONDARY_RASENGAN_NAME",
                skillDescriptionToken = SHIPPUDEN_PREFIX + "SECONDARY_RASENGAN_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texNarutoShippudenSecondaryIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(RasenganForm)),
                activationStateMachineName = "Body",
                interruptPriority = EntityStates.InterruptPriority.Skill,
                baseRechargeInterval = ShippudenStaticValues.rasenganCooldown,
                baseMaxStock = 1,
                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 1,
                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = true,
                beginSkillCooldownOnSkillEnd = false,
                isCombatSkill = true,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = true,
                forceSprintDuringState = false
            });
            Skills.AddSecondarySkills(bodyPrefab, rasengan);
        }

        private void AddUtilitySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Utility);

            // Same single-stock setup as Rasengan but at PrioritySkill interrupt priority and
            // without cancelling sprint.
            var fuma = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "NarutoShippudenFumaShuriken",
                skillNameToken = SHIPPUDEN_PREFIX + "UTILITY_FUMA_NAME",
                skillDescriptionToken = SHIPPUDEN_PREFIX + "UTILITY_FUMA_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texNarutoShippudenUtilityIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(FumaShuriken)),
                activationStateMachineName = "Body",
                interruptPriority = EntityStates.InterruptPriority.PrioritySkill,
                baseRechargeInterval = ShippudenStaticValues.fumaCooldown,
                baseMaxStock = 1,
                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 1,
                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = true,
                beginSkillCooldownOnSkillEnd = false,
                isCombatSkill = true,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = false,
                forceSprintDuringState = false
            });

            // Unlike the others, isCombatSkill is false and beginSkillCooldownOnSkillEnd is true,
            // so the recharge starts only when TalkNoJutsu ends.
            var talk = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "NarutoShippudenTalkNoJutsu",
                skillNameToken = SHIPPUDEN_PREFIX + "UTILITY_TALK_NAME",
                skillDescriptionToken = SHIPPUDEN_PREFIX + "UTILITY_TALK_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texNarutoShippudenTalkIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(TalkNoJutsu)),
                activationStateMachineName = "Body",
                interruptPriority = EntityStates.InterruptPriority.PrioritySkill,
                baseRechargeInterval = ShippudenStaticValues.talkCooldown,
                baseMaxStock = 1,
                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 1,
                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = true,
                beginSkillCooldownOnSkillEnd = true,
                isCombatSkill = false,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = true,
                forceSprintDuringState = false
            });
            // Variant order is fuma then talk; the unlockables passed next follow that order, so
            // fuma gets default, meaning no unlock, and talk needs the Talk unlockable.
            Skills.AddUtilitySkills(bodyPrefab, fuma, talk);
            Skills.AddUnlockablesToFamily(bodyPrefab.GetComponent<SkillLocator>().utility.skillFamily,
                default, UnlockablesOfAlternatives().talk);
        }

        private void AddSpecialSkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Special);

            // Same stock and priority pattern as Rasengan, with its own cooldown value.
            var shuriken = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "NarutoShippudenRasenShuriken",
                skillNameToken = SHIPPUDEN_PREFIX + "SPECIAL_RASENSHURIKEN_NAME",
                skillDescriptionToken = SHIPPUDEN_PREFIX + "SPECIAL_RASENSHURIKEN_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texNarutoShippudenSpecialIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(RasenShurikenForm)),
                activationStateMachineName = "Body",
                interruptPriority = EntityStates.InterruptPriority.Skill,
                baseRechargeInterval = ShippudenStaticValues.rasenShurikenCooldown,
                baseMaxStock = 1,
                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 1,
                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = true,
                beginSkillCooldownOnSkillEnd = false,
                isCombatSkill = true,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = true,
                forceSprintDuringState = false
            });

            var rendan = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "NarutoShippudenRendan",
                skillNameToken = SHIPPUDEN_PREFIX + "SPECIAL_RENDAN_NAME",
                skillDescriptionToken = SHIPPUDEN_PREFIX + "SPECIAL_RENDAN_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texNarutoShippudenRendanIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(UzumakiRendan)),
                activationStateMachineName = "Body",
                interruptPriority = EntityStates.InterruptPriority.Skill,
                baseRechargeInterval = ShippudenStaticValues.rendanCooldown,
                baseMaxStock = 1,
                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 1,
                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = true,
                beginSkillCooldownOnSkillEnd = false,
                isCombatSkill = true,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = true,
                forceSprintDuringState = false
            });
            // As in the utility family, the first variant, shuriken, gets default and the second,
            // rendan, needs the Rendan unlockable.
            Skills.AddSpecialSkills(bodyPrefab, shuriken, rendan);
            Skills.AddUnlockablesToFamily(bodyPrefab.GetComponent<SkillLocator>().special.skillFamily,
                default, UnlockablesOfAlternatives().rendan);
        }

        /// <summary>
        /// Returns both unlockables as a tuple; AddUtilitySkills is the first caller and triggers
        /// creation, and AddSpecialSkills then reuses the stored defs.
        /// </summary>
        private (UnlockableDef rendan, UnlockableDef talk) UnlockablesOfAlternatives()
        {
            // Built on demand: it needs the asset bundle, and this runs after InitializeCharacter loads it.
            if (!ShippudenSkillUnlocks.rendan)
            {
                // Only the two icons are supplied; the defs end up in ShippudenSkillUnlocks'
                // static fields, which are read on the next line.
                ShippudenSkillUnlocks.Init(
                    assetBundle.LoadAsset<Sprite>("texNarutoShippudenRendanIcon"),
                    assetBundle.LoadAsset<Sprite>("texNarutoShippudenTalkIcon"));
            }
            return (ShippudenSkillUnlocks.rendan, ShippudenSkillUnlocks.talk);
        }

        public override void InitializeSkins()
        {
            // Receives the model, the possibly null display prefab and the default skin icon.
            ShippudenSkins.Init(prefabCharacterModel, displayPrefab, assetBundle.LoadAsset<Sprite>("texMainSkin"));
        }

        public override void InitializeCharacterMaster()
        {
            // Builds the AI master for this body under masterName.
            ShippudenAI.Init(bodyPrefab, masterName);
        }

        private void AddHooks()
        {
            // Both handlers are static and attached to global events, so they see every body and
            // every damage report and filter for themselves.
            RecalculateStatsAPI.GetStatCoefficients += RecalculateStatsAPI_GetStatCoefficients;
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            CloneHud.Init();
            RasenShurikenBacklash.Init();
            Learned.Init();
        }

        /// <summary>
        /// The slow is all-or-nothing; under R2API's formula a 0.18 reduction divides move speed by
        /// 1.18, about 85 percent of normal. Experience scales linearly: three stacks add three
        /// times experienceAttackSpeed to the attack speed multiplier.
        /// </summary>
        private static void RecalculateStatsAPI_GetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (sender.HasBuff(ShippudenBuffs.slowedBuff))
            {
                args.moveSpeedReductionMultAdd += 0.18f;
            }

            int experience = sender.GetBuffCount(ShippudenBuffs.experienceBuff);
            if (experience > 0)
            {
                args.attackSpeedMultAdd += ShippudenStaticValues.experienceAttackSpeed * experience;
            }
        }

        private static void OnServerDamageDealt(DamageReport report)
        {
            // Nothing happens off the server, without a victim body, or when ShadowClones.IsNaruto
            // does not accept the attacker.
            if (!NetworkServer.active || report == null || !report.victimBody || !ShadowClones.IsNaruto(report.attackerBody)) return;

            DamageInfo damageInfo = report.damageInfo;
            // Self-damage, missing DamageInfo and any hit whose damageSource lacks the Primary
            // flag are ignored.
            if (report.attackerBody == report.victimBody || damageInfo == null || (damageInfo.damageType.damageSource & DamageSource.Primary) == 0) return;

            // A finisher is recognised by its force magnitude: a hit within 1 of
            // comboFinisherForce on a victim that is no longer alive qualifies, so
            // comboFinisherForce plus 0.5 does and plus 1.5 does not; any other primary hit with
            // that magnitude matches as well.
            if (!report.victim.alive && Mathf.Abs(damageInfo.force.magnitude - ShippudenStaticValues.comboFinisherForce) < 1f)
            {
                // Adds a second push in the same direction scaled to comboFinisherKillForce,
                // passing true for alwaysApply and false for the air-control flag.
                report.victim.TakeDamageForce(damageInfo.force.normalized * ShippudenStaticValues.comboFinisherKillForce, true, false);
            }
        }
    }
}
