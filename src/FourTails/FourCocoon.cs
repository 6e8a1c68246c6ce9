using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    // The cocoon's whole motion. It follows the body, swells out, then breathes
    // while held; on Burst it widens and rises, fades and is destroyed.
    public class FourCocoon : MonoBehaviour
    {
        // The swell: out from part size first, then held and breathing.
        private const float startShare = 0.7f;
        /// <summary>
        /// The swell lasts 0.07 seconds.
        /// </summary>
        private const float swellTime = 0.07f;

        // The hold grows by a further 12% over its first half second.
        private const float holdGrowth = 0.12f;
        private const float holdGrowthTime = 0.5f;

        // Then a small ripple in the scale.
        private const float throbDepth = 0.03f;
        private const float throbRate = 30f;

        // The burst: the wall flares and gives way upward, gone in about a quarter second.
        private const float burstTime = 0.22f;
        private const float burstWiden = 2.5f;
        private const float burstRise = 0.6f;

        private static readonly int intensity = Shader.PropertyToID("_Intensity");

        private CharacterBody body;
        private float radius;
        private float age;
        /// <summary>
        /// Negative means no automatic burst. A negative burstAge means not bursting.
        /// </summary>
        private float burstAfter = -1f;
        private float burstAge = -1f;
        /// <summary>
        /// Kept as the burst starts, so the burst grows from the held size.
        /// </summary>
        private float heldScale = 1f;
        private Renderer[] meshes;
        private ParticleSystem[] particles;
        private Light glow;
        private float glowIntensity;
        private MaterialPropertyBlock block;

        /// <summary>
        /// Returns null without a body or prefab. With the default burstAfter, the cocoon holds
        /// until Burst is called.
        /// </summary>
        public static FourCocoon Create(CharacterBody body, float radius, float burstAfter = -1f)
        {
            if (!body || !FourTailsContent.cocoonPrefab)
            {
                return null;
            }
            // Parentless; LateUpdate keeps it on the body.
            GameObject instance = Object.Instantiate(FourTailsContent.cocoonPrefab, Center(body), Quaternion.identity);
            FourCocoon cocoon = instance.AddComponent<FourCocoon>();
            cocoon.body = body;
            cocoon.radius = radius;
            cocoon.burstAfter = burstAfter;
            cocoon.meshes = instance.GetComponentsInChildren<MeshRenderer>();
            cocoon.particles = instance.GetComponentsInChildren<ParticleSystem>();
            cocoon.glow = instance.GetComponentInChildren<Light>();
            cocoon.glowIntensity = cocoon.glow ? cocoon.glow.intensity : 0f;
            cocoon.block = new MaterialPropertyBlock();
            // Placed at once, so the first frame already shows 0.7 of radius.
            cocoon.Place(0f);
            return cocoon;
        }

        // A little above the body's core, so the wall scales outward around it.
        private static Vector3 Center(CharacterBody body)
        {
            return body.corePosition + Vector3.up * FourTailsStaticValues.cocoonLift;
        }

        /// <summary>
        /// Calling it again has no effect. Particles stop emitting, but those already out keep
        /// going until the object is destroyed.
        /// </summary>
        public void Burst()
        {
            if (burstAge >= 0f)
            {
                return;
            }
            burstAge = 0f;
            foreach (ParticleSystem ps in particles)
            {
                if (ps)
                {
                    ps.Stop(false, ParticleSystemStopBehavior.StopEmitting);
                }
            }
        }

        private void LateUpdate()
        {
            float dt = Time.deltaTime;
            age += dt;
            if (body)
            {
                transform.position = Center(body);
            }
            else
            {
                // The holder is gone; burst with it.
                Burst();
            }

            // Checked every frame, which is harmless because Burst acts only once.
            if (burstAfter >= 0f && age >= burstAfter)
            {
                Burst();
            }
            if (burstAge >= 0f)
            {
                burstAge += dt;
                if (burstAge >= burstTime)
                {
                    // The object is destroyed 0.22 seconds after the burst.
                    Destroy(gameObject);
                    return;
                }
            }
            Place(dt);
        }

        private void Place(float dt)
        {
            float widen;
            float rise;
            float flare = 1f;
            if (burstAge < 0f)
            {
                // Ease-out swell, the hold's growth, then the ripple.
                float swell = Mathf.Clamp01(age / swellTime);
                // Ease-out: halfway through the swell time, the swell is already 0.75.
                swell = 1f - (1f - swell) * (1f - swell);
                // Reaches 1 at 0.07 seconds and 1.12 at 0.5 seconds, then stays at 1.12.
                heldScale = Mathf.Lerp(startShare, 1f, swell) * (1f + holdGrowth * Mathf.Clamp01(age / holdGrowthTime));
                // A ±3% ripple at 30 radians per second, about 4.8 per second.
                widen = rise = heldScale * (1f + throbDepth * Mathf.Sin(age * throbRate));
            }
            else
            {
                float u = Mathf.Clamp01(burstAge / burstTime);
                // Ease-out widening and rise; the glow fades out over the burst.
                float e = 1f - (1f - u) * (1f - u);
                // By the end the wall is 3.5 times as wide and 1.6 times as tall as when held, and
                // flare is 0.
                widen = heldScale * (1f + burstWiden * e);
                rise = heldScale * (1f + burstRise * e);
                flare = (1f - u) * (1f - u);
            }
            transform.localScale = new Vector3(widen, rise, widen) * radius;
            foreach (Renderer r in meshes)
            {
                if (!r)
                {
                    continue;
                }
                r.GetPropertyBlock(block);
                block.SetFloat(intensity, flare);
                r.SetPropertyBlock(block);
            }
            if (glow)
            {
                // Scales the prefab's own intensity, captured in Create.
                glow.intensity = glowIntensity * flare;
            }
        }
    }
}
