/*
 * Loads the survivor's prefabs, effects and network sound events from the asset bundle and
 * prepares them, storing each in a static field that other code reads. Init must run first: it
 * stores the bundle for the loaders, registers the sound events, then builds the effects, the
 * clone model and the Fuma Shuriken. Each loader logs an error and returns null when an asset is
 * missing, so a field can stay null, and each setup step checks its prefab before touching it.
 * Changes are made on the prefabs themselves, so they carry over to every copy spawned from them.
 */
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    public static class ShippudenAssets
    {
        public static GameObject rasenganOrbPrefab;
        public static GameObject kyuubiRasenganOrbPrefab;
        public static GameObject dashTrailPrefab;
        public static GameObject clonePrefab;
        public static GameObject fumaShurikenPrefab;
        public static GameObject rasenShurikenHandPrefab;
        public static GameObject talkTearsPrefab;

        public static GameObject rasenganBlastEffect;
        public static GameObject kyuubiRasenganBlastEffect;
        public static GameObject impactEffect;
        public static GameObject hitSparkEffect;
        public static GameObject clonePuffEffect;
        public static GameObject experienceEffect;
        public static GameObject swingEffect;
        public static GameObject rasenShurikenGrindEffect;
        public static GameObject rasenShurikenBlastEffect;

        public static Modules.NetworkSounds comboHitSoundEvent;
        public static Modules.NetworkSounds comboFinisherHitSoundEvent;
        public static Modules.NetworkSounds rasenganBlastSoundEvent;
        public static Modules.NetworkSounds diveKickLandSoundEvent;
        public static Modules.NetworkSounds clonePuffSoundEvent;
        public static Modules.NetworkSounds experienceSoundEvent;
        public static Modules.NetworkSounds fumaHitSoundEvent;
        public static Modules.NetworkSounds rasenShurikenBurstSoundEvent;
        public static Modules.NetworkSounds rasenShurikenBlastSoundEvent;

        /// <summary>
        /// Set by Init and read by every loader; a loader called before Init hits a null bundle.
        /// </summary>
        private static AssetBundle _assetBundle;

        public static void Init(AssetBundle assetBundle)
        {
            // Stored before any loader runs, since CreateEffects, CreateClone and
            // CreateFumaShuriken all read it.
            _assetBundle = assetBundle;

            comboHitSoundEvent = Modules.Content.CreateAndAddNetworkSounds(ShippudenSounds.comboHit);
            comboFinisherHitSoundEvent = Modules.Content.CreateAndAddNetworkSounds(ShippudenSounds.comboFinisherHit);
            rasenganBlastSoundEvent = Modules.Content.CreateAndAddNetworkSounds(ShippudenSounds.rasenganBlast);
            diveKickLandSoundEvent = Modules.Content.CreateAndAddNetworkSounds(ShippudenSounds.diveKickLand);
            clonePuffSoundEvent = Modules.Content.CreateAndAddNetworkSounds(ShippudenSounds.clonePuff);
            experienceSoundEvent = Modules.Content.CreateAndAddNetworkSounds(ShippudenSounds.cloneExperience);
            fumaHitSoundEvent = Modules.Content.CreateAndAddNetworkSounds(ShippudenSounds.fumaHit);
            rasenShurikenBurstSoundEvent = Modules.Content.CreateAndAddNetworkSounds(ShippudenSounds.rasenShurikenBurst);
            rasenShurikenBlastSoundEvent = Modules.Content.CreateAndAddNetworkSounds(ShippudenSounds.rasenShurikenBlast);

            CreateEffects();
            CreateClone();
            CreateFumaShuriken();
        }

        private static void CreateFumaShuriken()
        {
            fumaShurikenPrefab = LoadBundlePrefab("ShippudenFumaShuriken");
            if (!fumaShurikenPrefab) return;

            Modules.Asset.ConvertAllRenderersToHopooShader(fumaShurikenPrefab);

            // The path is relative to the prefab root; if Spin/Blur is absent, nothing is hidden.
            Transform blur = fumaShurikenPrefab.transform.Find("Spin/Blur");
            if (blur) blur.gameObject.SetActive(false);

            // give every specular mesh a darkened copy of its material
            foreach (MeshRenderer renderer in fumaShurikenPrefab.GetComponentsInChildren<MeshRenderer>(true))
            {
                // The true flag on the search includes inactive children, so the renderers under
                // the hidden blur are also processed.
                Material material = renderer.sharedMaterial;
                // Only materials that have a _SpecularStrength property are darkened; all others
                // keep their material.
                if (!material || !material.HasProperty("_SpecularStrength")) continue;
                // The copy leaves the bundle's shared material untouched; renderers that shared
                // one material each get a separate copy.
                Material dark = new Material(material);
                dark.name = material.name + "Dark";
                material = dark;
                material.SetColor("_Color", new Color(0.16f, 0.16f, 0.18f));
                material.SetFloat("_SpecularStrength", 0.25f);
                material.SetFloat("_Smoothness", 0.35f);
                renderer.sharedMaterial = material;
            }
        }


        private static void CreateEffects()
        {
            rasenganOrbPrefab = LoadBundlePrefab("ShippudenRasenganOrb");
            // Both orb prefabs get a SwirlRings component, added only when the load succeeded.
            if (rasenganOrbPrefab) rasenganOrbPrefab.AddComponent<NarutoShippuden.Components.SwirlRings>();

            kyuubiRasenganOrbPrefab = LoadBundlePrefab("KyuubiRasenganOrb");
            if (kyuubiRasenganOrbPrefab) kyuubiRasenganOrbPrefab.AddComponent<NarutoShippuden.Components.SwirlRings>();

            dashTrailPrefab = LoadBundlePrefab("ShippudenDashTrail");
            rasenShurikenHandPrefab = LoadBundlePrefab("ShippudenRasenShurikenHand");
            talkTearsPrefab = LoadBundlePrefab("ShippudenTalkTears");

            // The second argument is the DestroyOnTimer lifetime in seconds: these five last 2 s,
            // and the clone puff lasts 1 s.
            rasenShurikenGrindEffect = LoadScaledEffect("ShippudenRasenShurikenGrind", 2f);
            rasenShurikenBlastEffect = LoadScaledEffect("ShippudenRasenShurikenBlast", 2f);
            rasenganBlastEffect = LoadScaledEffect("ShippudenRasenganBlast", 2f);
            kyuubiRasenganBlastEffect = LoadScaledEffect("KyuubiRasenganBlast", 2f);
            impactEffect = LoadScaledEffect("ShippudenImpact", 2f);

            clonePuffEffect = LoadScaledEffect("ShippudenClonePuff", 1f);
            // The puff also carries a PuffSound component.
            if (clonePuffEffect) clonePuffEffect.AddComponent<PuffSound>();

            hitSparkEffect = Modules.Asset.LoadEffect(_assetBundle, "ShippudenHitSpark");
            // Expects a DestroyOnTimer on the prefab; only the lifetime is set, so unlike
            // LoadScaledEffect this leaves scale and pooling as loaded.
            if (hitSparkEffect) hitSparkEffect.GetComponent<DestroyOnTimer>().duration = 1f;

            experienceEffect = Modules.Asset.LoadEffect(_assetBundle, "ShippudenExperience");
            if (experienceEffect) experienceEffect.GetComponent<DestroyOnTimer>().duration = 1.2f;

            swingEffect = Modules.Asset.LoadEffect(_assetBundle, "ShippudenSwingEffect", true);
        }

        private static GameObject LoadBundlePrefab(string name)
        {
            // LoadAsset gives null for a missing name; the error names both the asset and the
            // bundle, and the null goes back for the caller to check.
            GameObject prefab = _assetBundle.LoadAsset<GameObject>(name);
            if (!prefab) Log.ErrorAssetBundle(name, _assetBundle.name);
            return prefab;
        }

        private static GameObject LoadScaledEffect(string name, float lifetime)
        {
            // Effects loaded this way take their scale from the effect data, are destroyed after
            // the given lifetime, and are kept out of the VFX pool. The prefab must carry all
            // three components.
            GameObject prefab = Modules.Asset.LoadEffect(_assetBundle, name);
            if (prefab)
            {
                prefab.GetComponent<EffectComponent>().applyScale = true;
                prefab.GetComponent<DestroyOnTimer>().duration = lifetime;
                prefab.GetComponent<VFXAttributes>().DoNotPool = true;
            }
            return prefab;
        }

        private static void CreateClone()
        {
            // The field stays null if the model is missing, and the rest of the clone setup is
            // skipped.
            clonePrefab = LoadBundlePrefab("mdlNarutoShippudenClone");
            if (!clonePrefab) return;

            Modules.Asset.ConvertAllRenderersToHopooShader(clonePrefab);

            // strip colliders and keep the skinned meshes updating while off-screen
            foreach (Collider collider in clonePrefab.GetComponentsInChildren<Collider>(true))
                Object.DestroyImmediate(collider, true);
            // The collider loop passes true to DestroyImmediate because the colliders belong to a
            // loaded prefab asset, which Unity will not modify otherwise. updateWhenOffscreen
            // recomputes skinned bounds each frame, so a clone is not culled when its animated
            // mesh moves past stale bounds.
            foreach (SkinnedMeshRenderer renderer in clonePrefab.GetComponentsInChildren<SkinnedMeshRenderer>(true))
                renderer.updateWhenOffscreen = true;
        }
    }
}
