/*
 * Declares two skin unlock achievements for the Naruto (Shippuden) body, together with the
 * unlockables they grant. The False Son achievement turns on server tracking while that body is in
 * play, and its nested server part grants whenever the False Son death event fires. The mastery
 * achievement leaves its checks to the base class, which reads the body name and difficulty
 * coefficient. Each class's Unlockable creates its UnlockableDef once, caches it, and registers
 * name and description texts in English and two Spanish locales.
 */
using EntityStates.FalseSonBoss;
using NarutoShippudenMod.Modules.Achievements;
using RoR2;
using RoR2.Achievements;
using System;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    // this achievement can be for a standalone skin (like mastery or loop skins), or a multi-skin achievement (like the grandmastery skins)
    [RegisterAchievement("QuaneniaNarutoShippudenClearMeridianEvent", "Skins.Quanenia.NarutoShippuden.FalseSon", null, 5, typeof(ShippudenFalseSon.ShippudenFalseSonServerAchievement))]
    public class ShippudenFalseSon : BaseAchievement
    {

        /// <summary>
        /// Must match the RegisterAchievement string. The text tokens are built from it in upper
        /// case, e.g. ACHIEVEMENT_QUANENIANARUTOSHIPPUDENCLEARMERIDIANEVENT_NAME.
        /// </summary>
        public const string identifier = "QuaneniaNarutoShippudenClearMeridianEvent";
        /// <summary>
        /// Must equal the second RegisterAchievement argument so that the granted achievement maps
        /// to this unlockable.
        /// </summary>
        public const string unlockableIdentifier = "Skins.Quanenia.NarutoShippuden.FalseSon";

        /// <summary>
        /// A static cache shared by every call to this class's Unlockable.
        /// </summary>
        private static RoR2.UnlockableDef unlockable;

        public override BodyIndex LookUpRequiredBodyIndex()
        {
            // The body requirement callbacks below follow whether the played body matches this
            // index.
            return BodyCatalog.FindBodyIndex("QuaneniaNarutoShippudenBody");
        }

        public override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();

            // Server tracking, and with it the death event subscription, is on only while the
            // required body is active.
            this.SetServerTracked(true);
        }

        public override void OnBodyRequirementBroken()
        {
            // Teardown runs in the reverse order of OnBodyRequirementMet: untrack first, then make
            // the base call.
            this.SetServerTracked(false);

            base.OnBodyRequirementBroken();
        }

        private class ShippudenFalseSonServerAchievement : BaseServerAchievement
        {
            public override void OnInstall()
            {
                base.OnInstall();
                // Subscribing on install and removing on uninstall keeps the handler attached only
                // while the achievement is tracked; a leftover handler would keep granting after a
                // body switch.
                SkyJumpDeathState.falseSonDeathEvent += OnFalseSonDefeated;
            }

            public override void OnUninstall()
            {
                base.OnUninstall();
                SkyJumpDeathState.falseSonDeathEvent -= OnFalseSonDefeated;
            }

            private void OnFalseSonDefeated()
            {
                // Grants on every raise of the event while installed, with no check of who dealt
                // the kill.
                Grant();
            }
        }

        public static UnlockableDef Unlockable(string skinNameToken, UnityEngine.Sprite icon)
        {
            // Later calls return the cached def and ignore their token and icon arguments.
            if (unlockable) return unlockable; // prevents potential errors with multiple loadout functions

            unlockable = Modules.Content.CreateAndAddUnlockableDef(unlockableIdentifier, skinNameToken, icon);

            // names and descriptions
            string token = $"ACHIEVEMENT_{identifier.ToUpperInvariant()}";
            Modules.Language.Add(token + "_NAME", "Naruto (Shippuden): Hokage Cloak");
            Modules.Language.Add(token + "_DESCRIPTION", "As Naruto (Shippuden), defeat the False Son.");

            // The same keys are registered again under each Spanish locale code.
            foreach (string language in new[] { "es-419", "es-ES" })
            {
                Modules.Language.Add(token + "_NAME", "Naruto (Shippuden): Capa de Hokage", language);
                Modules.Language.Add(token + "_DESCRIPTION", "Con Naruto (Shippuden), derrota al Falso Hijo.", language);
            }

            return unlockable;
        }
    }

    /// <summary>
    /// No server tracker type is given; the base mastery class does the checking.
    /// </summary>
    [RegisterAchievement("QuaneniaNarutoShippudenClearGameMonsoon", "Skins.Quanenia.NarutoShippuden.Mastery", null, 10, null)]
    public class ShippudenMastery : BaseMasteryAchievement
    {

        public const string identifier = "QuaneniaNarutoShippudenClearGameMonsoon";
        public const string unlockableIdentifier = "Skins.Quanenia.NarutoShippuden.Mastery";

        public override string RequiredCharacterBody => "QuaneniaNarutoShippudenBody";
        /// <summary>
        /// The run difficulty coefficient that the base class checks against; the description text
        /// names Monsoon.
        /// </summary>
        public override float RequiredDifficultyCoefficient => 3f;

        private static RoR2.UnlockableDef unlockable;

        public static UnlockableDef Unlockable(string skinNameToken, UnityEngine.Sprite icon)
        {
            if (unlockable) return unlockable; // prevents potential errors with multiple loadout functions

            unlockable = Modules.Content.CreateAndAddUnlockableDef(unlockableIdentifier, skinNameToken, icon);

            // names and descriptions
            string token = $"ACHIEVEMENT_{identifier.ToUpperInvariant()}";
            Modules.Language.Add(token + "_NAME", "Naruto (Shippuden): Mastery");
            Modules.Language.Add(token + "_DESCRIPTION", "As Naruto (Shippuden), beat the game or obliterate on Monsoon.");

            foreach (string language in new[] { "es-419", "es-ES" })
            {
                Modules.Language.Add(token + "_NAME", "Naruto (Shippuden): Maestría", language);
                Modules.Language.Add(token + "_DESCRIPTION", "Con Naruto (Shippuden), completa el juego o destrúyete en Monzón.", language);
            }

            return unlockable;
        }
    }
}
