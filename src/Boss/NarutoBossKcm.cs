using KizunaMod;
using R2API;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.CharacterAI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    // The rival's Kurama branch: the Chakra Mode over his second bar and the Link
    // Mode over his third — their buffs, stats, titles and dev commands.
    public static class NarutoBossKcm
    {
        public static BuffDef kcmBuff;        // Chakra Mode
        public static BuffDef linkBuff;       // the Link Mode
        /// <summary>
        /// All five buffs are hidden markers read by Stage and Exposed, not shown to players. Only
        /// orbsBuff stacks.
        /// </summary>
        public static BuffDef exposedBuff;    // 1.5x damage taken
        public static BuffDef orbsBuff;
        public static BuffDef headBuff;       // Link Mode head guard: blows from the front are turned away
        public static GameObject orbSlamEffect;
        public static GameObject clashBallPrefab;

        private const string TOKEN = "QUANENIA_NARUTOSHIPPUDEN_BOSS_";

        public static readonly Color gold = new Color(1f, 0.78f, 0.22f);
        public static readonly Color orange = new Color(1f, 0.45f, 0.08f);

        public static void Init()
        {
            kcmBuff = Hidden("NarutoShippudenBossKcm", gold, false);
            linkBuff = Hidden("NarutoShippudenBossLink", orange, false);
            exposedBuff = Hidden("NarutoShippudenBossExposed", new Color(1f, 0.35f, 0.2f), false);
            orbsBuff = Hidden("NarutoShippudenBossKcmOrbs", gold, true);
            headBuff = Hidden("NarutoShippudenBossLinkHead", orange, false);

            orbSlamEffect = KcmOrbSlam.CreatePrefab();
            clashBallPrefab = BossClashBall.CreatePrefab();

            // The message type has to be registered at load for BossKcmBall to send it.
            NetworkingAPI.RegisterMessageType<BossKcmBall.SwallowMessage>();
            AddTokens();
            // Stats reads the stage buffs, so any buff change must be followed by
            // MarkAllStatsDirty.
            RecalculateStatsAPI.GetStatCoefficients += Stats;
        }

        private static BuffDef Hidden(string name, Color color, bool stacks)
        {
            BuffDef buff = Modules.Content.CreateAndAddBuff(name, null, color, stacks, false);
            buff.isHidden = true;
            return buff;
        }

        public static void Setup(GameObject bodyPrefab)
        {
            bodyPrefab.AddComponent<NarutoBossBranch>();
            bodyPrefab.AddComponent<NarutoBossGuard>();
            bodyPrefab.AddComponent<NarutoBossKcmLook>();
            bodyPrefab.AddComponent<KcmOrbFan>();
            bodyPrefab.AddComponent<KcmOrbRun>();
        }

        // the stage of the branch the rival is in: 0 the base, 1 the Chakra Mode,
        // 2 the Link Mode
        public static int Stage(CharacterBody body)
        {
            if (!body) return 0;
            // Link is checked first, so a body with both buffs counts as stage 2.
            if (linkBuff && body.HasBuff(linkBuff)) return 2;
            if (kcmBuff && body.HasBuff(kcmBuff)) return 1;
            return 0;
        }

        public static bool Exposed(CharacterBody body)
        {
            return body && exposedBuff && body.HasBuff(exposedBuff);
        }

        // on the server: the stage's buff on, the other one off
        public static void SetStage(CharacterBody body, int stage)
        {
            // Server only. Each buff is set on or off by the stage, so at most one is ever on.
            // Stage 0 clears both.
            if (!NetworkServer.active || !body) return;

            Set(body, kcmBuff, stage == 1);
            Set(body, linkBuff, stage == 2);

            // Without this the Stats hook would not rerun, and his health and damage would stay at
            // the old stage.
            body.MarkAllStatsDirty();
        }

        internal static void Set(CharacterBody body, BuffDef buff, bool on)
        {
            // Adds or removes only when needed, so calling it again is harmless and never stacks a
            // buff.
            if (!buff || !body) return;

            if (on && !body.HasBuff(buff)) body.AddBuff(buff);
            else if (!on && body.HasBuff(buff)) body.RemoveBuff(buff);
        }

        internal static bool IsBossClone(CharacterBody body)
        {
            return body && body.master && body.master.GetComponent<BossCloneRole>();
        }

        // the phases' stats, and the cloaked clones slowed
        private static void Stats(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (!sender) return;

            // This applies to any cloaked clone of the rival, before the boss check below.
            if (KuramaMode.KuramaContent.Cloaked(sender) && IsBossClone(sender))
                args.attackSpeedMultAdd -= 0.4f;	// cloaked clones attack slower

            if (!NarutoBoss.IsBoss(sender)) return;

            switch (Stage(sender))
            {
                case 1: // the Chakra Mode: less health, more armor, damage and speed
                    // Health is multiplied while the others are added. For example, 10000 health
                    // becomes 6000 in the Chakra Mode and 8000 in the Link Mode.
                    args.healthTotalMult *= NarutoBossKcmValues.kcmHealth;
                    args.armorAdd += NarutoBossKcmValues.kcmArmor;
                    args.damageMultAdd += NarutoBossKcmValues.kcmDamage;
                    args.moveSpeedMultAdd += NarutoBossKcmValues.kcmMoveSpeed;
                    break;

                case 2: // the Link Mode
                    args.healthTotalMult *= NarutoBossKcmValues.linkHealth;
                    args.armorAdd += NarutoBossKcmValues.linkArmor;
                    args.damageMultAdd += NarutoBossKcmValues.linkDamage;
                    args.moveSpeedMultAdd += NarutoBossKcmValues.linkMoveSpeed;
                    break;
            }
        }

        // the rival's golden KCM clones that are around now
        internal static List<CharacterBody> GoldenClones(CharacterBody boss)
        {
            return NarutoBossClones.Of(boss, BossCloneRole.Role.Army).FindAll(KuramaMode.KuramaContent.Cloaked);
        }

        // the two forms' titles, in English and in Spanish
        private static void AddTokens()
        {
            Modules.Language.Add(TOKEN + "KCM_SUBTITLE", "Kurama Chakra Mode");
            Modules.Language.Add(TOKEN + "LINK_SUBTITLE", "Kurama Link Mode");
            foreach (string language in new[] { "es-419", "es-ES" })
            {
                Modules.Language.Add(TOKEN + "KCM_SUBTITLE", "Modo Chakra de Kurama", language);
                Modules.Language.Add(TOKEN + "LINK_SUBTITLE", "Modo Enlace con Kurama", language);
            }
        }

        internal static string KcmSubtitle { get { return TOKEN + "KCM_SUBTITLE"; } }
        internal static string LinkSubtitle { get { return TOKEN + "LINK_SUBTITLE"; } }

        // dev command: every clashing Tailed Beast Ball rolling now takes that share
        // of its rival's bar (0.05 by default) from the first player, as a blow.
        // It says how many were struck.
        [ConCommand(commandName = "nsboss_ballhit", flags = ConVarFlags.ExecuteOnServer,
                    helpText = "Naruto boss dev: nsboss_ballhit [share] = every clashing Tailed Beast Ball rolling now takes that share of its rival's bar (0.05 by default) from the first player, as a blow")]
        private static void CCBallHit(ConCommandArgs args)
        {
            // The share is taken of the rival's full health. At the 0.05 default, a 20000-health
            // rival means 1000 damage to each ball.
            float share = args.Count > 0 ? args.GetArgFloat(0) : 0.05f;
            // The first player is credited with the hit. With no player or no body, the hit has no
            // attacker.
            CharacterMaster master = PlayerCharacterMasterController.instances.Count > 0 ? PlayerCharacterMasterController.instances[0].master : null;
            GameObject by = master && master.GetBody() ? master.GetBody().gameObject : null;

            int struck = 0;
            foreach (BossClashBall ball in Object.FindObjectsOfType<BossClashBall>())
            {
                HealthComponent health = ball.GetComponent<HealthComponent>();
                HealthComponent rival = ball.owner ? ball.owner.healthComponent : null;
                // Balls with no health or no living owner are skipped and not counted.
                if (!health || !rival) continue;

                health.TakeDamage(new DamageInfo
                {
                    attacker = by,
                    inflictor = by,
                    damage = rival.fullHealth * share,
                    position = ball.transform.position,
                    procCoefficient = 0f,
                    damageType = DamageType.BypassArmor | DamageType.BypassBlock
                });
                struck++;
            }

            Debug.Log("[NarutoShippuden] balls struck: " + struck);
        }

        // dev command: the rival's next second phase, set here rather than left to
        // the coin
        [ConCommand(commandName = "nsboss_branch", flags = ConVarFlags.ExecuteOnServer,
                    helpText = "Naruto boss dev: nsboss_branch <four|kcm|random> = the rival's next second phase (as his first bar empties: the Four-Tails or the Kurama branch)")]
        private static void CCBranch(ConCommandArgs args)
        {
            string word = args.Count > 0 ? args[0].ToLowerInvariant() : "random";
            // Any word other than four or kcm clears the choice back to random. A draw reads the
            // choice but never clears it.
            forcedBranch = word == "four" || word == "kcm" ? word : null;
            Debug.Log("[NarutoShippuden] the rival's next branch: " + (forcedBranch ?? "random"));
        }

        internal static string forcedBranch;
    }
}
