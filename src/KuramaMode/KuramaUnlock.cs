/*
 * Sets up Kurama mode's unlockable and achievement texts, and defines the achievement that grants
 * it. Init creates the unlockable under the same identifier string that the achievement names as
 * its reward, then adds the achievement's name and description with no language code and for two
 * Spanish locales. The achievement turns on server tracking only while the required body is in
 * use. Its server part watches every character death and grants when FormUnlock.Met accepts the
 * report for this network user.
 */
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using RoR2;
using RoR2.Achievements;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode
{
    /// <summary>
    /// The unlockable and achievement for Kurama mode, with the achievement's English and Spanish texts.
    /// </summary>
    internal static class KuramaUnlock
    {
        public static void Init(UnityEngine.Sprite icon)
        {
            // This identifier must match unlockableIdentifier below, since that string is the only
            // link between the unlockable and the achievement.
            KuramaContent.unlockable = Modules.Content.CreateAndAddUnlockableDef("Skills.Quanenia.NarutoShippuden.KuramaMode", "QUANENIA_NARUTOSHIPPUDEN_KURAMA_NAME", icon);

            // The keys are derived from the identifier, for example
            // ACHIEVEMENT_QUANENIANARUTOSHIPPUDENKURAMALINK_NAME, so renaming the identifier moves
            // the texts with it.
            string achievementKey = "ACHIEVEMENT_" + KuramaLinkAchievement.identifier.ToUpperInvariant();
            Modules.Language.Add(achievementKey + "_NAME", "Naruto: Kurama Link");
            Modules.Language.Add(achievementKey + "_DESCRIPTION", "As Naruto, defeat Mithrix in a run where your transformation gauge never hits 0. You can transform as much as you want: just turn it off yourself before it empties.");
            // The Spanish texts are added once per locale code, so both locales get the same
            // strings.
            string[] spanish = { "es-419", "es-ES" };
            for (int i = 0; i < spanish.Length; i++)
            {
                Modules.Language.Add(achievementKey + "_NAME", "Naruto: Enlace con Kurama", spanish[i]);
                Modules.Language.Add(achievementKey + "_DESCRIPTION", "Con Naruto, derrota a Mithrix en una partida en la que la barra de tu transformación no llegue nunca a 0. Puedes transformarte cuanto quieras: quítatela tú antes de que se vacíe.", spanish[i]);
            }
        }
    }

    /// <summary>
    /// The nested ServerAchievement type named here is what runs on the server while tracking is
    /// on.
    /// </summary>
    [RegisterAchievement(identifier, unlockableIdentifier, null, 3, typeof(KuramaLinkAchievement.ServerAchievement))]
    public class KuramaLinkAchievement : BaseAchievement
    {
        public const string identifier = "QuaneniaNarutoShippudenKuramaLink";
        public const string unlockableIdentifier = "Skills.Quanenia.NarutoShippuden.KuramaMode";

        public override BodyIndex LookUpRequiredBodyIndex()
        {
            return BodyCatalog.FindBodyIndex("QuaneniaNarutoShippudenBody");
        }

        public override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();
            // Tracking starts after the base setup and stops before the base teardown, so the
            // server part exists only while the body requirement holds.
            SetServerTracked(true);
        }

        public override void OnBodyRequirementBroken()
        {
            SetServerTracked(false);
            base.OnBodyRequirementBroken();
        }

        private class ServerAchievement : BaseServerAchievement
        {
            public override void OnInstall()
            {
                base.OnInstall();
                // Subscribing on install and unsubscribing on uninstall keeps the death handler
                // alive only while tracking is on.
                GlobalEventManager.onCharacterDeathGlobal += OnCharacterDeath;
            }

            public override void OnUninstall()
            {
                GlobalEventManager.onCharacterDeathGlobal -= OnCharacterDeath;
                base.OnUninstall();
            }

            private void OnCharacterDeath(DamageReport report)
            {
                // Grant runs on any death report that Met accepts for this user.
                if (FormUnlock.Met(report, base.networkUser))
                {
                    Grant();
                }
            }
        }
    }
}
