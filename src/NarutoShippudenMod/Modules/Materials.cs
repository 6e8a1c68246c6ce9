using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Modules
{
    /// <summary>
    /// The bundle's materials are made with Unity's standard shader; the game draws characters
    /// with its own (Hopoo's) shader, whose properties are named differently (_EmTex, _EmColor,
    /// _EmPower, the Fresnel rim…). These turn a material over to it.
    /// </summary>
    internal static class Materials
    {
        private static Shader hotpoo;

        private static Shader Hotpoo
        {
            get
            {
                if (!hotpoo)
                {
                    hotpoo = LegacyResourcesAPI.Load<Shader>("Shaders/Deferred/HGStandard");
                }
                return hotpoo;
            }
        }

        /// <summary>
        /// The bundle's material, on the game's shader. The bundle gives the same material on
        /// every load, so this changes that material; a missing one is logged and gives null.
        /// </summary>
        public static Material LoadMaterial(AssetBundle assetBundle, string materialName)
        {
            Material material = assetBundle.LoadAsset<Material>(materialName);
            if (!material)
            {
                Log.ErrorAssetBundle(materialName, assetBundle.name);
                return null;
            }
            return ConvertDefaultShaderToHopoo(material);
        }

        /// <summary>
        /// Moves a material over to the game's shader, keeping its colour, texture and emission.
        /// A material already on it is left as it is, so converting twice changes nothing.
        /// </summary>
        public static Material ConvertDefaultShaderToHopoo(Material material)
        {
            if (!material || (Hotpoo && material.shader == Hotpoo))
            {
                return material;
            }

            Color color = material.HasProperty("_Color") ? material.GetColor("_Color") : Color.white;
            Texture texture = material.mainTexture;
            Color emission = material.HasProperty("_EmissionColor") ? material.GetColor("_EmissionColor") : Color.black;

            material.shader = Hotpoo;
            material.SetColor("_Color", color);
            material.mainTexture = texture;
            if (emission.r + emission.g + emission.b > 0f)
            {
                SetEmission(material, 1f, emission);
            }
            return material;
        }

        /// <summary>The game shader's glow: its colour and strength.</summary>
        public static void SetEmission(Material material, float power, Color color)
        {
            material.SetColor("_EmColor", color);
            material.SetFloat("_EmPower", power);
        }
    }
}
