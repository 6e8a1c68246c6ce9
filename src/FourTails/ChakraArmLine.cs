/*
 * Draws a wavy chakra arm from a hand transform to a world-space tip, built from line renderers
 * and two world-space particle systems. A sheath and a core follow an 18-point path, and four
 * three-point claws splay out at the tip. Create builds the pieces and runs one LateUpdate so the
 * arm is placed at once. Each LateUpdate rebuilds the path into the shared path array and then
 * calls Seethe, which reads that array through AlongPath, so the path must be filled before
 * anything is emitted. Callers steer the arm through tip and thickness, while boil scales every
 * emission rate.
 */
using System;
using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails {
public class ChakraArmLine : MonoBehaviour {
    /// <summary>
    /// the number of path points; AlongPath needs at least two.
    /// </summary>
    const int points = 18;
    const int fingers = 4;
    const float fingerLength = 1.5f;
    /// <summary>
    /// puffs per meter of arm per second, scaled by boil.
    /// </summary>
    const float flamesPerMeter = 26f;
    /// <summary>
    /// bubblesPerMeter is also used as the travel speed of the side wave in LateUpdate.
    /// </summary>
    const float bubblesPerMeter = 14f;
    /// <summary>
    /// puffs per second at the tip, whatever the arm's length.
    /// </summary>
    const float palmFlames = 70f;

    public Transform from;
    public Vector3 tip;
    public float thickness = 1f;
    public float boil = 1f;
    /// <summary>
    /// the thickness already baked into the core's and claws' widthMultiplier; the sheath's width
    /// is set absolutely each frame instead.
    /// </summary>
    float thicknessSet = 1f;

    LineRenderer core;
    LineRenderer sheath;
    readonly LineRenderer[] claws = new LineRenderer[fingers];
    readonly Vector3[] path = new Vector3[points];
    ParticleSystem flames;
    ParticleSystem bubbles;
    /// <summary>
    /// fractional puffs carried between frames, so low rates still emit now and then.
    /// </summary>
    float flamesDue, bubblesDue, palmDue;
    /// <summary>
    /// phase is a random offset from 0 to 10, so that several arms don't wave in step.
    /// </summary>
    float age, phase;

    public static ChakraArmLine Create(Transform hand) { return Create(hand, false); }

    //gold: the Kurama-mode arm, with a gold-tinted material, the Kurama aura's puffs and a gentler boil
    public static ChakraArmLine Create(Transform hand, bool gold) {
        // without a hand or the arm material no arm is made, so callers must check for null.
        if (!hand || !FourTailsContent.chakraArmMaterial) return null;
        Material mat = gold ? GoldMaterial() : FourTailsContent.chakraArmMaterial;
        GameObject go = new GameObject(gold ? "KuramaChakraArm" : "FourChakraArm");
        ChakraArmLine line = go.AddComponent<ChakraArmLine>();
        line.from = hand;
        line.tip = hand.position;
        line.phase = UnityEngine.Random.value*10f;

        line.sheath = Line(go.transform, "Sheath", points, 1.3f,
            new AnimationCurve(new Keyframe(0f, 0.45f), new Keyframe(0.8f, 0.6f),
                new Keyframe(0.93f, 1.3f), new Keyframe(1f, 0.9f)), mat);
        line.core = Line(go.transform, "Core", points, 0.5f,
            new AnimationCurve(new Keyframe(0f, 0.6f), new Keyframe(0.85f, 0.75f),
                new Keyframe(0.95f, 1.5f), new Keyframe(1f, 1.1f)), mat);
        // each claw has three points: the tip, a knuckle and a fingertip.
        for (int i=0; i<fingers; i++) {
            line.claws[i] = Line(go.transform, "Claw"+i, 3, 0.34f,
                new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0.1f)), mat);
        }

        line.boil = gold ? 0.12f : 1f; //the gold one seethes at a simmer
        // Boil returns null when AuraMaterial finds no material, so flames and bubbles may each be
        // missing; every later use checks them.
        line.flames = Boil(gold ? "KuramaChakraArmFlames" : "FourChakraArmFlames",
            AuraMaterial("Flames", gold), 400, (0.25f, 0.45f), gold ? (0.2f, 0.45f) : (0.35f, 0.8f),
            gold ? new Color(1f, 0.92f, 0.55f, 0.8f) : new Color(1f, 0.55f, 0.3f, 0.9f));
        line.bubbles = Boil(gold ? "KuramaChakraArmBubbles" : "FourChakraArmBubbles",
            AuraMaterial("Bubbles", gold), 200, (0.35f, 0.6f), (0.12f, 0.3f),
            gold ? new Color(1f, 0.85f, 0.4f, 0.8f) : new Color(1f, 0.3f, 0.12f, 0.85f));
        /*the gold flames animate over a sheet of 8x2 cells, each particle playing one
        randomly picked row*/
        if (gold && line.flames && KuramaContent.auraPrefab
                && KuramaContent.auraPrefab.transform.Find("Motes")) {
            ParticleSystem.TextureSheetAnimationModule sheet = line.flames.textureSheetAnimation;
            sheet.enabled = true;
            sheet.mode = ParticleSystemAnimationMode.Grid;
            sheet.numTilesX = 8;
            sheet.numTilesY = 2;
            sheet.animation = ParticleSystemAnimationType.SingleRow;
            sheet.rowMode = ParticleSystemAnimationRowMode.Random;
            /*across the whole row, the first frame born to the last one about to die, with
            no time-scaling (the tiles are frames, not time units)*/
            sheet.frameOverTime = new ParticleSystem.MinMaxCurve(1f,
                AnimationCurve.Linear(0f, 0f, 1f, 0.999f));
            sheet.cycleCount = 1;
        }
        // the tip starts at the hand, so length is 0, along falls back to forward and amplitude is
        // 0: every point sits on the hand before the first frame is drawn.
        line.LateUpdate();
        return line;
    }

    //a gold-tinted copy of the arm material, made once and shared by every gold arm
    static Material goldMaterial;
    static Material GoldMaterial() {
        // the cached copy is reused until Unity destroys it, after which it is rebuilt.
        if (goldMaterial) return goldMaterial;
        goldMaterial = new Material(FourTailsContent.chakraArmMaterial);
        goldMaterial.name = "matKuramaChakraArm";
        foreach (string property in new[] { "_TintColor", "_Color", "_EmissionColor", "_EmColor" }) {
            if (!goldMaterial.HasProperty(property)) continue;
            Color c = goldMaterial.GetColor(property);
            // the tint keeps only the brightest channel, e.g. (0.4, 0.6, 0.2) gives strength 0.6
            // and gold (0.6, 0.468, 0.132), alpha kept.
            float strength = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
            goldMaterial.SetColor(property, new Color(strength, strength*0.78f, strength*0.22f, c.a));
        }
        return goldMaterial;
    }

    //the material of a named particle part of the aura effect (the Kurama one for gold arms)
    static Material AuraMaterial(string part, bool gold = false) {
        // a gold arm falls back to the Four-Tails aura when there is no Kurama prefab.
        GameObject aura = gold && KuramaContent.auraPrefab
            ? KuramaContent.auraPrefab : FourTailsContent.auraPrefab;
        Transform t = aura ? aura.transform.Find(part) : null;
        var r = t ? t.GetComponent<ParticleSystemRenderer>() : null;
        return r ? r.sharedMaterial : null;
    }

    static ParticleSystem Boil(string name, Material material, int max,
            (float, float) lifetime, (float, float) size, Color color) {
        if (!material) return null;
        GameObject go = new GameObject(name);
        ParticleSystem system = go.AddComponent<ParticleSystem>();
        // stopped and cleared first, because Unity refuses changes such as duration while a system
        // is playing.
        system.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

        ParticleSystem.MainModule main = system.main;
        // with looping and emission off, particles come only from Emit calls; Play still has to
        // run so they simulate.
        main.loop = false;
        main.playOnAwake = false;
        main.duration = 1f;
        main.maxParticles = max;
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        main.startLifetime = new ParticleSystem.MinMaxCurve(lifetime.Item1, lifetime.Item2);
        main.startSize = new ParticleSystem.MinMaxCurve(size.Item1, size.Item2);
        main.startSpeed = 0f;
        main.startColor = color;
        // a negative gravity makes the puffs float upward.
        main.gravityModifier = -0.15f;

        ParticleSystem.EmissionModule emission = system.emission;
        emission.enabled = false;
        ParticleSystem.ShapeModule shape = system.shape;
        shape.enabled = false;

        ParticleSystem.ColorOverLifetimeModule overLife = system.colorOverLifetime;
        overLife.enabled = true;
        Gradient gradient = new Gradient();
        // alpha fades in over the first 15% of life, eases to 0.7 by 60% and fades out at death,
        // while the colour shifts from white toward orange.
        gradient.SetKeys(
            new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(new Color(1f, 0.6f, 0.45f), 1f) },
            new[] { new GradientAlphaKey(0f, 0f), new GradientAlphaKey(1f, 0.15f),
                new GradientAlphaKey(0.7f, 0.6f), new GradientAlphaKey(0f, 1f) });
        overLife.color = gradient;

        ParticleSystem.SizeOverLifetimeModule sizeOverLife = system.sizeOverLifetime;
        sizeOverLife.enabled = true;
        sizeOverLife.size = new ParticleSystem.MinMaxCurve(1f,
            new AnimationCurve(new Keyframe(0f, 0.6f), new Keyframe(1f, 1.3f)));

        ParticleSystemRenderer renderer = go.GetComponent<ParticleSystemRenderer>();
        renderer.sharedMaterial = material;
        renderer.renderMode = ParticleSystemRenderMode.Billboard;
        renderer.maxParticleSize = 2f;
        renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        renderer.receiveShadows = false;
        system.Play();
        return system;
    }

    static void Emit(ParticleSystem system, Vector3 at, Vector3 drift, float sizeScale) {
        ParticleSystem.EmitParams emit = new ParticleSystem.EmitParams {
            position = at,
            velocity = drift,
            //the position is used as given, a spot on the arm's own surface
            applyShapeToPosition = false,
        };
        // at scale 1 the system's own random start size is used; otherwise a size is drawn from
        // the same range and scaled, e.g. flames at 0.6 go from (0.35, 0.8) to 0.21-0.48.
        if (sizeScale != 1f) {
            emit.startSize = UnityEngine.Random.Range(system.main.startSize.constantMin,
                system.main.startSize.constantMax)*sizeScale;
        }
        // Emit works even though the emission module is disabled.
        system.Emit(emit, 1);
    }

    void OnDestroy() {
        // the particle systems are root objects, not children of the arm, so they have to be
        // destroyed here.
        foreach (ParticleSystem boil in new[] { flames, bubbles }) {
            //the last puffs rise out rather than pop
            if (boil) Destroy(boil.gameObject, 0.7f);
        }
    }

    static LineRenderer Line(Transform parent, string name, int count, float width,
            AnimationCurve curve, Material material) {
        GameObject go = new GameObject(name);
        // the lines draw in world space, so their own transforms don't place them.
        go.transform.SetParent(parent, false);
        LineRenderer line = go.AddComponent<LineRenderer>();
        line.sharedMaterial = material;
        line.useWorldSpace = true;
        line.positionCount = count;
        line.widthMultiplier = width;
        line.widthCurve = curve;
        line.numCapVertices = 4;
        line.numCornerVertices = 2;
        line.textureMode = LineTextureMode.Stretch;
        line.alignment = LineAlignment.View;
        line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        line.receiveShadows = false;
        return line;
    }

    void LateUpdate() {
        // once the hand is gone the arm stops updating and stays where it was.
        if (!from || !core) return;
        age += Time.deltaTime;
        //resized as the body changes size
        if (thicknessSet != thickness) {
            // widths are rescaled by the ratio of new to old thickness, e.g. 1 to 1.5 multiplies
            // by 1.5, and back to 1 multiplies by 0.667.
            core.widthMultiplier *= thickness/thicknessSet;
            foreach (LineRenderer claw in claws) claw.widthMultiplier *= thickness/thicknessSet;
            thicknessSet = thickness;
        }

        Vector3 start = from.position;
        Vector3 toTip = tip-start;
        float length = toTip.magnitude;
        // a near-zero length would divide by almost nothing, so forward stands in for the
        // direction.
        Vector3 along = length>0.01f ? toTip/length : Vector3.forward;
        Vector3 side = Vector3.Cross(along, Vector3.up);
        // when the arm points nearly straight up or down, the cross product with up almost
        // vanishes (sine under 0.1), so right is used instead.
        if (side.sqrMagnitude<0.01f) side = Vector3.Cross(along, Vector3.right);
        side.Normalize();
        // side and along are unit and perpendicular, so up completes an orthonormal frame around
        // the arm.
        Vector3 up = Vector3.Cross(side, along);
        // the sway is capped by thickness and by 4% of the length, e.g. thickness 1 and length 5
        // give 0.2, while length 20 gives 0.45.
        float amplitude = Mathf.Min(0.45f*thickness, length*0.04f);

        for (int i = 0; i<points; i++) {
            float u = i/(points-1f);
            // pinch is 0 at both ends and 1 in the middle, so the path starts exactly at the hand
            // and ends exactly at the tip.
            float pinch = Mathf.Sin(u*Mathf.PI);
            // subtracting age makes the waves travel along the arm over time.
            float waveS = Mathf.Sin(u*9f-age*bubblesPerMeter+phase);
            float waveT = Mathf.Cos(u*6f-age*9f+phase);
            Vector3 at = start+toTip*u
                + (side*waveS+up*waveT*0.6f)*amplitude*pinch;
            // kept for AlongPath, which places the puffs on this frame's curve.
            path[i] = at;
            core.SetPosition(i, at);
            sheath.SetPosition(i, at);
        }
        //the sheath pulses in width
        sheath.widthMultiplier = 1.3f*thickness
            *(1f+0.12f*Mathf.Sin(age*20f+phase));

        // must come after the loop, since Seethe reads the freshly filled path.
        Seethe(length, along, side, up);

        //the fingers, spreading at the tip
        for (int f = 0; f<fingers; f++) {
            // for four fingers the spreads are -0.825, -0.275, 0.275 and 0.825.
            float spread = (f-(fingers-1)/2f)*0.55f;
            // the outer fingers lift less: the up term is 0.1675 for the inner pair and 0.0025 for
            // the outer pair.
            Vector3 splay = (along+side*spread+up*(0.25f-Mathf.Abs(spread)*0.3f)).normalized;
            // the knuckle sits 0.825 times thickness from the tip, and the fingertip a further
            // 0.75 times thickness.
            Vector3 knuckle = tip+splay*(fingerLength*thickness*0.55f);
            Vector3 finger = knuckle+(along*0.9f-up*0.5f-side*spread*0.3f).normalized
                *(fingerLength*thickness*0.5f);
            claws[f].SetPosition(0, tip);
            claws[f].SetPosition(1, knuckle);
            claws[f].SetPosition(2, finger);
            // each finger fires with chance deltaTime*20*boil, about 20 puffs a second at boil 1
            // (1 in 3 per frame at 60 fps) and about 2.4 for the gold arm.
            if (flames && UnityEngine.Random.value<Time.deltaTime*fingers*5f*boil) {
                Emit(flames, finger, (finger-knuckle).normalized*fingerLength, 0.6f);
            }
        }
    }

    void Seethe(float length, Vector3 along, Vector3 side, Vector3 up) {
        // scaling time by boil slows every stream together, so the gold arm emits at 12% of the
        // rate.
        float dt = Time.deltaTime*boil;
        if (flames) {
            // e.g. length 3, boil 1 and a 1/60 s frame add 1.3: one flame is emitted and 0.3 is
            // carried over.
            flamesDue += flamesPerMeter*length*dt;
            while (flamesDue >= 1f) {
                Emit(flames, AlongPath(UnityEngine.Random.value), Out(side, up)*UnityEngine.Random.Range(0.6f, 1.6f), 1f);
                flamesDue -= 1f;
            }
            // palm puffs come at 70 a second at boil 1, sized up by fingerLength.
            palmDue += palmFlames*dt;
            while (palmDue >= 1f) {
                Emit(flames, tip+UnityEngine.Random.insideUnitSphere*0.35f,
                    (along*0.8f+Out(side, up))*1.8f, fingerLength);
                palmDue -= 1f;
            }
        }
        if (bubbles) {
            bubblesDue += bubblesPerMeter*length*dt;
            while (bubblesDue >= 1f) {
                Emit(bubbles, AlongPath(UnityEngine.Random.value), Out(side, up)*UnityEngine.Random.Range(0.8f, 2.2f), 1f);
                bubblesDue -= 1f;
            }
        }
    }

    //a spot on the arm, and out from it - away from the arm, not up into the air
    Vector3 AlongPath(float u) {
        float scaled = u*(points-1);
        // the clamp keeps i+1 in range; u = 1 gives scaled 17, i = 16 and a lerp of 1, landing on
        // the last point.
        int i = Mathf.Min(points-2, (int)scaled);
        return Vector3.Lerp(path[i], path[i+1], scaled-i)
            + UnityEngine.Random.insideUnitSphere*0.2f;
    }

    static Vector3 Out(Vector3 side, Vector3 up) {
        // picks a random direction around the arm in the side/up plane, with an upward bias added.
        float angle = UnityEngine.Random.value*Mathf.PI*2f;
        return side*Mathf.Cos(angle)+up*Mathf.Sin(angle)+Vector3.up*0.4f;
    }
}
}
