/*
 * Builds and registers a boss character by cloning an existing body prefab, stripping its player
 * pieces and skills, then scaling it and re-tuning its stats and states. Init is the single entry
 * point: it creates a hidden status buff, registers text, effects and sub-systems, builds the body
 * and then its AI master, and registers every boss entity state. Two global hooks then act on any
 * body that IsBoss recognises: one adds stat bonuses while the buff is present, the other passes
 * server-side damage to the body's NarutoBossBrain. Two console commands let a server force the
 * next pattern or deal a share of health as damage.
 */
using EntityStates;
using HG;
using KizunaMod;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Survivors.NarutoShippuden.Items;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    public static class NarutoBoss
    {
        public const string BODY = "QuaneniaNarutoShippudenBossBody";
        public const string MASTER = "QuaneniaNarutoShippudenBossMaster";
        private const string TOKEN = "QUANENIA_NARUTOSHIPPUDEN_BOSS_";

        public static GameObject bodyPrefab;
        public static GameObject masterPrefab;
        public static BuffDef fourTailsBuff;
        private static BodyIndex bodyIndex = BodyIndex.None;

        /// <summary>
        /// Null-safe: returns false if the body is missing or Init has not yet created the buff.
        /// </summary>
        public static bool IsFourTails(CharacterBody body) => body && fourTailsBuff && body.HasBuff(fourTailsBuff);

        /// <summary>
        /// Server-only and idempotent: it checks HasBuff before adding or removing, so repeated
        /// calls with the same flag leave at most one stack and never remove a buff that is absent.
        /// </summary>
        public static void SetFourTails(CharacterBody body, bool on)
        {
            if (!NetworkServer.active || !body || !fourTailsBuff) return;
            if (on && !body.HasBuff(fourTailsBuff)) body.AddBuff(fourTailsBuff);
            else if (!on && body.HasBuff(fourTailsBuff)) body.RemoveBuff(fourTailsBuff);
        }

        /// <summary>
        /// Order matters: CreateMaster reads bodyPrefab, so CreateBody must run first, and Register
        /// receives masterPrefab, so it must come after CreateMaster. The buff is created first so
        /// the stat hook and SetFourTails have it once bodies exist.
        /// </summary>
        public static void Init(GameObject narutoBodyPrefab, AssetBundle bundle)
        {
            fourTailsBuff = Content.CreateAndAddBuff("NarutoShippudenBossFourTails", null, new Color(1f, 0.2f, 0.07f), false, false);
            fourTailsBuff.isHidden = true;

            AddTokens();
            BossVfx.Init(bundle);
            BossStrike.Init();
            NarutoBossKcm.Init();
            NarutoBossMechanics.Init();
            CreateBody(narutoBodyPrefab);
            CreateMaster();
            AddStates();

            RecalculateStatsAPI.GetStatCoefficients += OnGetStatCoefficients;
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            // The body index is only known after the catalog loads, so it is resolved on load;
            // until then it stays None and IsBoss returns false for everything.
            RoR2Application.onLoad += delegate { bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab); };

            KizunaRivals.Register("Shippuden", true, masterPrefab);
        }

        /// <summary>
        /// Comparing against None first keeps bodies with no catalog index from matching the boss
        /// before its own index is resolved.
        /// </summary>
        public static bool IsBoss(CharacterBody body) => body && body.bodyIndex != BodyIndex.None && body.bodyIndex == bodyIndex;

        private static void CreateBody(GameObject narutoBodyPrefab)
        {
            // The clone is registered for networking, so server-spawned instances replicate to
            // clients.
            bodyPrefab = PrefabAPI.InstantiateClone(narutoBodyPrefab, BODY, true);

            // Removes the listed components from the clone so they do not carry over from the
            // source prefab; the type array lets more be added in one place.
            foreach (Type t in new Type[] { typeof(FormController), typeof(NarutoVoice) })
            {
                Component c = bodyPrefab.GetComponent(t);
                if (c) UnityEngine.Object.DestroyImmediate(c);
            }

            // Skills are cleared and every slot nulled, so the AI drivers, which use
            // SkillSlot.None, only steer movement and aim; attacks come from the entity states.
            Skills.ClearGenericSkills(bodyPrefab);
            SkillLocator skillLocator = bodyPrefab.GetComponent<SkillLocator>();
            skillLocator.passiveSkill.enabled = false;
            // The clone is built from scratch for regen and per-level armor and speed, which are
            // zeroed, while health and damage still scale per level through the values class.
            skillLocator.primary = skillLocator.secondary = skillLocator.utility = skillLocator.special = null;

            CharacterBody characterBody = bodyPrefab.GetComponent<CharacterBody>();
            characterBody.baseNameToken = TOKEN + "NAME";
            characterBody.subtitleNameToken = TOKEN + "SUBTITLE";
            characterBody.baseMaxHealth = NarutoBossValues.maxHealth;
            characterBody.levelMaxHealth = NarutoBossValues.levelHealth;
            characterBody.baseRegen = 0f;
            characterBody.levelRegen = 0f;
            characterBody.baseArmor = NarutoBossValues.armor;
            characterBody.levelArmor = 0f;
            characterBody.baseDamage = NarutoBossValues.damage;
            characterBody.levelDamage = NarutoBossValues.levelDamage;
            characterBody.baseMoveSpeed = NarutoBossValues.moveSpeed;
            characterBody.levelMoveSpeed = 0f;
            characterBody.baseJumpCount = 1;
            characterBody.isChampion = true;
            characterBody.hullClassification = HullClassification.Golem;
            characterBody.bodyFlags |= CharacterBody.BodyFlags.ImmuneToExecutes | CharacterBody.BodyFlags.IgnoreFallDamage;
            // With no pod, the body starts directly in BossEntrance, set here and again as the
            // Body machine's initial state below.
            characterBody.preferredPodPrefab = null;
            characterBody.preferredInitialStateType = new SerializableEntityStateType(typeof(BossEntrance));

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            // Model, child offsets and motor capsule are all scaled by the same factor so visuals,
            // attachment points and collision stay aligned; with a factor of 2, a capsule radius
            // of 0.5 becomes 1.
            if (modelLocator && modelLocator.modelTransform) modelLocator.modelTransform.localScale *= NarutoBossValues.scale;
            foreach (Transform child in bodyPrefab.transform) child.localPosition *= NarutoBossValues.scale;
            KinematicCharacterController.KinematicCharacterMotor motor = bodyPrefab.GetComponent<KinematicCharacterController.KinematicCharacterMotor>();
            if (motor && motor.Capsule) motor.SetCapsuleDimensions(motor.CurrentCapsuleRadius * NarutoBossValues.scale, motor.CurrentCapsuleHeight * NarutoBossValues.scale, motor.CurrentCapsuleYOffset * NarutoBossValues.scale);
            CharacterMotor characterMotor = bodyPrefab.GetComponent<CharacterMotor>();
            if (characterMotor) characterMotor.mass = NarutoBossValues.mass;

            // Disabling hit-stun, stun and freeze keeps ordinary hurt reactions from interrupting
            // the boss's scripted states.
            SetStateOnHurt setStateOnHurt = bodyPrefab.GetComponent<SetStateOnHurt>();
            if (setStateOnHurt)
            {
                setStateOnHurt.canBeHitStunned = false;
                setStateOnHurt.canBeStunned = false;
                setStateOnHurt.canBeFrozen = false;
            }

            // Assumes the cloned prefab has a state machine named Body and a
            // CharacterDeathBehavior; either missing would throw here.
            EntityStateMachine body = EntityStateMachine.FindByCustomName(bodyPrefab, "Body");
            body.initialStateType = new SerializableEntityStateType(typeof(BossEntrance));
            body.mainStateType = new SerializableEntityStateType(typeof(BossMain));
            bodyPrefab.GetComponent<CharacterDeathBehavior>().deathState = new SerializableEntityStateType(typeof(BossDeath));

            // The BossAwaken state and the Four-Tails subtitle token are passed to the rival
            // component for its second phase, which reuses the phase-one name.
            KizunaRivalBoss rival = bodyPrefab.AddComponent<KizunaRivalBoss>();
            rival.transitionState = new SerializableEntityStateType(typeof(BossAwaken));
            rival.phaseTwoNameToken = TOKEN + "NAME";
            rival.phaseTwoSubtitleToken = TOKEN + "FOUR_SUBTITLE";
            rival.phaseTwoHealth = 1f;
            rival.longestChange = 15f;

            NarutoBossKcm.Setup(bodyPrefab);
            NarutoBossMechanics.Setup(bodyPrefab);
            bodyPrefab.AddComponent<NarutoBossBrain>();
            bodyPrefab.AddComponent<NarutoBossLook>();
            bodyPrefab.AddComponent<BossStrike.CloakBurn>();

            // DeathRewards is added only if the clone lacks one, so the Rewards component below
            // always finds one to fill in.
            if (!bodyPrefab.GetComponent<DeathRewards>()) bodyPrefab.AddComponent<DeathRewards>();
            bodyPrefab.AddComponent<Rewards>();

            Content.AddCharacterBodyPrefab(bodyPrefab);
        }

        /// <summary>
        /// Sets death rewards once per spawned instance on the server, scaled by the run's
        /// difficulty at the moment the boss appears.
        /// </summary>
        private sealed class Rewards : MonoBehaviour
        {
            private const float cost = 600f;
            private const float share = 0.2f;

            private void Start()
            {
                DeathRewards rewards = GetComponent<DeathRewards>();
                if (!NetworkServer.active || !rewards || !Run.instance) return;
                // The cast happens after clamping to at least 1; for example a coefficient of 2.5
                // gives 120 × 2.5 = 300 gold and 300 experience.
                uint reward = (uint)Mathf.Max(1f, 120f * Run.instance.compensatedDifficultyCoefficient);
                rewards.goldReward = reward;
                rewards.expReward = reward;
                rewards.bossDropTable = NarutoItems.dropTable;
            }
        }

        /// <summary>
        /// The master wraps bodyPrefab, so bodyPrefab must already exist when this runs.
        /// </summary>
        private static void CreateMaster()
        {
            masterPrefab = Prefabs.CreateBlankMasterPrefab(bodyPrefab, MASTER);

            BaseAI baseAI = masterPrefab.GetComponent<BaseAI>();
            baseAI.aimVectorDampTime = 0.1f;
            baseAI.aimVectorMaxSpeed = 360f;
            baseAI.fullVision = true;
            baseAI.neverRetaliateFriendlies = true;

            // Drivers are added in priority order and the AI takes the first whose conditions
            // hold: within 7 units the boss stops and faces its enemy, otherwise the second driver
            // applies.
            AISkillDriver holdClose = masterPrefab.AddComponent<AISkillDriver>();
            holdClose.customName = "Hold Close";
            holdClose.skillSlot = SkillSlot.None;
            holdClose.requireSkillReady = false;
            holdClose.minDistance = 0f;
            holdClose.maxDistance = 7f;
            holdClose.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            holdClose.movementType = AISkillDriver.MovementType.Stop;
            holdClose.aimType = AISkillDriver.AimType.AtMoveTarget;
            holdClose.moveInputScale = 1f;

            // Unlimited range and no line-of-sight requirement make this a catch-all, so the boss
            // always has a target to chase once an enemy exists.
            AISkillDriver chase = masterPrefab.AddComponent<AISkillDriver>();
            chase.customName = "Chase";
            chase.skillSlot = SkillSlot.None;
            chase.requireSkillReady = false;
            chase.minDistance = 0f;
            chase.maxDistance = float.PositiveInfinity;
            chase.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            chase.activationRequiresTargetLoS = false;
            chase.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            chase.aimType = AISkillDriver.AimType.AtMoveTarget;
            chase.moveInputScale = 1f;
        }

        /// <summary>
        /// Every state the body machine can enter must be registered here; a state type left out of
        /// this list would not be in the content pack.
        /// </summary>
        private static void AddStates()
        {
            Type[] states = new Type[]
            {
                typeof(BossMain),
                typeof(BossEntrance),
                typeof(BossCombo),
                typeof(BossLeap),
                typeof(BossRest),
                typeof(BossAwaken),
                typeof(BossDeath),
                typeof(BossArmy),
                typeof(BossSquads),
                typeof(BossBigRasengan),
                typeof(BossRendan),
                typeof(BossRendanKicks),
                typeof(BossHeelDrop),
                typeof(BossFuma),
                typeof(BossSkyJump),
                typeof(BossTalk),
                typeof(BossRasenShuriken),
                typeof(BossRasenBacklash),
                typeof(BossCloneRasengans),
                typeof(BossHengeFuma),
                typeof(BossCatapult),
                typeof(BossClaws),
                typeof(BossSweep),
                typeof(BossSlam),
                typeof(BossRoar),
                typeof(BossHand),
                typeof(BossFoxLeaps),
                typeof(BossFoxJump),
                typeof(BossFoxRoar),
                typeof(BossBijuu),
                typeof(BossBijuuCharge),
                typeof(BossBijuuFire),
                typeof(BossBijuuBroken),
                typeof(BossExhausted),
                typeof(BossSealed),
                typeof(BossCloneStand),
                typeof(BossCloneThrow),
                typeof(BossCloneHenge),
                typeof(BossKcmAwaken),
                typeof(BossLinkAwaken),
                typeof(BossKcmCombo),
                typeof(BossLinkCombo),
                typeof(BossKcmFlash),
                typeof(BossKcmRasenrangan),
                typeof(BossKcmClones),
                typeof(BossKcmBall),
                typeof(BossKcmWithdrawn),
                typeof(BossLinkHead),
                typeof(BossLinkMini),
                typeof(BossLinkBijuu),
                typeof(BossLinkKnocked)
            };

            foreach (Type type in states) Content.AddEntityState(type);
        }

        /// <summary>
        /// Bonuses apply only to the boss while the buff is present; the multiplier terms add to
        /// the base, so damage becomes ×1.2 and move speed ×1.33, plus flat armor.
        /// </summary>
        private static void OnGetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (!IsBoss(sender)) return;

            if (IsFourTails(sender))
            {
                args.armorAdd += NarutoBossValues.fourArmor;
                args.damageMultAdd += 0.2f;
                args.moveSpeedMultAdd += 0.33f;
            }
        }

        /// <summary>
        /// Only fires for damage the boss receives; the attacker body may be null, and it is passed
        /// through to the brain as is.
        /// </summary>
        private static void OnServerDamageDealt(DamageReport report)
        {
            if (report == null || !IsBoss(report.victimBody)) return;
            NarutoBossBrain brain = report.victimBody.GetComponent<NarutoBossBrain>();
            if (brain) brain.Hurted(report.attackerBody, report.damageDealt);
        }

        /// <summary>
        /// Each token is added once with no language code and again for two Spanish locales; the
        /// phase-one and Four-Tails subtitles share the same name token.
        /// </summary>
        private static void AddTokens()
        {
            Modules.Language.Add(TOKEN + "NAME", "Naruto Uzumaki");
            Modules.Language.Add(TOKEN + "SUBTITLE", "Number One Unpredictable Ninja");
            Modules.Language.Add(TOKEN + "FOUR_SUBTITLE", "Four-Tails Cloak");
            Modules.Language.Add(TOKEN + "NAME", "Naruto Uzumaki", "es-419");
            Modules.Language.Add(TOKEN + "SUBTITLE", "El ninja número uno en sorprender", "es-419");
            Modules.Language.Add(TOKEN + "FOUR_SUBTITLE", "Manto de Cuatro Colas", "es-419");
            Modules.Language.Add(TOKEN + "NAME", "Naruto Uzumaki", "es-ES");
            Modules.Language.Add(TOKEN + "SUBTITLE", "El ninja número uno en sorprender", "es-ES");
            Modules.Language.Add(TOKEN + "FOUR_SUBTITLE", "Manto de Cuatro Colas", "es-ES");
        }

        [ConCommand(commandName = "nsboss_pattern", flags = ConVarFlags.ExecuteOnServer, helpText = "Naruto boss dev: nsboss_pattern <" + nameof(NarutoBossBrain.Pattern.Army) + "|" + nameof(NarutoBossBrain.Pattern.Squads) + "|" + nameof(NarutoBossBrain.Pattern.Big) + "|" + nameof(NarutoBossBrain.Pattern.Rendan) + "|" + nameof(NarutoBossBrain.Pattern.Fuma) + "|" + nameof(NarutoBossBrain.Pattern.Sky) + "|" + nameof(NarutoBossBrain.Pattern.RasenShuriken) + "|" + nameof(NarutoBossBrain.Pattern.CloneRasengan) + "|" + nameof(NarutoBossBrain.Pattern.HengeFuma) + "|" + nameof(NarutoBossBrain.Pattern.Talk) + "|" + nameof(NarutoBossBrain.Pattern.Catapult) + "|" + nameof(NarutoBossBrain.Pattern.Sweep) + "|" + nameof(NarutoBossBrain.Pattern.Slam) + "|" + nameof(NarutoBossBrain.Pattern.Fox) + "|" + nameof(NarutoBossBrain.Pattern.Roar) + "|" + nameof(NarutoBossBrain.Pattern.Hand) + "|" + nameof(NarutoBossBrain.Pattern.Bijuu) + "|" + nameof(NarutoBossBrain.Pattern.KcmFlash) + "|" + nameof(NarutoBossBrain.Pattern.KcmOrbs) + "|" + nameof(NarutoBossBrain.Pattern.KcmClones) + "|" + nameof(NarutoBossBrain.Pattern.KcmBall) + "|" + nameof(NarutoBossBrain.Pattern.LinkHead) + "|" + nameof(NarutoBossBrain.Pattern.LinkMini) + "|" + nameof(NarutoBossBrain.Pattern.LinkBijuu) + "> = the rival's next pattern, whatever its rules say")]
        private static void CCPattern(ConCommandArgs args)
        {
            // Parsing ignores case; with no argument or an unknown name, it only logs the valid
            // pattern names and leaves any pending forced pattern unchanged.
            if (args.Count == 0 || !Enum.TryParse(args[0], true, out NarutoBossBrain.Pattern pattern))
            {
                Debug.Log("[NarutoShippuden] nsboss_pattern <" + string.Join("|", Enum.GetNames(typeof(NarutoBossBrain.Pattern))) + ">");
                return;
            }
            // Stored in a static field on the brain class, so it applies to whichever boss brain
            // reads it next, not to a specific instance.
            NarutoBossBrain.forced = pattern;
            Debug.Log("[NarutoShippuden] the rival's next pattern: " + pattern);
        }

        [ConCommand(commandName = "nsboss_hurt", flags = ConVarFlags.ExecuteOnServer, helpText = "Naruto boss dev: nsboss_hurt [share] = the rival takes that share of his health (0.1 by default) from the first player, as a blow (his first bar still can't kill him)")]
        private static void CCHurt(ConCommandArgs args)
        {
            // The default share is 0.1; with a full combined health of 5000, each living boss
            // takes 500 damage.
            float share = args.Count > 0 ? args.GetArgFloat(0) : 0.1f;
            // The damage is credited to the first player's body; with no player or no living body,
            // the attacker and inflictor are null.
            CharacterMaster master = PlayerCharacterMasterController.instances.Count > 0 ? PlayerCharacterMasterController.instances[0].master : null;
            GameObject owner = master && master.GetBody() ? master.GetBody().gameObject : null;
            // Iterates over a copy because dealing damage can spawn or destroy bodies, which would
            // change the live instance list mid-loop.
            foreach (CharacterBody body in new List<CharacterBody>(CharacterBody.readOnlyInstancesList))
            {
                if (!IsBoss(body) || !body.healthComponent || !body.healthComponent.alive) continue;
                // Zero proc coefficient keeps items from triggering, and bypassing armor and block
                // makes the damage match the requested share exactly.
                body.healthComponent.TakeDamage(new DamageInfo
                {
                    attacker = owner, inflictor = owner, damage = body.healthComponent.fullCombinedHealth * share,
                    position = body.corePosition, procCoefficient = 0f, damageType = DamageType.BypassArmor | DamageType.BypassBlock
                });
                // Logs the remaining and full combined health after the hit, rounded to whole
                // numbers.
                Debug.Log("[NarutoShippuden] the rival: " + body.healthComponent.combinedHealth.ToString("0") + "/" + body.healthComponent.fullCombinedHealth.ToString("0"));
            }
        }
    }
}
