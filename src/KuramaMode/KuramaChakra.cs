/*
 * Makes the chakra on the body parts pulse and lets the fire meshes scroll. Start looks up the
 * body-part and fire meshes through the ChildLocator. Each LateUpdate then computes one shared
 * pulse, scales the emission color and Fresnel boost of every shown part by it, turns each body
 * part's flames on or off through Burn, and scrolls the fire textures. All per-renderer changes go
 * through MaterialPropertyBlocks, so the shared materials themselves are never written.
 */
using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;
using RoR2;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode
{
    /// <summary>
    /// Puts the chakra on Kurama's and Link's body parts: the emission and
    /// Fresnel boost of their materials pulse, the fire textures scroll, and
    /// flames run over the body meshes while those are shown.
    /// </summary>
    public class KuramaChakra : MonoBehaviour
    {
        private const float pulseRate = 3.6f;
        private const float pulseDepth = 0.3f;
        /// <summary>
        /// The fire texture offset wraps once every 1 / 0.7, about 1.43 seconds.
        /// </summary>
        private const float fireScroll = 0.7f;

        private static readonly string[] parts = new string[]
        {
            "KuramaBody", "LinkBody", "LinkJacket"
        };
        private static readonly string[] flameParts = new string[]
        {
            "KuramaBody", "LinkBody"
        };
        private static readonly int emColor = Shader.PropertyToID("_EmColor");
        private static readonly int fresnelBoost = Shader.PropertyToID("_FresnelBoost");
        private static readonly int mainTextureScaleOffset = Shader.PropertyToID("_MainTex_ST");

        private readonly List<SkinnedMeshRenderer> renderers = new List<SkinnedMeshRenderer>();
        private readonly Dictionary<SkinnedMeshRenderer, List<ParticleSystem>> flames =
            new Dictionary<SkinnedMeshRenderer, List<ParticleSystem>>();
        /// <summary>
        /// Renderers whose flames are playing now; Burn compares against this so Play and Stop are
        /// only called when the wanted state changes.
        /// </summary>
        private readonly HashSet<SkinnedMeshRenderer> burning = new HashSet<SkinnedMeshRenderer>();
        private readonly List<SkinnedMeshRenderer> fires = new List<SkinnedMeshRenderer>();
        private MaterialPropertyBlock block;
        private MaterialPropertyBlock fireBlock;
        private CharacterModel model;

        private void Start()
        {
            block = new MaterialPropertyBlock();
            fireBlock = new MaterialPropertyBlock();
            model = GetComponent<CharacterModel>();
            ChildLocator locator = GetComponent<ChildLocator>();
            foreach (string part in parts)
            {
                // A missing locator, child or renderer just skips that part, so the lists can end
                // up short or empty and LateUpdate then does nothing for them.
                Transform t = locator ? locator.FindChild(part) : null;
                SkinnedMeshRenderer smr = t ? t.GetComponent<SkinnedMeshRenderer>() : null;
                if (smr) renderers.Add(smr);
            }
            foreach (string part in new string[] { "KuramaFire", "LinkFire" })
            {
                Transform t = locator ? locator.FindChild(part) : null;
                SkinnedMeshRenderer smr = t ? t.GetComponent<SkinnedMeshRenderer>() : null;
                if (smr) fires.Add(smr);
            }
        }

        /// <summary>
        /// A renderer counts as hidden when it is destroyed, inactive, disabled or forced off, or
        /// when the model's invisibility count is above zero; having no CharacterModel counts as
        /// visible.
        /// </summary>
        private bool Shown(SkinnedMeshRenderer renderer)
        {
            if (!renderer || !renderer.gameObject.activeInHierarchy ||
                !renderer.enabled || renderer.forceRenderingOff) return false;
            return !model || model.invisibilityCount <= 0;
        }

        private void LateUpdate()
        {
            float now = Time.time;
            // The two weights sum to 1, so beat stays within -1..1 and factor within 0.7..1.3. The
            // second wave at 2.3 times the rate keeps the pulse from looking regular.
            float beat = 0.6f * Mathf.Sin(now * pulseRate) + 0.4f * Mathf.Sin(now * pulseRate * 2.3f + 1.1f);
            float factor = 1f + pulseDepth * beat;

            foreach (SkinnedMeshRenderer renderer in renderers)
            {
                bool shown = Shown(renderer);
                // Flames are matched by the renderer's GameObject name, so LinkJacket pulses but
                // never burns.
                bool alight = shown && Array.IndexOf(flameParts, renderer.name) >= 0;
                // Burn runs before the shown check so hiding a part also stops its flames.
                Burn(renderer, alight);
                if (!shown) continue;

                Material m = renderer.sharedMaterial;
                if (!m || !m.HasProperty(emColor)) continue;
                string name = m.name;
                // Only materials whose names contain "Kurama" or "Link" (case-sensitive) pulse.
                bool chakra = name.IndexOf("Kurama", StringComparison.Ordinal) >= 0 ||
                              name.IndexOf("Link", StringComparison.Ordinal) >= 0;
                if (!chakra) continue;

                // The baseline is read from the shared material every frame rather than from the
                // block, so the factor never compounds; a red of 2 at factor 1.3 becomes 2.6, not
                // 2.6 times the last value.
                Color baseline = m.GetColor(emColor);
                // Reading the block first keeps any other overrides already set on the renderer.
                renderer.GetPropertyBlock(block);
                block.SetColor(emColor, new Color(baseline.r * factor, baseline.g * factor,
                                                  baseline.b * factor, baseline.a));
                if (m.HasProperty(fresnelBoost))
                    block.SetFloat(fresnelBoost, m.GetFloat(fresnelBoost) * (1f + 0.18f * beat));
                renderer.SetPropertyBlock(block);
            }

            foreach (SkinnedMeshRenderer fire in fires)
            {
                if (!fire || !fire.gameObject.activeInHierarchy || !fire.sharedMaterial ||
                    !fire.sharedMaterial.HasProperty(mainTextureScaleOffset)) continue;
                fire.GetPropertyBlock(fireBlock);
                // Tiling stays 1,1 and only V moves: at 1 s the offset is -0.7, at 2 s Repeat(1.4,
                // 1) = 0.4 gives -0.4.
                fireBlock.SetVector(mainTextureScaleOffset,
                    new Vector4(1f, 1f, 0f, -Mathf.Repeat(now * fireScroll, 1f)));
                fire.SetPropertyBlock(fireBlock);
            }
        }

        // Starts or stops the flames on a body mesh; they are made the first
        // time it is shown and emit from the skinned mesh itself.
        private void Burn(SkinnedMeshRenderer renderer, bool shown)
        {
            if (shown == burning.Contains(renderer)) return;
            if (shown) burning.Add(renderer); else burning.Remove(renderer);
            if (!flames.TryGetValue(renderer, out List<ParticleSystem> systems))
            {
                // A body part that has never been shown gets no systems made for it.
                if (!shown) return;
                systems = new List<ParticleSystem>();
                // The entry is stored even when nothing can be made, so a missing prefab or
                // unreadable mesh leaves an empty list and creation is not retried.
                flames[renderer] = systems;
                // Skinned-mesh shape emission needs a readable mesh.
                if (KuramaContent.skinFlamesPrefab && renderer.sharedMesh && renderer.sharedMesh.isReadable)
                {
                    // Parented to this object, so the flames go with it.
                    GameObject holder = Instantiate(KuramaContent.skinFlamesPrefab, transform);
                    holder.transform.localPosition = Vector3.zero;
                    foreach (ParticleSystem ps in holder.GetComponentsInChildren<ParticleSystem>())
                    {
                        ParticleSystem.ShapeModule shape = ps.shape;
                        shape.enabled = true;
                        shape.shapeType = ParticleSystemShapeType.SkinnedMeshRenderer;
                        shape.skinnedMeshRenderer = renderer;
                        systems.Add(ps);
                    }
                }
            }
            foreach (ParticleSystem ps in systems)
            {
                if (!ps) continue;
                // Play and Stop affect only this system, not its children; StopEmitting lets
                // particles already out finish their lives.
                if (shown) ps.Play(false);
                else ps.Stop(false, ParticleSystemStopBehavior.StopEmitting);
            }
        }
    }
}
