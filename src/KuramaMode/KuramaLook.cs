using NarutoShippudenMod.Modules;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode {
    /* Her look lives in the colours: a golden tint, an emission and a Fresnel rim that makes the figure read as energy. It is tinting only, the mesh is never touched.
     * The hands get a stronger emission and rim than the body. */
    public static class KuramaLook {
        private static Texture2D fresnelRamp;

        /// <summary>
        /// This changes the material passed in, not a copy. Everything rendering with it changes
        /// too. A null material is returned as is.
        /// </summary>
        public static Material ChakraMaterial(Material material, bool hands = false) {
            if (!material) return material;
            material.SetColor("_Color", hands ? new Color(1f, 0.78f, 0.3f) : new Color(1f, 0.82f, 0.36f));
            material.SetTexture("_EmTex", material.mainTexture);                // her colours under it, the glow does not erase her outfit
            Materials.SetEmission(material, hands ? 0.7f : 0.45f, new Color(1f, 0.62f, 0.18f));
            material.EnableKeyword("FRESNEL_EMISSION");
            material.SetFloat("_FEON", 1f);
            material.SetTexture("_FresnelRamp", FresnelRamp());
            material.SetTexture("_FresnelMask", Texture2D.whiteTexture);        // the whole body takes the rim
            material.SetFloat("_FresnelPower", 1.6f);
            material.SetFloat("_FresnelBoost", hands ? 3.2f : 2.6f);            // louder on the hands
            return material;
        }

        /* The linked look: an orange cloak tint for Kurama, a paler gold otherwise, with the same rim. */
        public static Material LinkMaterial(Material material, bool kurama) {
            if (!material) return material;
            // Orange when kurama is true, paler gold otherwise.
            material.SetColor("_Color", kurama ? new Color(1f, 0.52f, 0.12f) : new Color(1f, 0.74f, 0.2f));
            material.SetTexture("_EmTex", material.mainTexture);
            Materials.SetEmission(material, kurama ? 0.35f : 0.22f, kurama ? new Color(1f, 0.38f, 0.06f) : new Color(1f, 0.55f, 0.1f));
            material.EnableKeyword("FRESNEL_EMISSION");
            material.SetFloat("_FEON", 1f);
            material.SetTexture("_FresnelRamp", FresnelRamp());
            material.SetTexture("_FresnelMask", Texture2D.whiteTexture);
            material.SetFloat("_FresnelPower", kurama ? 1.8f : 2.2f);
            material.SetFloat("_FresnelBoost", kurama ? 2.4f : 1.8f);
            return material;
        }

        // a 64-wide ramp (all rows alike): black -> warm orange -> gold at the outer end
        private static Texture2D FresnelRamp() {
            // The ramp is built once and cached. Both looks share the same texture.
            if (fresnelRamp) return fresnelRamp;
            // Clamp keeps samples at the outer end from wrapping back to the black start.
            Texture2D t = new Texture2D(64, 4, TextureFormat.RGBA32, false) { wrapMode = TextureWrapMode.Clamp, name = "texKuramaChakraRim" };
            fresnelRamp = t;
            Color warm = new Color(1.00f, 0.32f, 0.05f);          // the body of the rim
            Color gold = new Color(1.00f, 0.85f, 0.40f);          // the golden lit edge
            for (int x = 0; x < 64; x++) {
                // Black below 0.3, reaching warm by 0.75, then turning gold from 0.8 to 1. At
                // x=32, v ≈ 0.508, so the colour is about 44% of the way to warm.
                float v = x / 63f;
                Color c = Color.Lerp(Color.black, warm, Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(0.3f, 0.75f, v)));
                c = Color.Lerp(c, gold, Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(0.8f, 1f, v)));
                for (int y = 0; y < 4; y++) t.SetPixel(x, y, c);
            }
            // Without Apply, the SetPixel writes never reach the GPU copy the shader samples.
            t.Apply();
            return fresnelRamp;
        }
    }
}
