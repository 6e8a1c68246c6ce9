/*
 * Defines an achievement for the survivor that is granted when the False Son boss dies. It also
 * lazily creates the skin unlockable the achievement awards, along with its English and Spanish
 * text. The client-side achievement switches server tracking on while the required body is in use
 * and off when it stops. The nested server achievement listens for the death event only while it
 * is installed.
 */
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Modules.Achievements;
using RoR2;
using RoR2.Achievements;
using System;
using UnityEngine;
using EntityStates.FalseSonBoss;


namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    // This is for the Meridian Event achievement.
    [RegisterAchievement(identifier, unlockableIdentifier, null, 5, typeof(ShippudenFalseSonServerAchievement))]
    public class ShippudenFalseSon : BaseAchievement
    {
        public const string identifier = "QuaneniaNarutoShippudenClearMeridianEvent";
        public const string unlockableIdentifier = "Skins.Quanenia.NarutoShippuden.FalseSon";

        private static UnlockableDef unlockable;

        public override BodyIndex LookUpRequiredBodyIndex()
        {
            // The lookup is by body name, so the string must match the registered body name
            // exactly.
            return BodyCatalog.FindBodyIndex("NarutoShippudenBody");
        }

        public override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();

            this.SetServerTracked(true);
        }

        public override void OnBodyRequirementBroken()
        {
            // Tracking is switched off before the base teardown, mirroring the setup order, where
            // it is switched on after the base call.
            this.SetServerTracked(false);
            base.OnBodyRequirementBroken();
        }

        public static UnlockableDef Unlockable(string skinNameToken, Sprite icon)
        {
            // Because of the static cache, the definition and its language tokens are created only
            // on the first call; later calls ignore their arguments and return that first result.
            if (unlockable)
                return unlockable;

            unlockable = Content.CreateAndAddUnlockableDef(unlockableIdentifier, skinNameToken, icon);

            // The token is derived from the identifier, e.g.
            // ACHIEVEMENT_QUANENIANARUTOSHIPPUDENCLEARMERIDIANEVENT_NAME, and it has to match the
            // name the achievement system looks up.
            var token = "ACHIEVEMENT_" + identifier.ToUpperInvariant();
            Modules.Language.Add(token + "_NAME", "Naruto (Shippuden): Hokage Cloak");
            Modules.Language.Add(token + "_DESCRIPTION", "As Naruto (Shippuden), defeat the False Son.");

            // The same two tokens are added again for each of the two Spanish locale codes.
            foreach (var lang in new string[] { "es-419", "es-ES" })
            {
                Modules.Language.Add(token + "_NAME", "Naruto (Shippuden): Capa de Hokage", lang);
                Modules.Language.Add(token + "_DESCRIPTION", "Con Naruto (Shippuden), derrota al Falso Hijo.", lang);
            }

            return unlockable;
        }

        /// <summary>
        /// Runs on the server and grants the achievement through the False Son death event; the
        /// attribute above links it to the outer achievement.
        /// </summary>
        private class ShippudenFalseSonServerAchievement : BaseServerAchievement
        {
            public override void OnInstall()
            {
                base.OnInstall();
                // Subscribing here and removing the same handler in OnUninstall keeps an
                // uninstalled achievement from reacting to later deaths.
                SkyJumpDeathState.falseSonDeathEvent += this.OnFalseSonDefeated;
            }

            public override void OnUninstall()
            {
                base.OnUninstall();
                SkyJumpDeathState.falseSonDeathEvent -= this.OnFalseSonDefeated;
            }

            private void OnFalseSonDefeated()
            {
                this.Grant();
            }
        }
    }
}
