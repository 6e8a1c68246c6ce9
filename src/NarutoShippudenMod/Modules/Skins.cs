/*
 * Builds skin definitions and icons at run time. CreateSkinDef fills a SkinDefParams with renderer
 * infos and object activations, then creates the SkinDef while SkinDef.Awake is hooked to do
 * nothing, leaving the skin's own arrays empty so its content is carried by the params.
 * AddMinionSkin later appends to those params, and CreateSkinIcon draws a four-colour sprite for
 * an icon.
 */
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Modules{
    internal static class Skins
    {
        internal static SkinDef CreateSkinDef(string nameToken, Sprite icon, CharacterModel.RendererInfo[] rendererInfos, GameObject root, IEnumerable<GameObject> shown = null, IEnumerable<GameObject> hidden = null, UnlockableDef unlockableDef = null)
        {
            var activations = new List<SkinDefParams.GameObjectActivation>();
            // Null shown or hidden lists count as empty; shown objects come first in the
            // activations.
            foreach (var obj in shown ?? Enumerable.Empty<GameObject>())
                activations.Add(new SkinDefParams.GameObjectActivation() { gameObject = obj, shouldActivate = true });

            foreach (var obj in hidden ?? Enumerable.Empty<GameObject>())
                activations.Add(new SkinDefParams.GameObjectActivation() { gameObject = obj, shouldActivate = false });

            var skinDefParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skinDefParams.name = nameToken + "_PARAMS";
            // The array is cloned, so later reassigning entries in the caller's array leaves this
            // skin unchanged.
            skinDefParams.rendererInfos = (CharacterModel.RendererInfo[])rendererInfos.Clone();
            skinDefParams.gameObjectActivations = activations.ToArray();
            skinDefParams.meshReplacements = new SkinDefParams.MeshReplacement[0];
            skinDefParams.projectileGhostReplacements = new SkinDefParams.ProjectileGhostReplacement[0];
            skinDefParams.minionSkinReplacements = new SkinDefParams.MinionSkinReplacement[0];
            skinDefParams.lightReplacements = new CharacterModel.LightInfo[0];

            // The hook is added just before CreateInstance and removed once the fields are set, so
            // Awake is skipped only during this setup.
            On.RoR2.SkinDef.Awake += DoNothing;
            var skinDef = ScriptableObject.CreateInstance<SkinDef>();
            skinDef.baseSkins = System.Array.Empty<SkinDef>();
            skinDef.icon = icon;
            skinDef.unlockableDef = unlockableDef;
            skinDef.rootObject = root;
            skinDef.skinDefParams = skinDefParams;
            skinDef.rendererInfos = new CharacterModel.RendererInfo[0];
            skinDef.gameObjectActivations = new SkinDef.GameObjectActivation[0];
            skinDef.meshReplacements = new SkinDef.MeshReplacement[0];
            skinDef.projectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0];
            skinDef.minionSkinReplacements = new SkinDef.MinionSkinReplacement[0];
            skinDef.nameToken = nameToken;
            skinDef.name = nameToken;
            On.RoR2.SkinDef.Awake -= DoNothing;
            return skinDef;
        }

        // adds a minion skin replacement to the skin's params
        internal static void AddMinionSkin(SkinDef skinDef, GameObject minionBodyPrefab, SkinDef minionSkin)
        {
            SkinDefParams skinDefParams = skinDef ? skinDef.skinDefParams : null;
            // Missing params, prefab or minion skin returns without any change.
            if (!skinDefParams || !minionBodyPrefab || !minionSkin)
                return;

            // Copies the existing entries (null counts as none) and appends one, so calling twice
            // with the same pair adds it twice.
            var replacements = new List<SkinDefParams.MinionSkinReplacement>(skinDefParams.minionSkinReplacements ?? new SkinDefParams.MinionSkinReplacement[0])
                {
                    new SkinDefParams.MinionSkinReplacement { minionBodyPrefab = minionBodyPrefab, minionSkin = minionSkin },
                };
            skinDefParams.minionSkinReplacements = replacements.ToArray();
        }

        // one colour per side, split along the diagonals, with a dark line on each diagonal
        internal static Sprite CreateSkinIcon(Color top, Color right, Color bottom, Color left)
        {
            const int size = 128;
            var ink = new Color(0.12f, 0.12f, 0.14f);
            var texture = new Texture2D(size, size, TextureFormat.RGBA32, false)
            {
                wrapMode = TextureWrapMode.Clamp,
            };

            var pixels = new Color[size * size];
            for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
            {
                // Pixel centres relative to the texture centre run from -63.5 to 63.5; texture
                // rows start at the bottom, so positive v is the top.
                float u = x + 0.5f - size * 0.5f;
                float v = y + 0.5f - size * 0.5f;
                // Points on a diagonal go to top or bottom because those tests use >=; pixel (100,
                // 120) has u 36.5 and v 56.5, so it is top.
                Color colour = v >= Mathf.Abs(u) ? top
                    : -v >= Mathf.Abs(u) ? bottom
                    : u > 0 ? right
                    : left;
                // Pixels where |u| and |v| differ by less than 2.5 become ink: pixel (66, 64) has
                // u 2.5 and v 0.5, a gap of 2, so it is drawn dark.
                if (Mathf.Abs(Mathf.Abs(u) - Mathf.Abs(v)) < 2.5f)
                    colour = ink;
                pixels[y * size + x] = colour;
            }
            texture.SetPixels(pixels);
            texture.Apply();

            return Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
        }

        // keeps SkinDef.Awake from running while the skin is being set up
        private static void DoNothing(On.RoR2.SkinDef.orig_Awake orig, SkinDef self) { }
    }
}
