/*
 * Builds and registers the survivor: InitializeCharacter runs one fixed sequence of base setup,
 * model scaling, static content inits, state machines, skills, skins, AI master, extra body setup
 * and event hooks, then the shadow clones and the Four-Tails form parts. The cloneCombo field is
 * the one piece of state passed between steps: AddPrimarySkills fills it and ShadowClones.Init
 * reads it, so skills must be built before the clones. Hitboxes are sized in world units against
 * the model's scale, which is set first. Two static handlers fold buff stacks into stats and give
 * a Naruto attacker's lethal primary hits an extra push.
 */
using KizunaMod;
using BepInEx.Configuration;
using EntityStates;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Modules.Characters;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;
using R2API;
using NarutoShippudenMod.Survivors.NarutoShippuden.Bonds;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    /// <summary>
    /// The content entry point: gathers assets, states, tokens, skins, skills, buffs,
    /// clones, voices, and the Tailed-Beast Chakra Mode form functionality.
    /// </summary>
    public class NarutoShippudenSurvivor : SurvivorBase<NarutoShippudenSurvivor>
    {
        /// <summary>Prefix of every language token of this survivor.</summary>
        public const string SHIPPUDEN_PREFIX = "QUANENIA_NARUTOSHIPPUDEN_";

        /// <summary>The combo served to the shadow clones.</summary>
        private SkillDef cloneCombo;

        /// <summary>
        /// Bundle, prefab and token names here are plain string lookups; a mismatch with the asset
        /// bundle only shows when the asset is loaded.
        /// </summary>
        public override string assetBundleName => "narutoshippudenbundle";
        /// <summary>Body prefab name.</summary>
        public override string bodyName => "NarutoShippudenBody";
        /// <summary>AI master name.</summary>
        public override string masterName => "NarutoShippudenMonsterMaster";
        // Model prefab asset path inside the bundle.
        public override string modelPrefabName => "mdlNarutoShippuden";
        // Lobby/stage display rig path inside the bundle.
        public override string displayPrefabName => "NarutoShippudenDisplay";
        public override string survivorTokenPrefix => SHIPPUDEN_PREFIX;

        /// <summary>
        /// Expression-bodied, so each read builds a new BodyInfo and loads the portrait and
        /// crosshair again.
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
            jumpCount = 2,
        };

        /// <summary>
        /// Also rebuilt on every read, loading all seven materials each time; each childName must
        /// match a child the model's locator can find.
        /// </summary>
        public override CustomRendererInfo[] customRendererInfos => new CustomRendererInfo[]
        {
            new CustomRendererInfo
            {
                childName = "NarutoShippudenBody",
                material = Materials.LoadMaterial(assetBundle, "matNarutoShippudenBody"),
            },
            new CustomRendererInfo
            {
                childName = "NarutoShippudenEyes",
                material = Materials.LoadMaterial(assetBundle, "matNarutoShippudenEyes"),
            },
            new CustomRendererInfo
            {
                childName = "FourTailsBody",
                material = Materials.LoadMaterial(assetBundle, "matFourTailsBody"),
            },
            new CustomRendererInfo
            {
                childName = "FourTailsEyes",
                material = Materials.LoadMaterial(assetBundle, "matFourTailsEyes"),
            },
            new CustomRendererInfo
            {
                childName = "NarutoSkinBody",
                material = Materials.LoadMaterial(assetBundle, "matNarutoSkinBody"),
            },
            new CustomRendererInfo
            {
                childName = "NarutoSkinCloakBody",
                material = Materials.LoadMaterial(assetBundle, "matNarutoSkinCloakBody"),
            },
            new CustomRendererInfo
            {
                childName = "NarutoSkinCloak",
                material = Materials.LoadMaterial(assetBundle, "matNarutoSkinCloak"),
            },
        };

        /// <summary>
        /// No unlockable and no item-display set; both return null on every read.
        /// </summary>
        public override UnlockableDef characterUnlockableDef => null;

        public override ItemDisplaysBase itemDisplays => null;

        /// <summary>
        /// Filled through the protected setters; the setup methods below read these prefab and
        /// model references.
        /// </summary>
        public override AssetBundle assetBundle { get; protected set; }

        public override GameObject bodyPrefab { get; protected set; }
        public override CharacterBody prefabCharacterBody { get; protected set; }
        public override GameObject characterModelObject { get; protected set; }
        public override CharacterModel prefabCharacterModel { get; protected set; }
        public override GameObject displayPrefab { get; protected set; }

        /// <summary>
        /// Order matters here: the model is scaled before hitboxes are made, skills are built
        /// before the clones read cloneCombo, and the clone body exists before the skins dress it.
        /// </summary>
        public override void InitializeCharacter()
        {
            // Runs ahead of every line below that reads the prefab or model properties.
            base.InitializeCharacter();
            // Set before AdditionalBodySetup reaches AddHitboxes, so CreateHitboxTransform's
            // division by lossyScale already includes the 1.17 factor and hitbox sizes stay in
            // world units.
            characterModelObject.transform.localScale = Vector3.one * 1.17f;
            // The display prefab may be missing, so each use of it in this class is guarded.
            if (displayPrefab)
            {
                displayPrefab.transform.localScale = Vector3.one * 1.17f;
            }
            // Static content registries are initialised before any skill or skin refers to their
            // states, tokens or sounds.
            ShippudenStates.Init();
            ShippudenTokens.Init();
            StormVoice.Init("NarutoShippuden_Voices.bnk", "NarutoShippuden_Sfx.bnk");
            // Shadow clones stay silent.
            StormVoice.silent = (GameObject body) =>
                Clones.ShadowClones.IsClone(body.GetComponent<CharacterBody>());
            // The assets and buffs receive the bundle; the stat hook and damage hook below read
            // ShippudenBuffs fields set here.
            ShippudenAssets.Init(assetBundle);
            ShippudenBuffs.Init(assetBundle);
            Bonds.NarutoKizuna.Init(assetBundle);

            // Must precede InitializeSkills, since the skill defs name the "Body" and "Weapon"
            // machines created there.
            InitializeEntityStateMachines();
            InitializeSkills();
            InitializeSkins();
            InitializeCharacterMaster();

            // Adds hitboxes, the intro state, physics helpers, ragdoll and soundbank loaders to
            // the prefabs built above.
            AdditionalBodySetup();
            AddHooks();

            // cloneCombo is only assigned in AddPrimarySkills, reached through InitializeSkills
            // above; calling this earlier would pass null.
            Clones.ShadowClones.Init(bodyPrefab, cloneCombo);
            // After the clones exist: the skins dress the clone body too.
            ShippudenSkins.DressClones(Clones.ShadowClones.cloneBodyPrefab);

            // === The Four-Tails skin's Chakra Mode =========================

            FourTailsTokens.Init();

            // Gets the body name so the form content can work against this survivor's body.
            FourTailsContent.Init(assetBundle, bodyName);
            FourTailsContent.AddHooks();

            // Components added to a prefab exist on every body spawned from it.
            bodyPrefab.AddComponent<Forms.FormController>();

            // Tail physics and the chakra component go on the model object, while the form and
            // voice controllers go on the body prefab.
            TailPhysics.Setup(characterModelObject);

            characterModelObject.AddComponent<FourTailsChakra>();

            bodyPrefab.AddComponent<NarutoVoice>();

            // Only the lobby display gets the lobby voice; without a display prefab it is skipped.
            if (displayPrefab)
            {
                displayPrefab.AddComponent<NarutoLobbyVoice>();
            }
        }

        /// <summary>
        /// Called once from InitializeCharacter, after skins and the AI master exist and before
        /// hooks are added.
        /// </summary>
        private void AdditionalBodySetup()
        {
            // Hitbox groups are built on the model object; their group names are the ones skill
            // states look up, for example FumaShuriken's "FumaGroup".
            AddHitboxes();

            // Prefab-level setting, so every spawned body prefers NarutoIntro as its opening
            // state.
            prefabCharacterBody.preferredInitialStateType = new SerializableEntityStateType(typeof(NarutoIntro));
            characterModelObject.AddComponent<ModelTilt>();
            // Cloth physics is set up on both the in-game model and, when present, the lobby
            // display.
            SkinClothPhysics.Setup(characterModelObject);
            if (displayPrefab)
            {
                SkinClothPhysics.Setup(displayPrefab);
            }

            // Replaces the body's death state with Commando's death state; the ragdoll below is
            // set up on the same model object.
            bodyPrefab.GetComponent<CharacterDeathBehavior>().deathState = new SerializableEntityStateType(typeof(EntityStates.Commando.DeathState));
            Ragdoll.Setup(characterModelObject);
            // displayPrefab may be null in this array; the check inside skips it, so only existing
            // prefabs get a soundbank loader.
            foreach (GameObject prefab in new GameObject[] { bodyPrefab, displayPrefab })
            {
                if (prefab)
                {
                    // Each loader gets the same soundbank list, so both game and lobby load the
                    // survivor's banks.
                    prefab.AddComponent<RoR2.WwiseUtils.SoundbankLoader>().soundbankStrings = ShippudenSounds.soundbanks;
                }
            }
        }
        /// <summary>
        /// Each group holds one box; sizes and offsets are in world units and CreateHitboxTransform
        /// converts them to the model's local space.
        /// </summary>
        public void AddHitboxes()
        {
            Prefabs.SetupHitBoxGroup(characterModelObject, "UzumakiGroup", new Transform[]
            {
                CreateHitboxTransform("UzumakiHitbox", new Vector3(0f, 1.1f, 1.5f), new Vector3(3f, 2.6f, 3.2f))
            });
            // The wide and frog variants grow step by step: depth 3.2, then 3.6, then 5.4, with
            // the centre pushed forward from 1.5 to 2.4.
            Prefabs.SetupHitBoxGroup(characterModelObject, "UzumakiWideGroup", new Transform[]
            {
                CreateHitboxTransform("UzumakiWideHitbox", new Vector3(0f, 1.2f, 1.6f), new Vector3(4.2f, 3.4f, 3.6f))
            });
            Prefabs.SetupHitBoxGroup(characterModelObject, "UzumakiFrogGroup", new Transform[]
            {
                CreateHitboxTransform("UzumakiFrogHitbox", new Vector3(0f, 1.3f, 2.4f), new Vector3(6.3f, 5.1f, 5.4f))
            });

            // Used for both x and z, giving a square 5.2 by 5.2 footprint centred on the body at z
            // 0, so the Fuma flight hits on every side.
            const float ASBRBox = 5.2f;
            Prefabs.SetupHitBoxGroup(characterModelObject, "FumaGroup", new Transform[]
            {
                CreateHitboxTransform("FumaHitbox", new Vector3(0f, 1f, 0f), new Vector3(ASBRBox, 2.6f, ASBRBox)),
            });

            // Depth of the box; centring it at BurstBox / 2 = 3.2 makes it span from the body at z
            // 0 out to z 6.4 in front.
            const float BurstBox = 6.4f;
            Prefabs.SetupHitBoxGroup(characterModelObject, "FourArmGroup", new Transform[]
            {
                CreateHitboxTransform("FourArmHitbox", new Vector3(0f, 1f, BurstBox / 2f), new Vector3(3.6f, 3f, BurstBox)),
            });
            Prefabs.SetupHitBoxGroup(characterModelObject, "FourAirGroup", new Transform[]
            {
                CreateHitboxTransform("FourAirHitbox", new Vector3(0f, 0.8f, 2f), new Vector3(4.4f, 4.4f, 4.6f)),
            });
        }

        /// <summary>
        /// Creates an empty child of the model and sizes it so its world position and scale equal
        /// the given values, whatever the model's scale.
        /// </summary>
        private Transform CreateHitboxTransform(string name, Vector3 localPosition, Vector3 size)
        {
            var parent = characterModelObject.transform;
            var go = new GameObject(name).transform;
            // worldPositionStays false keeps the new transform's local values as set below rather
            // than preserving its world pose.
            go.SetParent(parent, false);

            var lossyScale = parent.lossyScale;
            // Dividing by the parent's lossy scale cancels it; for example, with a uniform 1.17, a
            // z offset of 1.5 becomes local 1.282, which renders back at 1.5.
            go.localPosition = new Vector3(localPosition.x / lossyScale.x, localPosition.y / lossyScale.y, localPosition.z / lossyScale.z);
            // Same conversion for size: a width of 3 under 1.17 becomes local 2.564.
            go.localScale = new Vector3(size.x / lossyScale.x, size.y / lossyScale.y, size.z / lossyScale.z);

            return go;
        }

        public override void InitializeEntityStateMachines()
        {
            // Existing machines are cleared first so only the two below remain.
            Prefabs.ClearEntityStateMachines(bodyPrefab);
            // The "Body" machine runs ShippudenMain as its main state and enters through
            // SpawnTeleporterState; the secondary, utility and special skills all activate on it.
            Prefabs.AddMainEntityStateMachine(bodyPrefab, "Body", typeof(ShippudenMain), typeof(SpawnTeleporterState));
            // The primary combos run on this separate "Weapon" machine, not on "Body".
            Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon");
        }

        public override void InitializeSkills()
        {
            // Clearing first means each Add method below creates the only GenericSkill for its
            // slot.
            Skills.ClearGenericSkills(bodyPrefab);
            AddPassiveSkill();
            AddPrimarySkills();
            AddSecondarySkills();
            AddUtilitySkills();
            AddSpecialSkills();
        }

        private void AddPassiveSkill()
        {
            SkillLocator skillLocator = bodyPrefab.GetComponent<SkillLocator>();
            // The passive is display data only: a name, a description and an icon.
            skillLocator.passiveSkill = new SkillLocator.PassiveSkill
            {
                enabled = true,
                skillNameToken = SHIPPUDEN_PREFIX + "PASSIVE_NAME",
                skillDescriptionToken = SHIPPUDEN_PREFIX + "PASSIVE_DESCRIPTION",
                icon = assetBundle.LoadAsset<Sprite>("texNarutoShippudenPassiveIcon")
            };
        }

        private void AddPrimarySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Primary, false);

            // The combo cycles ShippudenPrimary through four steps; a press within 0.6 seconds of
            // a step continues the sequence, otherwise it starts again from the first step.
            SkillDef combo = Skills.CreateSkillDef<SlotSteppedSkillDef>(new SkillDefInfo(
                "NarutoShippudenUzumakiCombo",
                SHIPPUDEN_PREFIX + "PRIMARY_COMBO_NAME",
                SHIPPUDEN_PREFIX + "PRIMARY_COMBO_DESCRIPTION",
                assetBundle.LoadAsset<Sprite>("texNarutoShippudenPrimaryIcon"),
                new SerializableEntityStateType(typeof(ShippudenPrimary)),
                "Weapon",
                true));
            ((SteppedSkillDef)combo).stepCount = 4;
            ((SteppedSkillDef)combo).stepGraceDuration = 0.6f;
            // Only this def enters the body's primary family; the clone copy below is kept apart.
            Skills.AddPrimarySkills(bodyPrefab, combo);

            // The clone combo: same 4-hit combo, served to the shadow clones.
            SkillDef clone = Skills.CreateSkillDef<SlotSteppedSkillDef>(new SkillDefInfo(
                "NarutoShippudenCloneCombo",
                SHIPPUDEN_PREFIX + "PRIMARY_COMBO_NAME",
                SHIPPUDEN_PREFIX + "PRIMARY_COMBO_DESCRIPTION",
                assetBundle.LoadAsset<Sprite>("texNarutoShippudenPrimaryIcon"),
                new SerializableEntityStateType(typeof(ShippudenPrimary)),
                "Weapon",
                true));
            ((SteppedSkillDef)clone).stepCount = 4;
            ((SteppedSkillDef)clone).stepGraceDuration = 0.6f;
            // A separate def with the same settings, not added to the body's skill family;
            // ShadowClones.Init receives it through this field.
            cloneCombo = clone;
        }

        private void AddSecondarySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Secondary, false);

            // One stock on a 5 second recharge; activating it cancels sprinting and runs
            // RasenganForm on the "Body" machine.
            SkillDef rasengan = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "NarutoShippudenRasengan",
                skillNameToken = SHIPPUDEN_PREFIX + "SECONDARY_RASENGAN_NAME",
                skillDescriptionToken = SHIPPUDEN_PREFIX + "SECONDARY_RASENGAN_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texNarutoShippudenSecondaryIcon"),
                activationState = new SerializableEntityStateType(typeof(RasenganForm)),
                activationStateMachineName = "Body",
                interruptPriority = InterruptPriority.Skill,
                baseRechargeInterval = 5f,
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
                forceSprintDuringState = false,
            });
            Skills.AddSecondarySkills(bodyPrefab, rasengan);
        }

        private void AddUtilitySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Utility, false);

            // Runs FumaShuriken on "Body" at PrioritySkill, the same level FumaShuriken reports as
            // its own minimum interrupt priority; mustKeyPress matches the flight's check for a
            // fresh utility press to end it early.
            SkillDef shuriken = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "NarutoShippudenFumaShuriken",
                skillNameToken = SHIPPUDEN_PREFIX + "UTILITY_FUMA_NAME",
                skillDescriptionToken = SHIPPUDEN_PREFIX + "UTILITY_FUMA_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texNarutoShippudenUtilityIcon"),
                activationState = new SerializableEntityStateType(typeof(FumaShuriken)),
                activationStateMachineName = "Body",
                interruptPriority = InterruptPriority.PrioritySkill,
                baseRechargeInterval = 6f,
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
                forceSprintDuringState = false,
            });
            Skills.AddUtilitySkills(bodyPrefab, shuriken);
        }

        private void AddSpecialSkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Special, false);

            // Same setup as the secondary, but with a 12 second recharge and RasenShurikenForm as
            // its state.
            SkillDef spin = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "NarutoShippudenRasenShuriken",
                skillNameToken = SHIPPUDEN_PREFIX + "SPECIAL_RASENSHURIKEN_NAME",
                skillDescriptionToken = SHIPPUDEN_PREFIX + "SPECIAL_RASENSHURIKEN_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texNarutoShippudenSpecialIcon"),
                activationState = new SerializableEntityStateType(typeof(RasenShurikenForm)),
                activationStateMachineName = "Body",
                interruptPriority = InterruptPriority.Skill,
                baseRechargeInterval = 12f,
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
                forceSprintDuringState = false,
            });
            Skills.AddSpecialSkills(bodyPrefab, spin);
        }

        public override void InitializeSkins()
        {
            // Skins are given the model, the possibly null display and the default skin icon.
            ShippudenSkins.Init(prefabCharacterModel, displayPrefab, assetBundle.LoadAsset<Sprite>("texMainSkin"));
        }

        public override void InitializeCharacterMaster()
        {
            ShippudenAI.Init(bodyPrefab, masterName);
        }

        /// <summary>
        /// Static events: each call subscribes again, so the handlers run once per call of
        /// AddHooks.
        /// </summary>
        private void AddHooks()
        {
            RecalculateStatsAPI.GetStatCoefficients += RecalculateStatsAPI_GetStatCoefficients;
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            CloneHud.Init();
            RasenShurikenBacklash.Init();
            Clones.Learned.Init();
        }

        /// <summary>The slow and the per-stack attack-speed buff, folded into move speed and attack speed.</summary>
        /// <param name="sender">The body whose coefficients are recalculated.</param>
        /// <param name="args">The aggregated stat additions.</param>
        private static void RecalculateStatsAPI_GetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            // A slowed body gains 0.18 to its move-speed reduction multiplier, whatever the slow
            // buff's stack count.
            if (sender.HasBuff(ShippudenBuffs.slowedBuff))
            {
                args.moveSpeedReductionMultAdd += 0.18f;
            }
            // Attack speed scales per stack: 3 experience stacks add 0.06 × 3 = 0.18 to the
            // attack-speed multiplier.
            int experience = sender.GetBuffCount(ShippudenBuffs.experienceBuff);
            if (experience > 0)
            {
                args.attackSpeedMultAdd += 0.06f * experience;
            }
        }

        /// <summary>Sends victims killed by a primary hit with an 800 push force flying.</summary>
        /// <param name="report">The damage report.</param>
        private static void OnServerDamageDealt(DamageReport report)
        {
            // Server only, and only for a live victim body hit by an attacker that
            // ShadowClones.IsNaruto accepts.
            if (!NetworkServer.active || report == null || !report.victimBody ||
                !Clones.ShadowClones.IsNaruto(report.attackerBody))
            {
                return;
            }
            DamageInfo info = report.damageInfo;
            // Self-hits, reports with no damage info and damage whose source lacks the Primary
            // flag are ignored.
            if (report.attackerBody == report.victimBody || info == null ||
                (info.damageType.damageSource & DamageSource.Primary) == 0)
            {
                return;
            }
            // The victim must have just died, and the hit's force must be within 1 of 800; a force
            // of 799.5 passes, 780 does not.
            if (!report.victim.alive && Mathf.Abs(info.force.magnitude - 800f) < 1f)
            {
                // Adds a 2400 force along the hit's own direction, three times the 800 it carried.
                report.victim.TakeDamageForce(info.force.normalized * 2400f, true, false);
            }
        }
    }
}
