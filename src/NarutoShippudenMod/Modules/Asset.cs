using System.IO;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Modules
{
    /// <summary>The mod's asset bundle and the prefabs made from it.</summary>
    internal static class Asset
    {
        /// <summary>
        /// A bundle from the AssetBundles folder beside the plug-in. A missing bundle is logged
        /// and gives null.
        /// </summary>
        public static AssetBundle LoadAssetBundle(string bundleName)
        {
            string path = Path.Combine(NarutoShippudenPlugin.folder, "AssetBundles", bundleName);
            AssetBundle assetBundle = AssetBundle.LoadFromFile(path);
            if (!assetBundle)
            {
                Log.Error("failed to load the asset bundle " + path);
            }
            return assetBundle;
        }

        public static GameObject LoadEffect(AssetBundle assetBundle, string resourceName)
        {
            return LoadEffect(assetBundle, resourceName, "", false);
        }

        public static GameObject LoadEffect(AssetBundle assetBundle, string resourceName, bool parentToTransform)
        {
            return LoadEffect(assetBundle, resourceName, "", parentToTransform);
        }

        /// <summary>
        /// A bundle prefab made into an effect and added to the content: an EffectComponent
        /// (placed at the referenced transform, parented to it if asked, playing soundName when
        /// spawned), VFXAttributes and a DestroyOnTimer (12 s unless the caller sets its own). A
        /// missing prefab is logged and gives null.
        /// </summary>
        public static GameObject LoadEffect(AssetBundle assetBundle, string resourceName, string soundName, bool parentToTransform)
        {
            GameObject effect = assetBundle.LoadAsset<GameObject>(resourceName);
            if (!effect)
            {
                Log.ErrorAssetBundle(resourceName, assetBundle.name);
                return null;
            }

            EffectComponent effectComponent = effect.GetComponent<EffectComponent>();
            if (!effectComponent)
            {
                effectComponent = effect.AddComponent<EffectComponent>();
            }
            effectComponent.applyScale = false;
            effectComponent.positionAtReferencedTransform = true;
            effectComponent.parentToReferencedTransform = parentToTransform;
            effectComponent.soundName = soundName;

            VFXAttributes attributes = effect.GetComponent<VFXAttributes>();
            if (!attributes)
            {
                attributes = effect.AddComponent<VFXAttributes>();
            }
            attributes.vfxPriority = VFXAttributes.VFXPriority.Always;

            if (!effect.GetComponent<DestroyOnTimer>())
            {
                effect.AddComponent<DestroyOnTimer>().duration = 12f;
            }

            Content.CreateAndAddEffectDef(effect);
            return effect;
        }

        /// <summary>One of the game's crosshairs, by its short name ("SimpleDot").</summary>
        public static GameObject LoadCrosshair(string crosshairName)
        {
            return LegacyResourcesAPI.Load<GameObject>("Prefabs/Crosshair/" + crosshairName + "Crosshair");
        }

        /// <summary>Turns every renderer's materials on the prefab over to the game's shader.</summary>
        public static void ConvertAllRenderersToHopooShader(GameObject prefab)
        {
            foreach (Renderer renderer in prefab.GetComponentsInChildren<Renderer>(true))
            {
                Material[] materials = renderer.sharedMaterials;
                if (materials == null)
                {
                    continue;
                }
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i] = Materials.ConvertDefaultShaderToHopoo(materials[i]);
                }
                renderer.sharedMaterials = materials;
            }
        }
    }
}
