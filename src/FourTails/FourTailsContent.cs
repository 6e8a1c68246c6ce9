/*
 * Sets up the Four-Tails form. Init binds the form key and creates the form and gauge buffs,
 * network sounds, effects, skill defs and entity states. It then packs them into a FormDefinition
 * and registers it with FormController. AddHooks subscribes the server handlers: damage taken,
 * kills and beaten clones fill the gauge, and damage dealt while transformed heals. It also adds
 * the form's stat bonuses through RecalculateStatsAPI. The handlers compare against definition and
 * formBuff, which only Init assigns, so they depend on Init having run first.
 */
using BepInEx.Configuration;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using R2API;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    public static class FourTailsContent
    {
        /// <summary>
        /// The instance handed to FormController.Register. IsHim compares against it by reference,
        /// so a body counts as this form's only when FormController returns this same object.
        /// </summary>
        public static FormDefinition definition;
        public static BuffDef formBuff;
        public static BuffDef chakraBuff; // the form's gauge - a quarter of it triggers the form
        // activation skills.
        public static SteppedSkillDef arms;         // primary
        public static SkillDef hand;                // secondary
        public static SkillDef leap;                // utility
        public static SkillDef roar;                // special
        // prefabs and materials.
        public static GameObject burstEffect;
        public static GameObject swingEffect;
        public static GameObject clawHitEffect;
        public static GameObject slamEffect;
        public static GameObject roarRingEffect;
        public static GameObject explosionEffect;
        public static GameObject craterEffect;
        public static GameObject steamEffect;
        public static GameObject auraPrefab;        // the chakra aura wrapping the body
        public static GameObject residueAuraPrefab; // a thin crimson aura while the Cloak's residue wears
        public static GameObject leapTrailPrefab;   // the leap's trail
        public static Material chakraArmMaterial;   // the chakra cloak's chakra texture
        public static GameObject cocoonPrefab;      // the chakra cocoon bursting off the body once transformed
        public static NetworkSounds clawHitSound;
        public static NetworkSounds slamSound;
        public static NetworkSounds grabSound;
        public static NetworkSounds craterSound;
        public static NetworkSounds explosionSound;
        // config: the form key.
        public static ConfigEntry<KeyboardShortcut> key;
        /// <summary>
        /// Set at the top of Init and read by CreateEffects, CreateSkills and the loaders below, so
        /// none of them can run before Init has stored it.
        /// </summary>
        private static AssetBundle bundle;

        /// <summary>
        /// The order matters: CreateEffects fills auraPrefab and CreateSkills fills arms, hand,
        /// leap and roar before the definition initializer copies those fields. Running the
        /// definition first would store nulls in it.
        /// </summary>
        public static void Init(AssetBundle assetBundle, string bodyName)
        {
            bundle = assetBundle;

            // Binds the key under the "Four-Tails" section with X as the default. The ConfigEntry
            // object itself, not its current value, is what goes into the definition below.
            key = Config.BindAndOptions("Four-Tails", "Form key", new KeyboardShortcut(KeyCode.X),
                "The key that turns Naruto into the Four-Tails once the Kyuubi's chakra holds a quarter, and back again", false);

            Color kyuubi = new Color(1f, 0.2f, 0.07f);
            Sprite icon = assetBundle.LoadAsset<Sprite>("texFourTailsTransformIcon");
            // Hidden, but IsTransformed tests for it, so the move-speed and armor bonuses and the
            // lifesteal all hang on whether a body carries this buff.
            formBuff = Content.CreateAndAddBuff("NarutoShippudenFourTails", icon, kyuubi, false, false);
            formBuff.isHidden = true;
            // Handed to the definition as gaugeBuff. Its colour matches the form buff, and it
            // stays hidden like the form buff.
            chakraBuff = Content.CreateAndAddBuff("NarutoShippudenKyuubiChakra", null, kyuubi, true, false);
            chakraBuff.isHidden = true; // the custom gauge shows instead
            // The residue shares the form's icon, with a lighter orange tint than the form colour.
            KyuubiResidue.Init(icon, new Color(1f, 0.4f, 0.15f));
            // The FourTailsSounds properties are read once here. Whichever event string they
            // resolve to at this moment is the one each network sound keeps.
            clawHitSound = Content.CreateAndAddNetworkSounds(FourTailsSounds.clawHit);
            slamSound = Content.CreateAndAddNetworkSounds(FourTailsSounds.slam);
            // Uses a game event string directly, the same one FourTailsSounds.handGrab holds,
            // instead of going through that class.
            grabSound = Content.CreateAndAddNetworkSounds("Play_loader_m2_impact");
            craterSound = Content.CreateAndAddNetworkSounds(FourTailsSounds.craterLand);
            explosionSound = Content.CreateAndAddNetworkSounds(FourTailsSounds.explosion);

            CreateEffects();
            CreateSkills();
            AddStates();

            // Hands the roar skill to the AI as the form's special. This relies on CreateSkills
            // having just built roar.
            ShippudenAI.SetFormSpecial(roar);

            // Gauge limits, drain and the enter threshold come from FourTailsStaticValues. The
            // enter and exit states are factories, so each transformation gets a fresh
            // FourTailsEnter or FourTailsRevert object.
            definition = new FormDefinition
            {
                bodyName = bodyName,
                formBuff = formBuff,
                gaugeBuff = chakraBuff,
                gaugeMax = FourTailsStaticValues.gaugeMax,
                enterThreshold = FourTailsStaticValues.enterThreshold,
                drainPerSecond = FourTailsStaticValues.drainPerSecond,
                key = key,
                // the four slots: claws, hand, leap, roar.
                primary = arms,
                secondary = hand,
                utility = leap,
                special = roar,
                // the swap: the form's body and eyes replace the normal renderers - and back.
                formRenderers = new[] { "FourTailsBody", "FourTailsEyes" },
                normalRenderers = ShippudenSkins.all,
                skinRenderers = ShippudenSkins.Worn,
                animatorParameter = "FourTails",
                // the beast's own size, the camera pulled back to suit.
                modelScale = FourTailsStaticValues.modelScale,
                cameraPosition = new Vector3(0f, 0.3f, -12.5f),
                cameraPivotOffset = 1.2f,
                auraPrefab = auraPrefab,
                auraChild = "Chest",
                nameToken = "QUANENIA_NARUTOSHIPPUDEN_FOURTAILS_NAME",
                descriptionToken = "QUANENIA_NARUTOSHIPPUDEN_FOURTAILS_DESCRIPTION",
                icon = icon,
                color = kyuubi,
                enterState = () => new FourTailsEnter(),
                exitState = () => new FourTailsRevert(),
                onServerEnter = OnServerEnter,
                onServerExit = OnServerExit,
                onServerLeftover = OnServerLeftover,
                onVisuals = OnVisuals
            };
            // Registered only once every field is filled. FormMastery is initialised after the
            // definition exists.
            FormController.Register(definition);
            FormMastery.Init();
        }

        /// <summary>
        /// Subscribes the server-side gauge, heal and stat hooks, then initialises the HUD,
        /// mastery, damage meter, full-ignite and hit-stop helpers. The three helpers each get a
        /// predicate that accepts any body FormController has a definition for.
        /// </summary>
        public static void AddHooks()
        {
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            GlobalEventManager.onCharacterDeathGlobal += OnCharacterDeath;
            ShadowClones.onCloneBeaten += OnCloneBeaten;
            KyuubiResidue.AddHooks();
            RecalculateStatsAPI.GetStatCoefficients += OnGetStatCoefficients;
            FormHud.Init();
            FormMastery.AddHooks();

            // the meter data - see DamageMeter.
            DamageMeter.Init("Naruto", body => FormController.DefinitionOf(body) != null);
            // Damage that Learned.IsBurst recognises gets one of two labels, picked by testing a
            // single bit of the damage source. All other damage gets null, meaning no tag.
            DamageMeter.tag = info => Learned.IsBurst(info) ? (((int)info.damageType.damageSource & 8) != 0 ? "Experience Special" : "Experience M2") : null;
            DamageMeter.stageNote = LearnedStats.Report;

            // Restricted to bodies that FormController has some definition for, the same predicate
            // the meter uses.
            FullIgnite.Init(body => FormController.DefinitionOf(body) != null);

            // the meaty-hit freeze - see HitStop.
            HitStop.Init(body => FormController.DefinitionOf(body) != null);
        }

        /// <summary>
        /// Null-safe on both the body and the buff, so it returns false before Init has created
        /// formBuff.
        /// </summary>
        public static bool IsTransformed(CharacterBody body) => body && formBuff && body.HasBuff(formBuff);

        // a body running this form's definition.
        private static bool IsHim(CharacterBody body) => body && FormController.DefinitionOf(body) == definition;

        /// <summary>
        /// Runs on the server when the form comes on. It starts the corrosive cloak and the residue
        /// tracking, which OnServerExit ends in the same order.
        /// </summary>
        private static void OnServerEnter(CharacterBody body)
        {
            CorrosiveCloak.Begin(body);
            KyuubiResidue.ServerEnter(body);
        }

        /// <summary>
        /// Mirrors OnServerEnter, ending the cloak and the residue for the same body.
        /// </summary>
        private static void OnServerExit(CharacterBody body)
        {
            CorrosiveCloak.End(body);
            KyuubiResidue.ServerExit(body);
        }

        // chakra left in the gauge at reversion is Learned.
        private static void OnServerLeftover(CharacterBody body, float left)
            => Learned.Add(body, left * 100f * FourTailsStaticValues.leftoverLearnedPerPercent);

        /// <summary>
        /// Called with on true when the form shows and false when it hides. It switches tail
        /// physics, the face layer and the exit steam together.
        /// </summary>
        private static void OnVisuals(CharacterBody body, Transform model, bool on)
        {
            TailPhysics.SetEnabled(model, on);

            // the "Face, Override" layer is off while transformed.
            Animator animator = model ? model.GetComponent<Animator>() : null;
            // A model without an Animator skips the layer change. The steam below still plays.
            if (animator != null)
            {
                // GetLayerIndex returns -1 for a missing layer, which the check skips. Weight 0
                // mutes the face layer while transformed, and 1 restores it.
                int face = animator.GetLayerIndex("Face, Override");
                if (face >= 0) animator.SetLayerWeight(face, on ? 0f : 1f);
            }

            // steam as the form leaves a living body.
            if (!on && steamEffect != null && body && body.healthComponent && body.healthComponent.alive)
                EffectManager.SpawnEffect(steamEffect, new EffectData { origin = body.corePosition }, false);
        }

        // the beast's speed and hide ride on the form buff.
        private static void OnGetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            // Both bonuses are added as flat terms to the multiplier and armor sums, and apply
            // only while the form buff is present.
            if (IsTransformed(sender)) { args.moveSpeedMultAdd += FourTailsStaticValues.moveSpeedBonus; args.armorAdd += FourTailsStaticValues.armorBonus; }
            // the Cloak's residue: an attack-speed edge.
            if (sender && KyuubiResidue.residueBuff && sender.HasBuff(KyuubiResidue.residueBuff))
                args.attackSpeedMultAdd += FourTailsStaticValues.residueAttackSpeed;
        }

        // taking damage charges his own gauge, dealing it while transformed heals him.
        private static void OnServerDamageDealt(DamageReport report)
        {
            // Server only. Reports with no damage or zero damage change neither the gauge nor
            // health.
            if (!NetworkServer.active || report == null || report.damageDealt <= 0f) return;
            CharacterBody attacker = report.attackerBody;
            CharacterBody victim = report.victimBody;
            // The gauge gains the damage as a percentage of full combined health. For example, 50
            // damage on a 500 full-health body adds 100 × 50 / 500 = 10. Self-inflicted damage and
            // a zero health pool are excluded.
            if (IsHim(victim) && attacker != victim && victim.healthComponent && victim.healthComponent.fullCombinedHealth > 0f)
                FormGauge.Add(victim, 100f * report.damageDealt / victim.healthComponent.fullCombinedHealth);
            // Both checks are needed: the attacker must carry the form buff and also run this
            // form's definition. The heal is a lifeSteal fraction of the damage dealt, and a dead
            // attacker is not healed.
            if (IsTransformed(attacker) && attacker != victim && IsHim(attacker) && attacker.healthComponent && attacker.healthComponent.alive)
                attacker.healthComponent.Heal(report.damageDealt * FourTailsStaticValues.lifeSteal, default, true);
        }

        // a kill charges the gauge, more for elites and bosses.
        private static void OnCharacterDeath(DamageReport report)
        {
            // Kills count only on the server, and only when the killer runs this form's
            // definition.
            if (!NetworkServer.active || report == null || !IsHim(report.attackerBody)) return;
            CharacterBody victim = report.victimBody;
            // Champion or boss outranks elite, which outranks a plain kill. An elite boss gets the
            // boss amount, and a null victim gets the plain amount.
            float gain = victim && (victim.isChampion || victim.isBoss) ? FourTailsStaticValues.chakraPerBossKill : victim && victim.isElite ? FourTailsStaticValues.chakraPerEliteKill : FourTailsStaticValues.chakraPerKill;
            FormGauge.Add(report.attackerBody, gain);
        }

        // a beaten shadow clone gives back a sliver of chakra.
        private static void OnCloneBeaten(CharacterBody owner)
        {
            // Only the owner of the clone gains chakra, and only when that owner runs this
            // definition.
            if (IsHim(owner)) FormGauge.Add(owner, FourTailsStaticValues.chakraPerCloneBeaten);
        }

        /// <summary>
        /// The primary runs on the "Weapon" state machine, while the hand, leap and roar run on
        /// "Body". All four use single-stock skills that need a fresh key press.
        /// </summary>
        private static void CreateSkills()
        {
            string prefix = "QUANENIA_NARUTOSHIPPUDEN_";

            arms = Skills.CreateSkillDef<SlotSteppedSkillDef>(new SkillDefInfo("NarutoShippudenFourTailsArms", prefix + "FOURTAILS_ARMS_NAME",
                prefix + "FOURTAILS_ARMS_DESCRIPTION", bundle.LoadAsset<Sprite>("texFourTailsArmsIcon"),
                new EntityStates.SerializableEntityStateType(typeof(FourTailsPrimary)), "Weapon", true));
            // Three swings in the combo. FourTailsPrimary receives the current step through
            // SetStep and passes it on as FourArms.swingIndex.
            arms.stepCount = 3;
            // The step counter resets to the first swing if the primary is not used again within
            // 0.6 seconds.
            arms.stepGraceDuration = 0.6f;

            hand = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "NarutoShippudenFourTailsHand",
                skillNameToken = prefix + "FOURTAILS_HAND_NAME",
                skillDescriptionToken = prefix + "FOURTAILS_HAND_DESCRIPTION",
                skillIcon = bundle.LoadAsset<Sprite>("texFourTailsHandIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(ChakraHand)),
                activationStateMachineName = "Body",
                interruptPriority = EntityStates.InterruptPriority.Skill,
                baseRechargeInterval = FourTailsStaticValues.handCooldown,
                baseMaxStock = 1,
                isCombatSkill = true,
                mustKeyPress = true,
                cancelSprintingOnActivation = true
            });

            // Marked non-combat and does not cancel sprinting, unlike the hand and roar. Its
            // PrioritySkill interrupt priority lets it cut into ordinary skills.
            leap = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "NarutoShippudenFourTailsLeap",
                skillNameToken = prefix + "FOURTAILS_LEAP_NAME",
                skillDescriptionToken = prefix + "FOURTAILS_LEAP_DESCRIPTION",
                skillIcon = bundle.LoadAsset<Sprite>("texFourTailsLeapIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(CraterLeap)),
                activationStateMachineName = "Body",
                interruptPriority = EntityStates.InterruptPriority.PrioritySkill,
                baseRechargeInterval = FourTailsStaticValues.leapCooldown,
                baseMaxStock = 1,
                rechargeStock = 1,
                isCombatSkill = false,
                mustKeyPress = true,
                cancelSprintingOnActivation = false
            });

            roar = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "NarutoShippudenFourTailsRoar",
                skillNameToken = prefix + "FOURTAILS_ROAR_NAME",
                skillDescriptionToken = prefix + "FOURTAILS_ROAR_DESCRIPTION",
                skillIcon = bundle.LoadAsset<Sprite>("texFourTailsRoarIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(ChakraRoar)),
                activationStateMachineName = "Body",
                interruptPriority = EntityStates.InterruptPriority.PrioritySkill,
                baseRechargeInterval = FourTailsStaticValues.roarCooldown,
                baseMaxStock = 1,
                isCombatSkill = true,
                mustKeyPress = true,
                cancelSprintingOnActivation = true
            });
        }

        /// <summary>
        /// Registers every state this form enters. FourArms, FourAirArm and FourDive are never set
        /// as activation states; they are reached only through FourTailsPrimary, and ChakraHandHook
        /// and ChakraHandSlam are never set as activation states either, but they still need
        /// registering.
        /// </summary>
        private static void AddStates()
        {
            Content.AddEntityState(typeof(FourTailsEnter));
            Content.AddEntityState(typeof(FourTailsRevert));
            Content.AddEntityState(typeof(FourTailsPrimary));
            Content.AddEntityState(typeof(FourArms));
            Content.AddEntityState(typeof(FourAirArm));
            Content.AddEntityState(typeof(FourDive));
            Content.AddEntityState(typeof(ChakraHand));
            Content.AddEntityState(typeof(ChakraHandHook));
            Content.AddEntityState(typeof(ChakraHandSlam));
            Content.AddEntityState(typeof(CraterLeap));
            Content.AddEntityState(typeof(ChakraRoar));
        }

        /// <summary>
        /// Fills the effect, prefab and material fields that the states and the definition read.
        /// Everything must be loaded before Init builds the definition, because auraPrefab is
        /// copied into it.
        /// </summary>
        private static void CreateEffects()
        {
            burstEffect = LoadScaledEffect("FourRoarBurst", 2f);
            slamEffect = LoadScaledEffect("FourSlam", 2f);
            roarRingEffect = LoadScaledEffect("FourRoarRing", 1.5f);
            explosionEffect = LoadScaledEffect("FourEruption", 2.5f);
            craterEffect = LoadScaledEffect("FourCrater", 4f);
            clawHitEffect = LoadEffect("FourClawHit", 1f, false);
            steamEffect = LoadEffect("FourSteam", 2f, false);
            swingEffect = Asset.LoadEffect(bundle, "FourSwingEffect", true);
            auraPrefab = LoadPrefab("FourAura");
            residueAuraPrefab = LoadPrefab("KyuubiResidueAura");
            leapTrailPrefab = LoadPrefab("FourLeapTrail");
            cocoonPrefab = LoadPrefab("FourCocoon");
            chakraArmMaterial = bundle.LoadAsset<Material>("matFourChakraArm");
            // A missing material is logged, but the field stays null.
            if (chakraArmMaterial == null) Log.ErrorAssetBundle("matFourChakraArm", bundle.name);
        }

        /// <summary>
        /// Logs a missing asset and still returns null, so callers must tolerate a null prefab.
        /// </summary>
        private static GameObject LoadPrefab(string name)
        {
            GameObject prefab = bundle.LoadAsset<GameObject>(name);
            if (prefab == null) Log.ErrorAssetBundle(name, bundle.name);
            return prefab;
        }

        // an effect with its DestroyOnTimer lifetime set.
        private static GameObject LoadEffect(string name, float lifetime, bool parentToTransform)
        {
            GameObject effect = Asset.LoadEffect(bundle, name, parentToTransform);
            // Requires the loaded effect to carry a DestroyOnTimer component. The lifetime in
            // seconds overrides whatever the prefab has.
            if (effect) effect.GetComponent<DestroyOnTimer>().duration = lifetime;
            return effect;
        }

        // a scaled, unpooled effect with its lifetime set.
        private static GameObject LoadScaledEffect(string name, float lifetime)
        {
            // applyScale lets EffectData.scale resize these effects. FourTailsEnter passes
            // enterRadius as the scale, so the burst visual matches the blast radius. Pooling is
            // turned off for these effects.
            GameObject effect = Asset.LoadEffect(bundle, name, "", false);
            if (effect)
            {
                effect.GetComponent<EffectComponent>().applyScale = true;
                effect.GetComponent<DestroyOnTimer>().duration = lifetime;
                effect.GetComponent<VFXAttributes>().DoNotPool = true;
            }
            return effect;
        }
    }
}
