using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    /// <summary>
    /// The chakra cocoon around a body: it swells open, grows a little and throbs while held, and bursts
    /// outward and fades when popped, when its body is gone, or when its time runs out.
    /// </summary>
    public class FourCocoon : MonoBehaviour
    {
        const float startShare = 0.7f;
        const float swellTime = 0.07f;
        const float holdGrowth = 0.12f;
        const float holdGrowthTime = 0.5f;
        const float throbDepth = 0.03f;
        const float throbRate = 30f;
        const float burstTime = 0.22f;
        const float burstWiden = 2.5f;
        const float burstRise = 0.6f;

        RoR2.CharacterBody body;
        float radius;
        float age;
        Renderer[] meshes;
        ParticleSystem[] particles;
        Light glow;
        float glowIntensity;
        MaterialPropertyBlock block;

        /// <summary>
        /// burstAfter below zero means no timed burst; the cocoon then pops only via Burst or once
        /// its body is gone.
        /// </summary>
        public static FourCocoon Create(RoR2.CharacterBody body, float radius, float burstAfter = -1f)
        {
            if (!body || !FourTailsContent.cocoonPrefab) return null;
            var go = Object.Instantiate(FourTailsContent.cocoonPrefab, Center(body), Quaternion.identity);
            var c = go.AddComponent<FourCocoon>();
            c.body = body;
            c.radius = radius;
            c.burstAfter = burstAfter;
            c.meshes = go.GetComponentsInChildren<MeshRenderer>();
            c.particles = go.GetComponentsInChildren<ParticleSystem>();
            c.glow = go.GetComponentInChildren<Light>();
            c.glowIntensity = c.glow ? c.glow.intensity : 0f;
            c.block = new MaterialPropertyBlock();
            // Sets starting scale and intensity before the first frame so it doesn't appear at
            // prefab size.
            c.Place(0f);
            return c;
        }

        //centre of mass, a touch up
        static Vector3 Center(RoR2.CharacterBody body) => body.corePosition + Vector3.up * 0.15f;

        /// <summary>
        /// Pops the cocoon: stops its particles emitting and starts the burst. One-shot; the cocoon is
        /// destroyed once the burst has played out.
        /// </summary>
        public void Burst()
        {
            // burstAge at zero or above marks the burst as begun, so repeat calls do nothing.
            if (burstAge >= 0f) return;
            burstAge = 0f;
            foreach (var p in particles)
                if (p) p.Stop(false, ParticleSystemStopBehavior.StopEmitting);
        }

        static readonly int intensity = Shader.PropertyToID("_Intensity");

        float burstAfter = -1f;
        float burstAge = -1f;

        void LateUpdate()
        {
            float dt = Time.deltaTime;
            age += dt;
            // Follows the body every frame; a destroyed body starts the burst.
            if (body) transform.position = Center(body);
            else Burst();
            if (burstAfter >= 0f && age >= burstAfter) Burst();

            if (burstAge >= 0f)
            {
                burstAge += dt;
                if (burstAge >= burstTime)
                {
                    Destroy(gameObject);
                    return;
                }
            }

            Place(dt);
        }

        /// <summary>
        /// Last held size, kept so the burst expands from where the hold left off rather than
        /// jumping.
        /// </summary>
        float heldScale = 1f;

        void Place(float dt)
        {
            float horizontal, vertical, value = 1f;
            if (burstAge < 0f)
            {
                float t = Mathf.Clamp01(age / swellTime);
                t = 1f - (1f - t) * (1f - t);//fast pop open, settle
                // Example: opens from 0.7 to 1 over 0.07s while growing up to 12% over 0.5s,
                // reaching 1.12 once held.
                heldScale = Mathf.Lerp(startShare, 1f, t) * (1f + holdGrowth * Mathf.Clamp01(age / holdGrowthTime));
                horizontal = vertical = heldScale * (1f + throbDepth * Mathf.Sin(age * throbRate));
            }
            else
            {
                float t = Mathf.Clamp01(burstAge / burstTime);
                float e = 1f - (1f - t) * (1f - t);//pop out, settle
                // At burst end e is 1, so width grows to 3.5x held size and height to 1.6x.
                horizontal = heldScale * (1f + burstWiden * e);
                vertical = heldScale * (1f + burstRise * e);
                value = (1f - t) * (1f - t);//fade out over the burst
            }

            // Scales are multiples of radius, so the prefab is authored at unit size.
            transform.localScale = new Vector3(horizontal, vertical, horizontal) * radius;
            foreach (var m in meshes)
            {
                if (!m) continue;
                m.GetPropertyBlock(block);
                block.SetFloat(intensity, value);
                m.SetPropertyBlock(block);
            }

            //glow fades with the mesh
            if (glow) glow.intensity = glowIntensity * value;
        }
    }
}
