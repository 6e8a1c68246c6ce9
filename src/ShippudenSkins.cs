/*
 * Builds the survivor's three skins and keeps their look consistent wherever the character is
 * shown. Each skin shows some named child parts of the model and hides the others. The `worn`
 * table records the same split by skin index so that Dress can apply it to plain copies of the
 * model. Init must run before DressClones, because it fills `skins`, which DressClones reads. The
 * order of `skins` has to line up with the rows of `worn`.
 */
using R2API;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;
using static NarutoShippudenMod.Modules.Skins;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    public static class ShippudenSkins
    {
        public const string Body = "NarutoShippudenBody";
        public const string Eyes = "NarutoShippudenEyes";
        public const string SasukeOutfit = "NarutoSkinBody";
        public const string CloakBody = "NarutoSkinCloakBody";
        public const string Cloak = "NarutoSkinCloak";

        public static readonly string[] all = { Body, Eyes, SasukeOutfit, CloakBody, Cloak };
        /// <summary>
        /// Row i lists the parts shown for skin index i: 0 default, 1 Sasuke outfit, 2 cloak. Eyes
        /// appear in every row.
        /// </summary>
        private static readonly string[][] worn =
        {
            new[] { Body, Eyes },
            new[] { SasukeOutfit, Eyes },
            new[] { CloakBody, Cloak, Eyes },
        };

        public static SkinDef[] skins;

        public static string[] Worn(CharacterBody body)
        {
            return Worn((bool)body ? (int)body.skinIndex : 0);
        }

        public static string[] Worn(int skin)
        {
            // Any index outside 0 to 2 falls back to the default row. For example, -1 or 3 gives
            // Body and Eyes.
            return skin >= 0 && skin < worn.Length ? worn[skin] : worn[0];
        }

        public static void Init(CharacterModel model, GameObject display, Sprite defaultIcon)
        {
            ChildLocator children = model.GetComponent<ChildLocator>();
            // Every name passed here must exist in the model's ChildLocator, or reading
            // .gameObject from a missing child makes Init fail.
            GameObject Part(string name) => children.FindChild(name).gameObject;

            // The first array is the skin's own parts and the second is every other skin's parts.
            // The three calls split the four outfit parts the same way `worn` does, with Eyes
            // shown in every skin.
            SkinDef defaultSkin = CreateSkinDef("DEFAULT_SKIN", defaultIcon, model.baseRendererInfos, model.gameObject, new[] { Part(Body) }, new[] { Part(SasukeOutfit), Part(CloakBody), Part(Cloak) }, null);

            string sasukeToken = "QUANENIA_NARUTOSHIPPUDEN_SKIN_SASUKE_NAME";
            Sprite sasukeIcon = CreateSkinIcon(new Color(0.85f, 0.86f, 0.9f), new Color(0.55f, 0.42f, 0.7f), new Color(0.2f, 0.22f, 0.35f), new Color(0.98f, 0.85f, 0.3f));
            SkinDef sasukeSkin = CreateSkinDef(sasukeToken, sasukeIcon, model.baseRendererInfos, model.gameObject, new[] { Part(SasukeOutfit) }, new[] { Part(Body), Part(CloakBody), Part(Cloak) }, ShippudenMastery.Unlockable(sasukeToken, sasukeIcon));

            string cloakToken = "QUANENIA_NARUTOSHIPPUDEN_SKIN_CLOAK_NAME";
            Sprite cloakIcon = CreateSkinIcon(new Color(0.92f, 0.9f, 0.86f), new Color(0.75f, 0.2f, 0.18f), new Color(0.22f, 0.24f, 0.36f), new Color(0.95f, 0.5f, 0.15f));
            SkinDef cloakSkin = CreateSkinDef(cloakToken, cloakIcon, model.baseRendererInfos, model.gameObject, new[] { Part(CloakBody), Part(Cloak) }, new[] { Part(Body), Part(SasukeOutfit) }, ShippudenFalseSon.Unlockable(cloakToken, cloakIcon));

            skins = new[] { defaultSkin, sasukeSkin, cloakSkin };
            // The same array goes to the in-game model and to the display prefab, so skin indices
            // mean the same thing in both.
            model.gameObject.AddComponent<ModelSkinController>().skins = skins;

            ModelSkinController displayController = display.GetComponent<ModelSkinController>();
            // An existing controller on the display is reused instead of adding a second one.
            if (!displayController)
            {
                displayController = display.AddComponent<ModelSkinController>();
            }
            displayController.skins = skins;
        }

        /// <summary>Gives the clone body a minion skin for every skin.</summary>
        public static void DressClones(GameObject cloneBodyPrefab)
        {
            // Before Init, there are no skins to copy and the clones keep their prefab look.
            if (skins == null)
            {
                return;
            }
            foreach (SkinDef skin in skins)
            {
                AddMinionSkin(skin, cloneBodyPrefab, skin);
            }
        }

        /// <summary>Shows only the parts worn with the given skin on a character copy.</summary>
        public static void Dress(GameObject copy, int skin)
        {
            ChildLocator children = copy ? copy.GetComponent<ChildLocator>() : null;
            if (!children)
            {
                return;
            }
            // For skin 2 the shown set is CloakBody, Cloak and Eyes. Body and SasukeOutfit are
            // then switched off. Parts the copy lacks are skipped.
            string[] show = Worn(skin);
            foreach (string name in all)
            {
                Transform part = children.FindChild(name);
                if ((bool)part)
                {
                    part.gameObject.SetActive(System.Array.IndexOf(show, name) >= 0);
                }
            }
        }

        /// <summary>The skin index of the body behind a model, or 0 when there is none.</summary>
        public static int SkinOf(Transform model)
        {
            CharacterModel source = model ? model.GetComponent<CharacterModel>() : null;
            // Missing model, CharacterModel or body all give 0, the default skin index, which Worn
            // also treats as the default.
            return source && source.body ? (int)source.body.skinIndex : 0;
        }
    }
}
