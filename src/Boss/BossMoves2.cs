using EntityStates;
using KizunaMod;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss;

/// <summary>
/// He roars where he stands and sends three shockwaves out across the floor.
/// </summary>
public class BossRoar : FourState
{
    private int waves;
    private float duration;

    public override void OnEnter()
    {
        base.OnEnter();
        duration = 3.2f;
        Play("FourRoar", duration, 0.08f);
        Say(NarutoVoiceLines.FourGrunt);
        if (NetworkServer.active && ShippudenAssets.impactEffect)
            EffectManager.SpawnEffect(ShippudenAssets.impactEffect, new EffectData
            {
                origin = characterBody.footPosition,
                scale = 8f
            }, true);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        Hold();
        // A while rather than an if, so a long tick that passes two thresholds still sends both
        // waves. Waves go out at 1.0, 1.75 and 2.5 s.
        while (waves < NarutoBossValues.roarWaves && fixedAge >= NarutoBossValues.roarWarning + NarutoBossValues.roarGap * waves)
        {
            // The roar line plays with the first wave only.
            if (waves == 0)
            {
                Say(NarutoVoiceLines.FourRoar, important: true);
                Util.PlaySound(FourTailsSounds.roar, gameObject);
            }
            waves++;
            // The sound plays on every peer; the wave, ring and shake below are started only on
            // the server.
            Util.PlaySound("Play_moonBrother_phaseJump_shockwave_single", gameObject);
            if (NetworkServer.active)
            {
                // Each wave starts from wherever his feet are at that moment.
                Vector3 at = characterBody.footPosition;
                BossStrike.WaveRun.Begin(characterBody, at);
                if (FourTailsContent.roarRingEffect)
                    EffectManager.SpawnEffect(FourTailsContent.roarRingEffect, new EffectData
                    {
                        origin = at,
                        scale = 8f
                    }, true);
                BossStrike.Shake(at, 2.5f, 0.3f, 60f);
            }
        }
        // At 3.2 s this leaves 0.7 s after the last wave.
        if (isAuthority && fixedAge >= duration) outer.SetNextStateToMain();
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

/// <summary>
/// A long arm reaching straight out at the target; whoever the hand closes on is
/// thrown back out across the floor.
/// </summary>
public class BossHand : FourState
{
    const float catchRadius = 2.5f;

    private Vector3 direction;
    private Vector3 origin;
    private float length;
    private bool caught;
    private bool thrown;
    // Only when he picks someone up does the reach stop: a miss goes on to its
    // whole length rather than snapping back the way the target last was.
    private float stopAt = -1f;

    private ChakraArmLine arm;

    public override void OnEnter()
    {
        base.OnEnter();
        var prey = TargetBody;
        Vector3 to = prey ? BossStrike.Flat(prey.footPosition - characterBody.footPosition) : Vector3.zero;
        direction = to.sqrMagnitude > 0.01f ? to.normalized : Forward;
        // Enough to put his hand on them when they are anywhere they can be; a far
        // corner is somewhere to chase rather than pinned from here.
        length = Mathf.Clamp(to.magnitude + 6f, 10f, 41f);
        Face(characterBody.footPosition + direction); // the idle trail slows it while this runs
        origin = characterBody.footPosition + direction * 1.5f;
        Play("FourReach", 1.5f, 0.06f);
        Say(NarutoVoiceLines.FourGrunt);
        arm = Arm("HandR");
    }

    // Reach out over `length`, catch them as they pull away, hold over them, then
    // come back down the same way.
    float Out(float time)
    {
        if (time < 1f) return 1.5f;
        // The arm runs out at 120 units a second from 1 s, so a 41-unit reach takes about 0.34 s.
        float shown = Mathf.Min(length, (time - 1f) * NarutoBossValues.handSpeed);
        if (stopAt >= 0f) shown = Mathf.Min(shown, stopAt);
        float back = 1f + length / NarutoBossValues.handSpeed;
        // The full reach is done at back; the arm holds 0.3 s, then comes home over 0.3 s. With a
        // length of 26, back ≈ 1.22 s and the arm is home at about 1.82 s.
        float home = Mathf.Clamp01((time - back - 0.3f) / 0.3f);
        return Mathf.Lerp(shown, 1.5f, home);
    }

    public override void Update()
    {
        base.Update();
        if (!arm) return;
        arm.tip = origin + Vector3.up * 1.4f + direction * Out(age);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        Hold();
        // The reach starts at 1 s; the flag keeps the sound and pose from repeating.
        if (!thrown && fixedAge >= 1f)
        {
            thrown = true;
            Util.PlaySound(FourTailsSounds.handThrow, gameObject);
            Play("FourReachHold", 0.6f, 0.05f);
        }
        // Grabbing is checked on the server only. It stops once someone is caught or the arm has
        // gone its full length empty.
        if (NetworkServer.active && thrown && !caught && stopAt < 0f) Grab();
        // The move ends 0.1 s after the arm is back home.
        if (isAuthority && fixedAge >= 1f + length / NarutoBossValues.handSpeed + 0.7f)
            outer.SetNextStateToMain();
    }

    void Grab()
    {
        float now = Out(fixedAge);
        Vector3 fist = origin + direction * now;
        TeamIndex against = GetTeam();
        CharacterBody prey = null;
        foreach (var body in CharacterBody.readOnlyInstancesList)
        {
            // The first foe found in the instance list is taken; anyone else near the hand is left
            // alone.
            if (BossStrike.Foe(body, against) && BossStrike.InCircle(fist, catchRadius, body, 5f, 3f))
            {
                prey = body;
                break;
            }
        }
        if (!prey)
        {
            if (now >= length) stopAt = length; // nothing here: bring it back whole
            return;
        }
        caught = true;
        stopAt = now; // stop with them between the fingers

        // Throw them back out, away from the middle of the ring, or the way the hand
        // was reaching when they are off the floor.
        var arena = KizunaArena.current;
        Vector3 outward = arena != null && arena.OnFloor(prey.footPosition, 2f)
            ? BossStrike.Flat(prey.footPosition - arena.center) : direction;
        // Within one unit of the centre there is no usable direction, so they are sent the way the
        // hand reached.
        if (outward.sqrMagnitude <= 1f) outward = direction;

        // Toss them back out and up, burned as they go.
        BossStrike.Hit(characterBody, body => ReferenceEquals(body, prey),
            NarutoBossValues.handDamage,
            body => outward.normalized * NarutoBossValues.handThrow + Vector3.up * NarutoBossValues.handLift, Burning(DamageTypeCombo.GenericUtility),
            1f, null, FourTailsContent.clawHitEffect);
        if (FourTailsContent.grabSound)
            EffectManager.SimpleSoundEffect(FourTailsContent.grabSound.index,
                prey.corePosition, true);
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
