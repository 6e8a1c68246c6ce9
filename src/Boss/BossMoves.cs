using System;
using System.Collections.Generic;
using EntityStates;
using KizunaMod;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss;

/// <summary>
/// A wide arc either side of the clockwise tip: the outer arm digs steadily out,
/// the inner one leads and pulls back near the end — a two-hand fan, not two meshes
/// standing off one another.
/// </summary>
public class BossSweep : FourState
{
    const float hitShare = 0.5f;

    /// <summary>
    /// The swing runs from one side to the other, so it covers 180 degrees in front of him.
    /// </summary>
    const float halfAngle = 90f;

    public bool clockwise;
    private float duration;
    private Vector3 forward;
    private Vector3 apex;
    /// <summary>
    /// This set is handed to every tick's hit and never cleared, so it holds everyone struck over
    /// the whole swing.
    /// </summary>
    private readonly HashSet<HealthComponent> swept = new HashSet<HealthComponent>();

    private ChakraArmLine first;
    private ChakraArmLine second;

    public override void OnEnter()
    {
        base.OnEnter();
        // Face the target, or the way he was already going: the arc is measured from
        // wherever he is facing when this starts.
        var prey = TargetBody;
        if (prey) Face(prey.footPosition);
        forward = Forward;
        apex = characterBody.footPosition;
        // Only the authority rolls the side. Other peers get it through OnSerialize, so the arms
        // and the hit arc turn the same way everywhere.
        if (isAuthority) clockwise = UnityEngine.Random.value < 0.5f;

        // Slower, so the two arms can differ: the outer digs out over the long
        // warning and comes in once, the inner leads and pulls back near the end.
        duration = 2.2f * 1.25f;
        Play("BossFourSweep", duration, 0.08f, "FourClaw3");
        Say(NarutoVoiceLines.FourGrunt);
        first = Arm(clockwise ? "HandL" : "HandR");
        second = Arm(clockwise ? "HandR" : "HandL");
    }

    float Angle(float time)
    {
        // This is zero until 1.2 s and one at 1.55 s. Halfway, at 1.375 s, the eased value is 0.5
        // and the angle is 0, straight ahead.
        float reach = Mathf.Clamp01((time - NarutoBossValues.sweepWarning) / NarutoBossValues.sweepTime);
        float from = clockwise ? -halfAngle : halfAngle;
        // cubic in/out: slow to strike, a pause either side
        return Mathf.Lerp(from, -from, reach * reach * (3f - 2f * reach));
    }

    public override void Update()
    {
        base.Update();
        // Wider than the ±90 of the swing, so the wind-up sits beyond the edge the arc starts
        // from.
        float side = clockwise ? -110f : 110f;
        if (age < NarutoBossValues.sweepWarning)
        {
            // Reach out over and past the target to either side and come back down to
            // the ground, so he sees the full width and stands on it.
            float reach = Mathf.Clamp01(age / 1.2f);
            if (first) first.tip = Reach(forward, side, Mathf.Lerp(3f, 15f, reach),
                3f + 4f * reach);
            if (second) second.tip = Reach(forward, side * 0.8f, Mathf.Lerp(3f, 12f, reach),
                2f + 3f * reach);
            return;
        }
        float angle = Angle(age);
        // The reach shrinks back to 3 between 1.55 s and 1.95 s, after the swing has finished.
        float back = Mathf.Clamp01((age - NarutoBossValues.sweepWarning - NarutoBossValues.sweepTime) / 0.4f);
        if (first) first.tip = Reach(forward, angle, Mathf.Lerp(30f, 3f, back),
            1.5f);
        if (second) second.tip = Reach(forward, angle + (clockwise ? -12f : 12f),
            Mathf.Lerp(22.5f, 3f, back), 1.2f);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        Hold();
        // The window runs one extra tick past 1.55 s so the last check happens with the arm at its
        // far end.
        if (fixedAge >= NarutoBossValues.sweepWarning && fixedAge <= NarutoBossValues.sweepWarning + NarutoBossValues.sweepTime + Time.fixedDeltaTime)
        {
            // True only on the first tick inside the window, so the swing sound plays once.
            if (fixedAge - Time.fixedDeltaTime < 1.2f)
                Util.PlaySound(FourTailsSounds.clawBigSwing, gameObject);
            Sweep();
        }
        if (isAuthority && fixedAge >= duration + 0.2f) outer.SetNextStateToMain();
    }

    void Sweep()
    {
        if (!NetworkServer.active) return; // the server hurts; the swing is seen everywhere
        float now = Angle(fixedAge);
        // Five degrees wider than the arm's starting angle, so someone right on the starting edge
        // is still counted.
        float from = clockwise ? -95f : 95f;
        Vector3 center = apex;
        Vector3 way = forward;
        bool turn = clockwise;
        if (BossStrike.Hit(characterBody, body =>
        {
            if (!BossStrike.InCircle(center, NarutoBossValues.sweepRadius, body, 7f, 5f)) return false;
            Vector3 to = BossStrike.Flat(body.footPosition - center);
            // Anyone within 3 units of the centre is hit whatever their bearing.
            if (to.sqrMagnitude < 9f) return true; // him
            float angle = Vector3.SignedAngle(way, to, Vector3.up);
            // Only bodies between the starting edge and the arm's current angle count; anyone
            // ahead of the arm waits for a later tick.
            return turn ? angle >= from && angle <= now : angle <= from && angle >= now;
        }, NarutoBossValues.sweepDamage, body => // out and sideways so he comes up off the ground
        {
            Vector3 side = BossStrike.Flat(body.corePosition - center);
            // Someone standing on the centre has no direction of their own, so they are sent the
            // way he faces.
            side = side.sqrMagnitude > 0.01f ? side.normalized : way;
            // Mostly along the swing (0.8) and partly outward (0.6), scaled to 3600, then 700
            // added upward.
            Vector3 fling = (Vector3.Cross(Vector3.up, side) * (turn ? 1f : -1f) * 0.8f
                             + side * 0.6f).normalized * 1200f * 3f;
            return fling + Vector3.up * 700f;
        }, Burning(DamageTypeCombo.GenericSecondary), 1f, swept, FourTailsContent.clawHitEffect) > 0)
            if (FourTailsContent.clawHitSound)
                EffectManager.SimpleSoundEffect(FourTailsContent.clawHitSound.index,
                    characterBody.corePosition, true);
    }

