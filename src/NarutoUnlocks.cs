/*
 * Sets up two skill unlocks and the two achievements that grant them, with their English and
 * Spanish texts. Shared helpers find the local user's Naruto body and check the teleporter state.
 * Each achievement turns on server tracking only while its user has the Naruto body. Its nested
 * server tracker then follows teleporter events, fixed updates and damage or death events, and
 * calls Grant when its condition holds. The per-attempt flags are reset whenever a teleporter
 * starts charging.
 */
using NarutoShippudenMod.Modules;
using RoR2;
using RoR2.Achievements;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Language = NarutoShippudenMod.Modules.Language;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    internal static class ShippudenSkillUnlocks
    {
        /// <summary>
        /// Both fields are filled by Init and stay null before it runs.
        /// </summary>
        public static UnlockableDef rendan;
        public static UnlockableDef talk;

        public static void Init(Sprite rendanIcon, Sprite talkIcon)
        {
            // These identifier strings must match the unlockableIdentifier constants of the
            // achievements below, or the achievements would point to no unlockable.
            rendan = Content.CreateAndAddUnlockableDef("Skills.Quanenia.NarutoShippuden.Rendan", "QUANENIA_NARUTOSHIPPUDEN_SPECIAL_RENDAN_NAME", rendanIcon);
            talk = Content.CreateAndAddUnlockableDef("Skills.Quanenia.NarutoShippuden.Talk", "QUANENIA_NARUTOSHIPPUDEN_UTILITY_TALK_NAME", talkIcon);

            // The percentage in the text comes from ShippudenNeverGiveUpAchievement.lowHealth,
            // the same threshold the check uses.
            int percent = Mathf.RoundToInt(ShippudenNeverGiveUpAchievement.lowHealth * 100f);
            // With lowHealth at 0.1, percent is Mathf.RoundToInt(10f) = 10, so the texts read
            // "10%".
            Texts("QuaneniaNarutoShippudenNeverGiveUp", "Naruto: Never Give Up",
                $"As Naruto, defeat a Teleporter boss after falling below {percent}% health during that fight.",
                "Naruto: Nunca me rindo",
                $"Con Naruto, derrota a un jefe del teletransportador después de bajar del {percent}% de vida en ese mismo combate.");
            Texts("QuaneniaNarutoShippudenTalk", "Naruto: Let's Talk",
                "As Naruto, fully charge a Teleporter without leaving its zone and without hurting its boss yourself (your drones, allies and clones don't count).",
                "Naruto: Hablemos",
                "Con Naruto, carga del todo un teletransportador sin salir de su zona y sin hacer daño tú mismo a su jefe (tus drones, aliados y clones no cuentan).");
        }

        private static void Texts(string identifier, string name, string description, string spanishName, string spanishDescription)
        {
            // For example, "QuaneniaNarutoShippudenTalk" gives
            // "ACHIEVEMENT_QUANENIANARUTOSHIPPUDENTALK", plus "_NAME" and "_DESCRIPTION".
            string token = "ACHIEVEMENT_" + identifier.ToUpperInvariant();
            Language.Add(token + "_NAME", name);
            Language.Add(token + "_DESCRIPTION", description);
            // The same Spanish text is registered for both Latin American and Spain Spanish; other
            // languages get only the English text.
            foreach (string language in new[] { "es-419", "es-ES" })
            {
                Language.Add(token + "_NAME", spanishName, language);
                Language.Add(token + "_DESCRIPTION", spanishDescription, language);
            }
        }

        /// <summary>
        /// Returns null for a missing user, master or body, or when the body is not the Naruto
        /// body. Callers only need a truthiness check.
        /// </summary>
        public static CharacterBody NarutoOf(NetworkUser user)
        {
            CharacterBody body = user && user.master ? user.master.GetBody() : null;
            // The body index is looked up by name on every call.
            if (!body || body.bodyIndex != BodyCatalog.FindBodyIndex("QuaneniaNarutoShippudenBody"))
            {
                return null;
            }
            return body;
        }

        public static bool TeleporterFight()
        {
            TeleporterInteraction teleporter = TeleporterInteraction.instance;
            // isCharged stays true once charging ends, so this also covers a boss still alive or
            // killed after the charge is complete.
            return teleporter && (teleporter.isCharging || teleporter.isCharged);
        }

        public static bool TeleporterBoss(CharacterMaster master)
        {
            TeleporterInteraction teleporter = TeleporterInteraction.instance;
            CombatSquad squad = teleporter && teleporter.bossGroup ? teleporter.bossGroup.combatSquad : null;
            // False when there is no teleporter, boss group or squad. Only masters in the
            // teleporter's own boss squad count, so other bosses elsewhere do not.
            return master && squad && squad.ContainsMember(master);
        }
    }

    /// <summary>
    /// The attribute links the identifier to the Rendan unlockable and names the nested
    /// ServerAchievement as the server-side tracker.
    /// </summary>
    [RegisterAchievement(ShippudenNeverGiveUpAchievement.identifier, ShippudenNeverGiveUpAchievement.unlockableIdentifier, null, 3u, typeof(ShippudenNeverGiveUpAchievement.ServerAchievement))]
    public class ShippudenNeverGiveUpAchievement : BaseAchievement
    {
        public const string identifier = "QuaneniaNarutoShippudenNeverGiveUp";
        public const string unlockableIdentifier = "Skills.Quanenia.NarutoShippuden.Rendan";
        /// <summary>
        /// The one threshold behind both the achievement text in ShippudenSkillUnlocks.Init and the
        /// check in OnFixedUpdate. Changing it updates both.
        /// </summary>
        public const float lowHealth = 0.1f;

        public override BodyIndex LookUpRequiredBodyIndex()
        {
            return BodyCatalog.FindBodyIndex("QuaneniaNarutoShippudenBody");
        }

        public override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();
            // Tracking starts after the base setup and stops before the base teardown. The server
            // tracker is installed only while this user plays the Naruto body.
            SetServerTracked(true);
        }

        public override void OnBodyRequirementBroken()
        {
            SetServerTracked(false);
            base.OnBodyRequirementBroken();
        }

        private class ServerAchievement : BaseServerAchievement
        {
            /// <summary>
            /// Set once health drops below lowHealth during a teleporter fight. It stays set until
            /// the next teleporter starts charging.
            /// </summary>
            private bool fellLow;

            public override void OnInstall()
            {
                base.OnInstall();
                TeleporterInteraction.onTeleporterBeginChargingGlobal += OnBeginCharging;
                // Health is polled every fixed step instead of on damage events, so healing back
                // above the threshold cannot undo a recorded low.
                RoR2Application.onFixedUpdate += OnFixedUpdate;
                GlobalEventManager.onCharacterDeathGlobal += OnCharacterDeath;
            }

            public override void OnUninstall()
            {
                TeleporterInteraction.onTeleporterBeginChargingGlobal -= OnBeginCharging;
                RoR2Application.onFixedUpdate -= OnFixedUpdate;
                GlobalEventManager.onCharacterDeathGlobal -= OnCharacterDeath;
                base.OnUninstall();
            }

            private void OnBeginCharging(TeleporterInteraction teleporter)
            {
                // Each charge starts a new attempt, so a low from an earlier fight does not carry
                // over.
                fellLow = false;
            }

            private void OnFixedUpdate()
            {
                if (fellLow || !ShippudenSkillUnlocks.TeleporterFight())
                {
                    return;
                }
                CharacterBody naruto = ShippudenSkillUnlocks.NarutoOf(networkUser);
                // combinedHealthFraction is compared, so it must go under 0.1 of the combined
                // maximum. For example, 45 of 500 is 0.09, which sets the flag. A dead body never
                // counts.
                if (naruto && naruto.healthComponent.alive && naruto.healthComponent.combinedHealthFraction < lowHealth)
                {
                    fellLow = true;
                }
            }

            private void OnCharacterDeath(DamageReport report)
            {
                // Any boss death during the charging or charged phase can grant, as long as a low
                // was recorded first in this fight.
                if (!fellLow || report == null || !report.victimIsBoss || !ShippudenSkillUnlocks.TeleporterFight())
                {
                    return;
                }
                CharacterBody naruto = ShippudenSkillUnlocks.NarutoOf(networkUser);
                // Naruto must still be alive when the boss dies. Falling low and then dying does
                // not count.
                if (naruto && naruto.healthComponent && naruto.healthComponent.alive)
                {
                    Grant();
                }
            }
        }
    }

    /// <summary>Finish the teleporter without ever leaving its zone or hitting its boss yourself.</summary>
    [RegisterAchievement(ShippudenTalkAchievement.identifier, ShippudenTalkAchievement.unlockableIdentifier, null, 3u, typeof(ShippudenTalkAchievement.ServerAchievement))]
    public class ShippudenTalkAchievement : BaseAchievement
    {
        public const string identifier = "QuaneniaNarutoShippudenTalk";
        public const string unlockableIdentifier = "Skills.Quanenia.NarutoShippuden.Talk";

        public override BodyIndex LookUpRequiredBodyIndex()
        {
            return BodyCatalog.FindBodyIndex("QuaneniaNarutoShippudenBody");
        }

        public override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();
            SetServerTracked(true);
        }

        public override void OnBodyRequirementBroken()
        {
            SetServerTracked(false);
            base.OnBodyRequirementBroken();
        }

        private class ServerAchievement : BaseServerAchievement
        {
            /// <summary>
            /// False until a teleporter starts charging, so nothing is tracked or granted before
            /// that. It turns false for good in this attempt on leaving the zone, on dying, on
            /// hitting the boss, or once the charge completes.
            /// </summary>
            private bool clean;
            /// <summary>
            /// Standing outside the zone only breaks the attempt after the player has been inside
            /// once. That allows the charge to begin with the player away from the zone.
            /// </summary>
            private bool entered;

            public override void OnInstall()
            {
                base.OnInstall();
                TeleporterInteraction.onTeleporterBeginChargingGlobal += OnBeginCharging;
                TeleporterInteraction.onTeleporterChargedGlobal += OnCharged;
                GlobalEventManager.onServerDamageDealt += OnDamageDealt;
                RoR2Application.onFixedUpdate += OnFixedUpdate;
            }

            public override void OnUninstall()
            {
                TeleporterInteraction.onTeleporterBeginChargingGlobal -= OnBeginCharging;
                TeleporterInteraction.onTeleporterChargedGlobal -= OnCharged;
                GlobalEventManager.onServerDamageDealt -= OnDamageDealt;
                RoR2Application.onFixedUpdate -= OnFixedUpdate;
                base.OnUninstall();
            }

            private void OnBeginCharging(TeleporterInteraction teleporter)
            {
                // Every new charge starts a fresh attempt, which can succeed again even after an
                // earlier one failed.
                clean = true;
                entered = false;
            }

            private void OnFixedUpdate()
            {
                // Once the attempt is lost, the per-step checks stop until the next charge.
                if (!clean)
                {
                    return;
                }
                TeleporterInteraction teleporter = TeleporterInteraction.instance;
                if (!teleporter || !teleporter.isCharging)
                {
                    return;
                }
                CharacterBody naruto = ShippudenSkillUnlocks.NarutoOf(networkUser);
                HoldoutZoneController zone = teleporter.holdoutZoneController;
                // Lacking a Naruto body, for example after death or a body change, fails the
                // attempt.
                if (!naruto || !naruto.healthComponent.alive)
                {
                    clean = false;
                    return;
                }
                // A teleporter without a holdout zone counts as being inside, so the attempt
                // cannot fail through position.
                if (!zone || zone.IsBodyInChargingRadius(naruto))
                {
                    entered = true;
                }
                else if (entered)
                {
                    // The player was inside before and is now outside the charging radius, which
                    // ends the attempt.
                    clean = false;
                }
            }

            private void OnDamageDealt(DamageReport report)
            {
                // Damage outside a teleporter fight is ignored, so hits before charging starts do
                // not matter.
                if (!clean || report == null || !report.attackerBody || !ShippudenSkillUnlocks.TeleporterFight())
                {
                    return;
                }
                CharacterBody naruto = ShippudenSkillUnlocks.NarutoOf(networkUser);
                // Only hits whose attacker is this user's own Naruto body count. Drones, allies
                // and clones have other bodies, so their damage to the boss leaves the attempt
                // intact.
                if (report.attackerBody == naruto && ShippudenSkillUnlocks.TeleporterBoss(report.victimMaster))
                {
                    clean = false;
                }
            }

            private void OnCharged(TeleporterInteraction teleporter)
            {
                CharacterBody naruto = ShippudenSkillUnlocks.NarutoOf(networkUser);
                // All three conditions must hold at the moment the charge completes: the attempt
                // is intact, the player entered the zone, and Naruto is alive.
                if (clean && entered && naruto && naruto.healthComponent.alive)
                {
                    Grant();
                }
                // Cleared whether or not the grant happened, so later events in the same stage
                // cannot grant a second time.
                clean = false;
            }
        }
    }
}
