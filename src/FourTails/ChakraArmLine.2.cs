/*
 * Builds and animates a fiery arm that runs from a hand transform to a world-space tip point.
 * Create puts the pieces under one new GameObject: two line renderers that share an 18-point wavy
 * path and four three-point finger lines. It also makes two world-space particle systems, each on
 * its own host object outside that hierarchy. Each LateUpdate rebuilds the path from the hand's
 * current position and the public tip, then Seethe emits particles by hand at rates scaled by arm
 * length, keeping fractional counts between frames. Owners move the arm by setting tip, and
 * OnDestroy removes the particle hosts after a short delay.
 */
using System;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    /// <summary>
    /// The Four-Tails' chakra arm: a line of fire reaching from the hand to
    /// the tip. A bending core of fire inside a translucent sheath, with four
    /// fingers of flame at the tip, shedding flames and bubbles as it goes.
    /// </summary>
    public class ChakraArmLine : MonoBehaviour
    {
        /// <summary>
        /// Vertex count shared by the core, the sheath and the cached path; AlongPath interpolates
        /// between neighbouring entries.
        /// </summary>
        const int points = 18;
        const int fingers = 4;
        const float fingerLength = 1.5f;
        /// <summary>
        /// Flames per metre of arm per second; a 10 m arm at 60 fps accrues 26 * 10 / 60 ≈ 4.3
        /// flames each frame.
        /// </summary>
        const float flamesPerMeter = 26f;
        const float bubblesPerMeter = 14f;
        /// <summary>
        /// Palm flames per second, independent of arm length.
        /// </summary>
        const float palmFlames = 70f;

        /// <summary>
        /// Read every LateUpdate; once this transform is destroyed the arm stops updating but is
        /// not destroyed itself.
        /// </summary>
        public Transform from;
        /// <summary>
        /// World-space end of the arm, to be set by the owner; Create starts it at the hand, so the
        /// arm begins with zero length.
        /// </summary>
        public Vector3 tip;

        readonly LineRenderer[] claws = new LineRenderer[fingers];
        /// <summary>
        /// Last positions given to the core, kept so particles spawn on the bent arm rather than on
        /// the straight hand-to-tip line.
        /// </summary>
        readonly Vector3[] path = new Vector3[points];
        LineRenderer core;
        LineRenderer sheath;
        ParticleSystem flames;
        ParticleSystem bubbles;
        /// <summary>
        /// Fractional particle counts carried across frames, so rates below one particle per frame
        /// still emit over several frames instead of rounding to nothing.
        /// </summary>
        float flamesDue;
        float bubblesDue;
        float palmDue;
        /// <summary>
        /// Seconds of animation so far; drives every wave and flicker.
        /// </summary>
        float age;
        /// <summary>
        /// Random offset added to each wave so that arms created together do not writhe in step.
        /// </summary>
        float phase;

        public static ChakraArmLine Create(Transform hand)
        {
            // Returns null and creates nothing when the hand or the shared line material is
            // missing, so callers must check the result.
            if (!hand || !FourTailsContent.chakraArmMaterial) return null;

            var arm = new GameObject("FourChakraArm");
            var line = arm.AddComponent<ChakraArmLine>();
            line.from = hand;
            line.tip = hand.position;
            line.phase = UnityEngine.Random.value * 10f;

            // The translucent sheath around the core
            line.sheath = Line(arm.transform, "Sheath", points, 1.3f,
                new AnimationCurve(
                    new Keyframe(0f, 0.45f), new Keyframe(0.8f, 0.6f),
                    new Keyframe(0.93f, 1.3f), new Keyframe(1f, 0.9f)));
            // The core of fire, bending like a waving flame
            line.core = Line(arm.transform, "Core", points, 0.5f,
                new AnimationCurve(
                    new Keyframe(0f, 0.6f), new Keyframe(0.85f, 0.75f),
                    new Keyframe(0.95f, 1.5f), new Keyframe(1f, 1.1f)));
            for (int i = 0; i < fingers; i++)
            {
                // Each finger has three vertices (arm tip, knuckle, fingertip) and tapers from
                // full width to a tenth of 0.34.
                line.claws[i] = Line(arm.transform, "Claw" + i, 3, 0.34f,
                    new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0.1f)));
            }

            // Boiling up from the shaft and crackling off the fingers
            line.flames = Boil("FourChakraArmFlames", AuraMaterial("Flames"), 400,
                (0.25f, 0.45f), (0.35f, 0.8f),
                new Color(1f, 0.55f, 0.3f, 0.9f));
            // If the aura prefab lacks the named child or its material, Boil returns null; later
            // code checks each system before emitting, so that kind of particle is simply left
            // out.
            line.bubbles = Boil("FourChakraArmBubbles", AuraMaterial("Bubbles"), 200,
                (0.35f, 0.6f), (0.12f, 0.3f),
                new Color(1f, 0.3f, 0.12f, 0.85f));

            // Run once now so the lines have real positions before the first rendered frame
            // instead of their default zero positions.
            line.LateUpdate();
            return line;
        }

        // The Tailed Beast aura's own fire and bubbles
        static Material AuraMaterial(string part)
        {
            // Any missing link in prefab, child or renderer yields null instead of an exception.
            Transform p = FourTailsContent.auraPrefab
                ? FourTailsContent.auraPrefab.transform.Find(part) : null;
            ParticleSystemRenderer renderer = p
                ? p.GetComponent<ParticleSystemRenderer>() : null;
            return renderer ? renderer.sharedMaterial : null;
        }

        /// <summary>
        /// lifetime and size are (min, max) pairs, each becoming a two-constant random range.
        /// </summary>
        static ParticleSystem Boil(string name, Material material, int max,
            (float, float) lifetime, (float, float) size, Color color)
        {
            if (!material) return null;
            var host = new GameObject(name);
            var system = host.AddComponent<ParticleSystem>();
            // Stopped and cleared first because Unity rejects changing the main module's duration
            // while a system is playing.
            system.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

            ParticleSystem.MainModule main = system.main;
            main.loop = false;
            main.playOnAwake = false;
            main.duration = 1f;
            main.maxParticles = max;
            // Emit positions are world coordinates, so the host object's own location has no
            // effect.
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            main.startLifetime = new ParticleSystem.MinMaxCurve(lifetime.Item1, lifetime.Item2);
            main.startSize = new ParticleSystem.MinMaxCurve(size.Item1, size.Item2);
            // Zero start speed because every particle's velocity is supplied through EmitParams.
            main.startSpeed = 0f;
            main.startColor = color;
            // Negative gravity makes particles drift slowly upward.
            main.gravityModifier = new ParticleSystem.MinMaxCurve(-0.15f);

            ParticleSystem.EmissionModule emission = system.emission;
            // Automatic emission and the emitter shape are off; particles appear only through Emit
            // in this class.
            emission.enabled = false;
            ParticleSystem.ShapeModule shape = system.shape;
            shape.enabled = false;

            ParticleSystem.ColorOverLifetimeModule colour = system.colorOverLifetime;
            colour.enabled = true;
            var gradient = new Gradient();
            // Alpha fades in over the first 15% of life, eases to 0.7 by 60% and fades out at the
            // end, while the tint goes from white to a warm orange.
            gradient.SetKeys(
                new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(new Color(1f, 0.6f, 0.45f), 1f) },
                new[] { new GradientAlphaKey(0f, 0f), new GradientAlphaKey(1f, 0.15f),
                        new GradientAlphaKey(0.7f, 0.6f), new GradientAlphaKey(0f, 1f) });
            colour.color = gradient;

            ParticleSystem.SizeOverLifetimeModule growth = system.sizeOverLifetime;
            growth.enabled = true;
            // Particles grow from 60% to 130% of their start size over their life.
            growth.size = new ParticleSystem.MinMaxCurve(1f,
                new AnimationCurve(new Keyframe(0f, 0.6f), new Keyframe(1f, 1.3f)));

            ParticleSystemRenderer renderer = host.GetComponent<ParticleSystemRenderer>();
            renderer.sharedMaterial = material;
            renderer.renderMode = ParticleSystemRenderMode.Billboard;
            renderer.maxParticleSize = 2f;
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            renderer.receiveShadows = false;

            system.Play();
            return system;
        }

        // One particle at a place along the arm, drifting and spreading out
        static void Emit(ParticleSystem system, Vector3 at, Vector3 drift, float sizeScale)
        {
            var emit = new ParticleSystem.EmitParams
            {
                position = at,
                velocity = drift,
                applyShapeToPosition = false,
            };
            // A scale of exactly 1 leaves startSize unset, so the system's own random range
            // applies; otherwise a size is drawn from that range and scaled, so a palm flame at
            // scale 1.5 gets 0.525 to 1.2 instead of 0.35 to 0.8.
            if (sizeScale != 1f)
            {
                float size = UnityEngine.Random.Range(system.main.startSize.constantMin,
                    system.main.startSize.constantMax);
                emit.startSize = size * sizeScale;
            }
            system.Emit(emit, 1);
        }

        /// <summary>
        /// The particle hosts are not children of the arm and must be destroyed separately; the 0.7
        /// s delay outlasts the longest lifetime set in Create (0.6 s), so particles already in the
        /// air can finish.
        /// </summary>
        void OnDestroy()
        {
            foreach (ParticleSystem system in new[] { flames, bubbles })
            {
                if (system) Destroy(system.gameObject, 0.7f);
            }
        }

        static LineRenderer Line(Transform parent, string name, int count,
            float width, AnimationCurve curve)
        {
            var go = new GameObject(name);
            // Parenting under the arm means destroying the arm removes every line; the positions
            // themselves are world-space.
            go.transform.SetParent(parent, false);
            var line = go.AddComponent<LineRenderer>();
            line.sharedMaterial = FourTailsContent.chakraArmMaterial;
            line.useWorldSpace = true;
            line.positionCount = count;
            line.widthMultiplier = width;
            line.widthCurve = curve;
            line.numCapVertices = 4;
            line.numCornerVertices = 2;
            line.textureMode = LineTextureMode.Stretch;
            // View alignment keeps each ribbon facing the camera from any angle.
            line.alignment = LineAlignment.View;
            line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            line.receiveShadows = false;
            return line;
        }

        void LateUpdate()
        {
            if (!from || !core) return;
            age += Time.deltaTime;

            Vector3 o = from.position;
            Vector3 d = tip - o;
            float length = d.magnitude;
            // An arm shorter than 0.01 falls back to world forward instead of dividing by a tiny
            // length.
            Vector3 along = length > 0.01f ? d / length : Vector3.forward;
            Vector3 side = Vector3.Cross(along, Vector3.up);
            // When the arm points almost straight up or down, the cross product with world up
            // nearly vanishes, so world right supplies the sideways axis.
            if (side.sqrMagnitude < 0.01f) side = Vector3.Cross(along, Vector3.right);
            side.Normalize();
            // side and along are unit length and perpendicular, so up is too, which gives an
            // orthonormal frame around the arm.
            Vector3 up = Vector3.Cross(side, along);

            // The whole arm writhes with the flame, strongest mid-way along
            float inflate = Mathf.Min(0.45f, length * 0.04f);
            // Sway amplitude is 4% of the arm's length, capped at 0.45, so a 5 m arm sways 0.2;
            // taper = sin(πu) keeps both ends on the straight line and peaks at the middle.
            for (int i = 0; i < points; i++)
            {
                float u = i / (points - 1f);
                float taper = Mathf.Sin(u * Mathf.PI);
                // Two waves travel along the arm at different wavelengths and speeds, one sideways
                // and one vertical at 60% amplitude, so the bend does not repeat simply; this
                // one's speed is the constant bubblesPerMeter, 14 rad/s.
                float wave = Mathf.Sin(u * 9f - age * bubblesPerMeter + phase);
                float wave2 = Mathf.Cos(u * 6f - age * 9f + phase);
                Vector3 p = o + d * u
                    + (side * wave + up * wave2 * 0.6f) * inflate * taper;
                path[i] = p;
                core.SetPosition(i, p);
                sheath.SetPosition(i, p);
            }
            // The sheath width pulses ±12% around 1.3 at 20 rad/s.
            sheath.widthMultiplier = 1.3f * (1f + 0.12f * Mathf.Sin(age * 20f + phase));

            // Must follow the loop above, because AlongPath reads this frame's path.
            Seethe(length, along, side, up);

            // The palm: four fingers of fire at the tip
            for (int s = 0; s < fingers; s++)
            {
                // Spreads come out as -0.825, -0.275, 0.275 and 0.825, centring the fingers on the
                // arm; outer fingers lift less (0.25 - 0.3 * |spread| gives 0.0025 against
                // 0.1675).
                float spread = (s - (fingers - 1) / 2f) * 0.55f;
                Vector3 dir = (along + side * spread + up * (0.25f - Mathf.Abs(spread) * 0.3f)).normalized;
                Vector3 knuckle = tip + dir * (fingerLength * 0.55f);
                // From the knuckle, which is 0.825 out, the finger bends forward and down and
                // slightly back toward the middle for another 0.75.
                Vector3 fingertip = knuckle + (along * fingerLength * 0.6f
                    - up * 0.5f - side * spread * 0.3f).normalized * (fingerLength * 0.5f);
                claws[s].SetPosition(0, tip);
                claws[s].SetPosition(1, knuckle);
                claws[s].SetPosition(2, fingertip);
                // The per-finger chance each frame is 20 * deltaTime, about 20 crackles per finger
                // per second, and always when a frame takes 0.05 s or more; each shoots along the
                // last finger segment at 1.5 m/s and 60% size.
                if (flames && UnityEngine.Random.value < Time.deltaTime * 20f)
                {
                    Emit(flames, fingertip, (fingertip - knuckle).normalized * fingerLength, 0.6f);
                }
            }
        }

        // Flames and bubbles boil up from the arm itself, and crackle off the
        // fingers of flame
        void Seethe(float length, Vector3 along, Vector3 side, Vector3 up)
        {
            float dt = Time.deltaTime;
            if (flames)
            {
                // The rate follows the current length, so a zero-length arm sheds nothing along
                // its length while the palm keeps burning.
                flamesDue += flamesPerMeter * length * dt;
                while (flamesDue >= 1f)
                {
                    // A random point on the bent path pushed outward around the arm, at 0.6 to 1.6
                    // times the base speed.
                    Emit(flames, AlongPath(UnityEngine.Random.value),
                        Out(side, up) * UnityEngine.Random.Range(0.6f, 1.6f), 1f);
                    flamesDue -= 1f;
                }
                // The hand: a palmful welling up and bursting into flame
                palmDue += palmFlames * dt;
                // Flames spawn within 0.35 m of the tip, are thrown forward and outward, and are
                // drawn 1.5 times larger.
                while (palmDue >= 1f)
                {
                    Emit(flames, tip + UnityEngine.Random.insideUnitSphere * 0.35f,
                        (along * 0.8f + Out(side, up)) * fingerLength * 1.2f, fingerLength);
                    palmDue -= 1f;
                }
            }
            if (bubbles)
            {
                bubblesDue += bubblesPerMeter * length * dt;
                while (bubblesDue >= 1f)
                {
                    Emit(bubbles, AlongPath(UnityEngine.Random.value),
                        Out(side, up) * UnityEngine.Random.Range(0.8f, 2.2f), 1f);
                    bubblesDue -= 1f;
                }
            }
        }

        /// <summary>
        /// Maps u in [0, 1] onto the cached path; u = 0.5 gives f = 8.5, i.e. halfway between
        /// points 8 and 9, and clamping i to 16 lands u = 1 on the last point; up to 0.2 m of
        /// jitter is added.
        /// </summary>
        Vector3 AlongPath(float u)
        {
            float f = u * (points - 1);
            int i = Mathf.Min(points - 2, (int)f);
            return Vector3.Lerp(path[i], path[i + 1], f - i)
                + UnityEngine.Random.insideUnitSphere * 0.2f;
        }

        /// <summary>
        /// A random direction around the arm in its side/up plane plus a fixed 0.4 world-up lift;
        /// the result is not normalised.
        /// </summary>
        static Vector3 Out(Vector3 side, Vector3 up)
        {
            float a = UnityEngine.Random.value * Mathf.PI * 2f;
            return side * Mathf.Cos(a) + up * Mathf.Sin(a) + Vector3.up * 0.4f;
        }
    }
}