    public override void OnExit()
    {
        Release(0.2f);
        base.OnExit();
    }

    public override InterruptPriority GetMinimumInterruptPriority()
    {
        return InterruptPriority.Death;
    }

    public override void OnSerialize(NetworkWriter writer)
    {
        base.OnSerialize(writer);
        writer.Write(clockwise);
    }

    public override void OnDeserialize(NetworkReader reader)
    {
        base.OnDeserialize(reader);
        clockwise = reader.ReadBoolean();
    }
}

/// <summary>
/// One claw goes up over his head and comes down along a line in front of him;
/// anywhere along that line is burned.
/// </summary>
public class BossSlam : FourState
{
    const float hitShare = 0.55f;

    private float duration;
    private Vector3 direction;
    private Vector3 start;
    private bool struck;

    private ChakraArmLine arm;

    public override void OnEnter()
    {
        base.OnEnter();
        var prey = TargetBody;
        Vector3 to = prey ? BossStrike.Flat(prey.footPosition - characterBody.footPosition) : Vector3.zero;
        direction = to.sqrMagnitude > 0.01f ? to.normalized : Forward;
        Face(characterBody.footPosition + direction); // the idle trail slows it while this runs
        start = characterBody.footPosition + direction * 1.5f;

        // The strike lands a little past halfway through the move.
        duration = NarutoBossValues.slamWarning / hitShare;
        Play("BossFourSlam", duration, 0.08f, "FourClaw3");
        Say(NarutoVoiceLines.FourGrunt);
        arm = Arm("HandR");
    }

    public override void Update()
    {
        base.Update();
        if (!arm) return;
        Vector3 overHead = characterBody.footPosition + Vector3.up * 20f + direction * 4f;
        Vector3 far = start + direction * NarutoBossValues.slamLength + Vector3.up * 0.6f;
        if (age < NarutoBossValues.slamWarning)
        {
            // Hold up over his head before coming down forward.
            float up = Mathf.Clamp01(age / 1.04f);
            arm.tip = Vector3.Lerp(characterBody.footPosition + Vector3.up * 5f + direction * 2f,
                overHead, up * (2f - up));
            return;
        }
        // The strike: first to the full reach, then the arm comes back to rest in
        // front of him.
        var strike = Mathf.Clamp01((age - 1.3f) / 0.08f);
        // The snap to full reach takes 0.08 s; the return runs from 1.75 s to 2.1 s.
        var back = Mathf.Clamp01((age - 1.3f - 0.45f) / 0.35f);
        arm.tip = Vector3.Lerp(
            Vector3.Lerp(overHead, far, strike),
            characterBody.footPosition + Vector3.up * 2f + direction * 2f, back);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        Hold();
        if (!struck && fixedAge >= NarutoBossValues.slamWarning)
        {
            // The flag is set first so the strike happens only once, however many ticks pass 1.3
            // s.
            struck = true;
            Util.PlaySound(FourTailsSounds.slam, gameObject);
            Strike();
        }
        // Settle on the ground before the next thing rather than cutting mid-fall.
        if (isAuthority && fixedAge >= Mathf.Max(duration, 1.3f + 0.45f + 0.35f))
            outer.SetNextStateToMain();
    }

    void Strike()
    {
        if (!NetworkServer.active) return; // the server hurts; the crash is seen everywhere
        Vector3 from = start;
        Vector3 way = direction;
        BossStrike.Hit(characterBody, body => BossStrike.InStrip(from, way, NarutoBossValues.slamLength, 2f, body, 6f),
            NarutoBossValues.slamDamage, body => way * NarutoBossValues.slamForce + Vector3.up * 400f, Burning(DamageTypeCombo.GenericSecondary),
            1f, null, FourTailsContent.clawHitEffect);
        // One impact alone read as the arm's own motion; three down the reach say
        // it landed.
        for (int i = 0; i < NarutoBossValues.slamPuddles; i++)
        {
            // The three impacts are centred at 5, 15 and 25 along the 30-unit reach.
            Vector3 point = BossVfx.Ground(start + direction * (NarutoBossValues.slamLength * (i + 0.5f) / 3f),
                3f, 8f);
            BossStrike.PuddleRun.Begin(characterBody, point, NarutoBossValues.slamPuddleRadius);
            if (FourTailsContent.slamEffect)
                EffectManager.SpawnEffect(FourTailsContent.slamEffect, new EffectData
                {
                    origin = point,
                    scale = 3f * 1.4f
                }, true);
        }
        BossStrike.Shake(start + direction * 30f * 0.5f, 3f, 0.4f, 70f);
    }

    public override void OnExit()
    {
        Release(0.2f);
        base.OnExit();
    }

    public override InterruptPriority GetMinimumInterruptPriority()
    {
        return InterruptPriority.Death;
    }
}
