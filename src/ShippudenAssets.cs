/*
 * Loads and prepares the survivor's prefabs, effects and networked sound events from an asset
 * bundle, and publishes each as a static field for other code to read. Init must run first: it
 * stores the bundle in a private field that every loader reads, registers the sound events, then
 * builds the effects, the clone model and the shuriken. Each loader tolerates a missing asset by
 * leaving its field null and skipping its setup, and LoadBundlePrefab logs any prefab it can't
 * find. Changes are made directly to the loaded prefabs, so instances spawned from them later
 * carry those changes.
 */
using KinematicCharacterController;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using RoR2;
using RoR2.Projectile;
using RoR2.HudOverlay;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    public static class ShippudenAssets
    {
        public static GameObject rasenganOrbPrefab;
        public static GameObject kyuubiRasenganOrbPrefab;
        public static GameObject dashTrailPrefab;
        public static GameObject clonePrefab;            // clone body (mdlNarutoShippudenClone)
        public static GameObject fumaShurikenPrefab;
        public static GameObject rasenShurikenHandPrefab;
        public static GameObject rasenganBlastEffect;
        public static GameObject kyuubiRasenganBlastEffect;
        public static GameObject impactEffect;
        public static GameObject hitSparkEffect;
        public static GameObject clonePuffEffect;
        public static GameObject experienceEffect;
        public static GameObject swingEffect;
        public static GameObject rasenShurikenGrindEffect;
        public static GameObject rasenShurikenBlastEffect;

        public static NetworkSounds comboHitSoundEvent;
        public static NetworkSounds comboFinisherHitSoundEvent;
        public static NetworkSounds rasenganBlastSoundEvent;
        public static NetworkSounds diveKickLandSoundEvent;
        public static NetworkSounds clonePuffSoundEvent;
        public static NetworkSounds experienceSoundEvent;
        public static NetworkSounds fumaHitSoundEvent;
        public static NetworkSounds rasenShurikenBurstSoundEvent;
        public static NetworkSounds rasenShurikenBlastSoundEvent;

        private static AssetBundle _assetBundle;

        public static void Init(AssetBundle assetBundle)
        {
            // Stored before anything else because LoadBundlePrefab and LoadScaledEffect read
            // _assetBundle; calling the Create methods first would use a null bundle.
            _assetBundle = assetBundle;

            // Each sound name from ShippudenSounds is wrapped in a NetworkSounds object created
            // through Content, so all nine fields are set once Init returns.
            comboHitSoundEvent = Content.CreateAndAddNetworkSounds(ShippudenSounds.comboHit);
            comboFinisherHitSoundEvent = Content.CreateAndAddNetworkSounds(ShippudenSounds.comboFinisherHit);
            rasenganBlastSoundEvent = Content.CreateAndAddNetworkSounds(ShippudenSounds.rasenganBlast);
            diveKickLandSoundEvent = Content.CreateAndAddNetworkSounds(ShippudenSounds.diveKickLand);
            clonePuffSoundEvent = Content.CreateAndAddNetworkSounds(ShippudenSounds.clonePuff);
            experienceSoundEvent = Content.CreateAndAddNetworkSounds(ShippudenSounds.cloneExperience);
            fumaHitSoundEvent = Content.CreateAndAddNetworkSounds(ShippudenSounds.fumaHit);
            rasenShurikenBurstSoundEvent = Content.CreateAndAddNetworkSounds(ShippudenSounds.rasenShurikenBurst);
            rasenShurikenBlastSoundEvent = Content.CreateAndAddNetworkSounds(ShippudenSounds.rasenShurikenBlast);

            CreateEffects();
            CreateClone();
            CreateFumaShuriken();
        }

        private static void CreateFumaShuriken()
        {
            fumaShurikenPrefab = LoadBundlePrefab("ShippudenFumaShuriken");
            if (!fumaShurikenPrefab)
            {
                return;
            }

            Asset.ConvertAllRenderersToHopooShader(fumaShurikenPrefab);

            // Find takes a slash-separated path relative to the prefab root; if the Spin/Blur
            // child is absent, nothing is hidden.
            var blur = fumaShurikenPrefab.transform.Find("Spin/Blur");
            if (blur)
            {
                blur.gameObject.SetActive(false);
            }

            UpgradeMaterials(fumaShurikenPrefab);
        }

        /// <summary>
        /// Darkens each mesh renderer, inactive ones included, whose material has a
        /// _SpecularStrength property, and skips renderers with no material or a shader without
        /// that property.
        /// </summary>
        private static void UpgradeMaterials(GameObject prefab)
        {
            foreach (var meshRenderer in prefab.GetComponentsInChildren<MeshRenderer>(true))
            {
                var material = meshRenderer.sharedMaterial;
                if (!material || !material.HasProperty("_SpecularStrength"))
                {
                    continue;
                }

                // Editing a copy leaves the original material untouched for any other renderer
                // that shares it; the copy gets a Dark suffix, e.g. a material named Blade becomes
                // BladeDark.
                var upgrade = new Material(material);
                upgrade.name = material.name + "Dark";
                material = upgrade;

                material.SetColor("_Color", new Color(0.16f, 0.16f, 0.18f));
                material.SetFloat("_SpecularStrength", 0.25f);
                material.SetFloat("_Smoothness", 0.35f);
                // Assigning sharedMaterial changes the prefab's renderer directly instead of
                // creating a separate per-instance material.
                meshRenderer.sharedMaterial = material;
            }
        }

        private static void CreateEffects()
        {
            rasenganOrbPrefab = LoadBundlePrefab("ShippudenRasenganOrb");
            if (rasenganOrbPrefab)
            {
                // SwirlRings is added to the prefab itself, so every orb spawned from it carries
                // the component.
                rasenganOrbPrefab.AddComponent<SwirlRings>();
            }

            kyuubiRasenganOrbPrefab = LoadBundlePrefab("KyuubiRasenganOrb");
            if (kyuubiRasenganOrbPrefab)
            {
                kyuubiRasenganOrbPrefab.AddComponent<SwirlRings>();
            }

            dashTrailPrefab = LoadBundlePrefab("ShippudenDashTrail");
            rasenShurikenHandPrefab = LoadBundlePrefab("ShippudenRasenShurikenHand");
            // The second argument becomes the DestroyOnTimer duration: 2 for these blast and
            // impact effects, and 1 for the clone puff below.
            rasenShurikenGrindEffect = LoadScaledEffect("ShippudenRasenShurikenGrind", 2f);
            rasenShurikenBlastEffect = LoadScaledEffect("ShippudenRasenShurikenBlast", 2f);
            rasenganBlastEffect = LoadScaledEffect("ShippudenRasenganBlast", 2f);
            kyuubiRasenganBlastEffect = LoadScaledEffect("KyuubiRasenganBlast", 2f);

            impactEffect = LoadScaledEffect("ShippudenImpact", 2f);

            clonePuffEffect = LoadScaledEffect("ShippudenClonePuff", 1f);
            if (clonePuffEffect)
            {
                clonePuffEffect.AddComponent<PuffSound>();
            }

            hitSparkEffect = Asset.LoadEffect(_assetBundle, "ShippudenHitSpark", "", false);
            if (hitSparkEffect)
            {
                // These two effects skip the scaled setup, so only their DestroyOnTimer duration
                // is overridden, to 1 and 1.2; the prefab must already have that component.
                var timer = hitSparkEffect.GetComponent<DestroyOnTimer>();
                timer.duration = 1f;
            }

            experienceEffect = Asset.LoadEffect(_assetBundle, "ShippudenExperience", "", false);
            if (experienceEffect)
            {
                var timer = experienceEffect.GetComponent<DestroyOnTimer>();
                timer.duration = 1.2f;
            }

            swingEffect = Asset.LoadEffect(_assetBundle, "ShippudenSwingEffect", true);
        }

        private static GameObject LoadBundlePrefab(string name)
        {
            // A missing asset returns null after logging, and callers check for null before
            // touching the prefab.
            var prefab = _assetBundle.LoadAsset<GameObject>(name);
            if (!prefab)
            {
                Log.ErrorAssetBundle(name, _assetBundle.name);
            }
            return prefab;
        }

        private static GameObject LoadScaledEffect(string name, float lifetime)
        {
            var prefab = Asset.LoadEffect(_assetBundle, name, "", false);
            if (prefab)
            {
                // The three GetComponent calls aren't null-checked, so effects loaded here must
                // carry EffectComponent, DestroyOnTimer and VFXAttributes; applyScale lets the
                // spawn scale size the effect.
                prefab.GetComponent<EffectComponent>().applyScale = true;
                prefab.GetComponent<DestroyOnTimer>().duration = lifetime;
                prefab.GetComponent<VFXAttributes>().DoNotPool = true;
            }
            return prefab;
        }

        private static void CreateClone()
        {
            clonePrefab = LoadBundlePrefab("mdlNarutoShippudenClone");
            if (!clonePrefab)
            {
                return;
            }

            Asset.ConvertAllRenderersToHopooShader(clonePrefab);

            // Colliders on inactive children are stripped too; DestroyImmediate needs
            // allowDestroyingAssets set to true because the target is a loaded asset rather than a
            // scene object.
            foreach (var collider in clonePrefab.GetComponentsInChildren<Collider>(true))
            {
                Object.DestroyImmediate(collider, true);
            }

            foreach (var skinnedRenderer in clonePrefab.GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                // Updating when off-screen keeps the skinned bounds and pose current even while
                // the clone's renderer is out of view.
                skinnedRenderer.updateWhenOffscreen = true;
            }
        }
    }
}
