/*
 * Declares the survivor's mastery achievement and lazily builds the skin unlockable it awards,
 * together with English and Spanish name and description text. The two overridden properties
 * supply the body name and difficulty coefficient that the base mastery class checks, and no
 * separate server achievement type is registered. Unlockable caches its definition statically, so
 * repeated calls return the first one.
 */
using RoR2;
using NarutoShippudenMod.Modules;
using KinematicCharacterController;
using NarutoShippudenMod.Modules.Achievements;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    [RegisterAchievement(identifier, unlockableIdentifier, null, 10, null)]
    public class ShippudenMastery : BaseMasteryAchievement
    {
        public const string identifier = "QuaneniaNarutoShippudenClearGameMonsoon";
        public const string unlockableIdentifier = "Skins.Quanenia.NarutoShippuden.Mastery";

        private static UnlockableDef unlockable;

        public override string RequiredCharacterBody => "NarutoShippudenBody";
        public override float RequiredDifficultyCoefficient => 3;

        public static UnlockableDef Unlockable(string skinNameToken, Sprite icon)
        {
            // Later calls return the cached definition and don't register the language tokens
            // again.
            if (unlockable)
                return unlockable;

            unlockable = Content.CreateAndAddUnlockableDef(unlockableIdentifier, skinNameToken, icon);

            // The token is the identifier upper-cased, e.g.
            // ACHIEVEMENT_QUANENIANARUTOSHIPPUDENCLEARGAMEMONSOON, and the _NAME and _DESCRIPTION
            // suffixes are added to it.
            var token = "ACHIEVEMENT_" + identifier.ToUpperInvariant();
            Modules.Language.Add(token + "_NAME", "Naruto (Shippuden): Mastery");
            Modules.Language.Add(token + "_DESCRIPTION", "As Naruto (Shippuden), beat the game or obliterate on Monsoon.");

            foreach (var lang in new string[] { "es-419", "es-ES" })
            {
                Modules.Language.Add(token + "_NAME", "Naruto (Shippuden): Maestría", lang);
                Modules.Language.Add(token + "_DESCRIPTION", "Con Naruto (Shippuden), completa el juego o destrúyete en Monzón.", lang);
            }

            return unlockable;
        }
    }
}
