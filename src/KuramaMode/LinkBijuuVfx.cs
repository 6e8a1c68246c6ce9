/*
 * Provides two client-only visuals driven by EffectData. The singularity visual follows the
 * referenced body during a shrinking pull and then plays an expanding, fading shell. The flight
 * visual moves a ball from the data's start to its origin over genericFloat seconds, matching the
 * values that LinkBijuuRun.Launch sends. Each behaviour builds its own objects and destroys them
 * in OnDestroy, so removal at any point does not leave them behind.
 */
using NarutoShippudenMod.Survivors.NarutoShippuden.Boss;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode
{
    // Client visual for the Bijuu Dama singularity: a small dark ball on a
    // shrinking pull, then an implosion that blasts out as the burst detonates.
    public class LinkMiniBurstLook : MonoBehaviour
    {
        private Vector3 center;
        private float blastRadius;
        private float implode;
        private float age;
        private GameObject ball;
        private GameObject pull;
        private GameObject blast;
        private Material pullMaterial;
        private Material blastMaterial;
        private bool burst;
        private CharacterBody stuck;

        private void Start()
        {
            var data = GetComponent<EffectComponent>().effectData;
            // Without effect data there is nothing to place, so the effect removes itself.
            if (data == null)
            {
                Destroy(gameObject);
                return;
            }
            // The ball holds along the stuck target's core, which drifts while held.
            var stuckObject = data.ResolveNetworkedObjectReference();
            stuck = stuckObject ? stuckObject.GetComponent<CharacterBody>() : null;
            center = stuck ? stuck.corePosition : data.origin;
            // Blast radius and implosion time come from the effect data.
            blastRadius = Mathf.Max(1f, data.scale);
            implode = Mathf.Max(0.05f, data.genericFloat);
            ball = BossVfx.BijuuBall(null, 0.45f);
            if (ball)
                ball.transform.position = center;
            pullMaterial = BossVfx.Shell(
                new Color(0.15f, 0.02f, 0.25f),
                new Color(0.55f, 0.15f, 0.9f) * 1.5f, 0.05f, 0.6f, true);
            if (pullMaterial && BossVfx.SphereMesh)
            {
                pull = BossVfx.MeshObject("Pull", null, BossVfx.SphereMesh, pullMaterial);
                pull.transform.position = center;
            }
        }

        private void Update()
        {
            age += Time.deltaTime;
            if (!burst)
            {
                // Follow the stuck target's core for the whole pull.
                if (stuck && stuck.healthComponent && stuck.healthComponent.alive)
                {
                    center = stuck.corePosition;
                    if (ball)
                        ball.transform.position = center;
                    if (pull)
                        pull.transform.position = center;
                }
                // The shell shrinks along t². If implode is 1 s, then at 0.5 s t² = 0.25, the lerp
                // gives 7.65 and the diameter is 15.3, so most of the shrink happens late.
                var t = Mathf.Clamp01(age / implode);
                if (pull)
                    pull.transform.localScale = Vector3.one * 2f * Mathf.Lerp(10f, 0.6f, t * t);
                if (ball)
                    ball.transform.localScale = Vector3.one * Mathf.Lerp(1f, 0.6f, t);
                if (t >= 1f)
                    Burst();
                return;
            }
            // Burst time is counted from the implosion end. The shell grows for 0.3 s, then fades
            // over the next 0.3 s, and the effect ends 0.6 s after the burst.
            var burstAge = age - implode;
            var grow = Mathf.Clamp01(burstAge / 0.3f);
            var fade = Mathf.Clamp01((burstAge - 0.3f) / 0.3f);
            // Growth eases out. With grow = 0.5 the factor is 0.75, so an 18 radius gives
            // lerp(0.5, 18, 0.75) = 13.625, or a 27.25 diameter.
            if (blast)
                blast.transform.localScale = Vector3.one * 2f * Mathf.Lerp(0.5f, blastRadius, 1f - (1f - grow) * (1f - grow));
            if (blastMaterial)
            {
                blastMaterial.SetFloat("_CoreAlpha", 0.12f * (1f - fade));
                blastMaterial.SetFloat("_RimAlpha", 0.9f * (1f - fade));
            }
            if (fade >= 1f)
                Destroy(gameObject);
        }

        private void Burst()
        {
            // Setting this first switches Update to the blast branch from the next frame on.
            burst = true;
            if (ball)
                Destroy(ball);
            if (pull)
                Destroy(pull);
            blastMaterial = BossVfx.Shell(
                new Color(0.45f, 0.08f, 0.5f),
                new Color(0.95f, 0.25f, 0.8f) * 1.8f, 0.12f, 0.9f, true);
            if (blastMaterial && BossVfx.SphereMesh)
            {
                blast = BossVfx.MeshObject("Blast", null, BossVfx.SphereMesh, blastMaterial);
                blast.transform.position = center;
                blast.transform.localScale = Vector3.one;
            }
            if (FourTailsContent.burstEffect)
                EffectManager.SpawnEffect(FourTailsContent.burstEffect, new EffectData { origin = center, scale = blastRadius * 0.6f }, false);
            Util.PlaySound(ShippudenSounds.rasenganBlast, gameObject);
        }

        private void OnDestroy()
        {
            // Anything still alive is cleaned up here, including when the effect is destroyed
            // mid-pull.
            foreach (var piece in new[] { ball, pull, blast })
                if (piece)
                    Destroy(piece);
            foreach (var material in new[] { pullMaterial, blastMaterial })
                if (material)
                    Destroy(material);
        }
    }

    // Client visual for the Bijuu Dama beam: a bijuu-dama that flies from the
    // cast point to the far end of the beam.
    public class LinkBijuuFlightLook : MonoBehaviour
    {
        private Vector3 from;
        private Vector3 to;
        private float flight;
        private float age;
        private GameObject ball;

        private void Start()
        {
            var data = GetComponent<EffectComponent>().effectData;
            if (data == null)
            {
                Destroy(gameObject);
                return;
            }
            from = data.start;
            to = data.origin;
            // The clamp keeps the divisor in Update above zero.
            flight = Mathf.Max(0.05f, data.genericFloat);
            ball = BossVfx.BijuuBall(null, Mathf.Max(0.5f, data.scale));
            if (ball)
                ball.transform.position = from;
            Util.PlaySound("Play_moonBrother_phaseJump_shockwave_single", gameObject);
        }

        private void Update()
        {
            if (!ball)
                return;
            age += Time.deltaTime;
            var t = Mathf.Clamp01(age / flight);
            ball.transform.position = Vector3.Lerp(from, to, t);
            // The effect object follows the ball, so the sound started in Start moves with it.
            transform.position = ball.transform.position;
            // On arrival, both the ball and the effect are removed together.
            if (t >= 1f)
            {
                Destroy(ball);
                Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            if (ball)
                Destroy(ball);
        }
    }
}
