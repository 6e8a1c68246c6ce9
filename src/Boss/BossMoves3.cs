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
/// Starts a run of leaps: straight onto the person named, or up onto a station
/// first; with no station to go to, straight onto whoever he picks.
/// </summary>
public class BossFoxLeaps : FourState
{
    /// <summary>A particular person for a named claw attack, or nobody.</summary>
    public GameObject chase;

    public override void OnEnter()
    {
        base.OnEnter();
        // Only the authority picks the next state; other peers follow it.
        if (!isAuthority) return;
        if (chase)
        {
            // A named chase goes straight in with no stations to visit afterward, and marks its
            // own landing.
            outer.SetNextState(BossFoxJump.Onto(characterBody, chase, characterBody.footPosition, 0, -1, true));
            return;
        }
        int stand = BossFoxJump.PickStation(characterBody.footPosition, -1);
        if (stand < 0)
        {
            var prey = Prey(null);
            if (prey)
                outer.SetNextState(BossFoxJump.Onto(characterBody, prey.gameObject,
                    characterBody.footPosition, 0, -1, true));
            else
                outer.SetNextStateToMain();
            return;
        }
        // Starting with a count of one gives two rounds of station then dive before he rests.
        outer.SetNextState(BossFoxJump.Up(characterBody, stand, 1));
    }

    public override InterruptPriority GetMinimumInterruptPriority()
    {
        return InterruptPriority.Death;
    }

    public override void OnSerialize(NetworkWriter writer)
    {
        base.OnSerialize(writer);
        writer.Write(chase);
    }

    public override void OnDeserialize(NetworkReader reader)
    {
        base.OnDeserialize(reader);
        chase = reader.ReadGameObject();
    }

}

/// <summary>One leap: up onto a station, or onto a person when <see cref="onto"/> is set.</summary>
public class BossFoxJump : FourState
{
    /// <summary>Where it comes down.</summary>
    public Vector3 destination;
    public float flight;
    public float height;
    /// <summary>Lands on a person and burns the ground down.</summary>
    public bool onto;
    /// <summary>Marks where it will land; off when the roar before it already has.</summary>
    public bool warn;
    /// <summary>Which of two fall poses this one uses, picked once so both peers agree.</summary>
    public bool fallB;
    /// <summary>How many more stations he will take before going in on someone.</summary>
    public int visitsLeft;
    public int station = -1;

    private KizunaLeap leap;
    private bool landed;
    private float landedAt;

    /// <summary>Straight up onto a station.</summary>
    internal static BossFoxJump Up(CharacterBody body, int station, int visitsLeft)
    {
        // The station index must point into the current arena's stations.
        Vector3 to = BossVfx.Ground(KizunaArena.current.Stations[station], 6f, 30f);
        return new BossFoxJump
        {
            destination = to,
            flight = Flight(body.footPosition, to),
            height = 22f,
            visitsLeft = visitsLeft,
            station = station
        };
    }

    /// <summary>Onto a person, landing where they stand.</summary>
    internal static BossFoxJump Onto(CharacterBody body, GameObject prey, Vector3 from, int visitsLeft,
        int station, bool warn)
    {
        var them = prey ? prey.GetComponent<CharacterBody>() : null;
        // With no body to land on, he comes down where he already stands.
        Vector3 to = them ? BossVfx.Ground(them.footPosition, 3f, 60f) : body.footPosition;
        return new BossFoxJump
        {
            target = prey,
            destination = to,
            flight = Flight(from, to),
            height = 18f,
            onto = true,
            warn = warn,
            fallB = UnityEngine.Random.value < 0.5f,
            visitsLeft = visitsLeft,
            station = station
        };
    }

    /// <summary>Time in the air: quick over a short hop, but never so little he cannot be seen going.</summary>
    internal static float Flight(Vector3 from, Vector3 to)
    {
        // 45 units gives 0.5, which is raised to 1.1 s; 135 units gives 1.5 s; anything past 180
        // is capped at 2 s.
        return Mathf.Clamp((to - from).magnitude / NarutoBossValues.foxSpeed, NarutoBossValues.foxMinFlight, NarutoBossValues.foxMaxFlight);
    }

    /// <summary>A station to go to: the nearest stand to here or close enough to matter, any but his current one.</summary>
    internal static int PickStation(Vector3 from, int except)
    {
        var arena = KizunaArena.current;
        var stands = arena != null ? arena.Stations : new Vector3[0];
        if (stands.Length == 0) return -1;
        float nearest = Mathf.Infinity;
        // The excepted station still counts toward the nearest distance.
        foreach (var stand in stands) nearest = Mathf.Min(nearest, (stand - from).magnitude);
        var candidates = new List<int>();
        for (int i = 0; i < stands.Length; i++)
        {
            if (i == except) continue;
            // Any station within 40 of the nearest is a choice. If the nearest is 10 away,
            // stations up to 50 away qualify.
            if ((stands[i] - from).magnitude <= nearest + NarutoBossValues.foxStationSlack) candidates.Add(i);
        }
        // This happens only when the excepted station is the only one. Returning it lets Next see
        // there is nowhere else to go.
        if (candidates.Count == 0) return except < 0 ? -1 : except;
        return candidates[UnityEngine.Random.Range(0, candidates.Count)];
    }

    public override void OnEnter()
    {
        base.OnEnter();
        Vector3 from = characterBody.footPosition;
        leap = KizunaLeap.Plan(from, onto ? Short(from, destination) : destination,
            NarutoBossValues.foxSpeed, flight, flight, height);
        Face(destination);
        if (onto)
            Play(fallB ? "BossFourFallB" : "BossFourFallA", flight, 0.05f, "FourDiveFall");
        else
        {
            Play("BossFourLeap", flight, 0.05f, "FourLeapStart");
            Say(NarutoVoiceLines.FourLeap);
        }
        Util.PlaySound("Play_acrid_shift_jump", gameObject);
        if (isAuthority && characterMotor) characterMotor.Motor.ForceUnground(0.2f);
        // The 12-unit mark matches the 12-unit circle that is hurt on landing.
        if (warn && NetworkServer.active)
            BossVfx.Warn(BossVfx.Shape.Circle, destination, Vector3.forward,
                12f, flight, BossVfx.red, 0f, target, Mathf.Min(NarutoBossValues.foxWarning, flight * 0.6f));
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (landed)
        {
            Hold();
            // He stays on the ground 0.5 s after landing on a person and 0.3 s after landing on a
            // station.
            if (isAuthority && fixedAge - landedAt >= (onto ? 0.5f : 0.3f))
                Next();
            return;
        }
        // Onto a person: follow them while there is still time to turn, then put
        // his feet on the arc.
        if (onto && isAuthority && fixedAge < flight - 1.3f)
        {
            var prey = TargetBody;
            if (prey && prey.healthComponent && prey.healthComponent.alive)
            {
                destination = BossVfx.Ground(prey.footPosition, 3f, 60f);
                leap.Retarget(Short(leap.From, destination));
            }
        }
        // He lands on the first tick at or past the full flight time.
        float t = Mathf.Clamp01(fixedAge / flight);
        PlaceFeet(leap.At(t));
        if (t >= 1f) Land();
    }

    void Land()
    {
        landed = true;
        landedAt = fixedAge;
        Vector3 at = leap.To;
        PlaceFeet(at);
        Play("FourLand", 0.45f, 0.05f);
        if (!onto)
        {
            Util.PlaySound(ShippudenSounds.diveKickLand, gameObject);
            if (NetworkServer.active && ShippudenAssets.impactEffect)
                EffectManager.SpawnEffect(ShippudenAssets.impactEffect, new EffectData
                {
                    origin = at,
                    scale = 5f
                }, true);
            return;
        }
        // Onto a person: the ground around where he comes down burns.
        Util.PlaySound(FourTailsSounds.craterLand, gameObject);
        // The sound plays everywhere; the damage and the effects below come only from the server.
        if (!NetworkServer.active) return;
        BossStrike.Hit(characterBody,
            body => BossStrike.InCircle(at, NarutoBossValues.foxRadius, body, 8f, 5f),
            NarutoBossValues.foxDamage,
            BossStrike.Away(at, NarutoBossValues.foxForce, 700f),
            Burning(DamageTypeCombo.GenericUtility), 1f, null, null);
        if (FourTailsContent.explosionEffect)
            EffectManager.SpawnEffect(FourTailsContent.explosionEffect, new EffectData
            {
                origin = at,
                scale = 6f * 1.2f
            }, true);
        if (FourTailsContent.craterEffect)
            EffectManager.SpawnEffect(FourTailsContent.craterEffect, new EffectData
            {
                origin = at,
                scale = 7f * 1.2f
            }, true);
        BossStrike.PuddleRun.Begin(characterBody, at, 6f);
        BossStrike.WaveRun.Begin(characterBody, at);
        BossStrike.Shake(at, 3.5f, 0.5f, 90f);
    }

    void Next()
    {
        if (!onto)
        {
            // On a station: roar and mark whoever he goes in on next.
            outer.SetNextState(new BossFoxRoar { visitsLeft = visitsLeft, station = station, target = target });
            return;
        }
        // On to another station while visits are left; once the count is up, or
        // there is nowhere else to be, he rests.
        int again = visitsLeft > 0 ? PickStation(characterBody.footPosition, station) : -1;
        // PickStation hands back the current station when there is no other, and that counts as
        // nowhere to go.
        if (again >= 0 && again != station)
        {
            outer.SetNextState(Up(characterBody, again, visitsLeft - 1));
            return;
        }
        outer.SetNextState(new BossRest { duration = NarutoBossValues.foxRest, target = target });
    }

    public override void OnExit()
    {
        Release(0.15f);
        base.OnExit();
    }

    public override InterruptPriority GetMinimumInterruptPriority()
    {
        return InterruptPriority.Death;
    }

    /// <summary>
    /// These must be written in the same order OnDeserialize reads them back.
    /// </summary>
    public override void OnSerialize(NetworkWriter writer)
    {
        base.OnSerialize(writer);
        writer.Write(destination);
        writer.Write(flight);
        writer.Write(height);
        writer.Write(onto);
        writer.Write(warn);
        writer.Write(fallB);
        writer.Write(visitsLeft);
        writer.Write(station);
    }

    public override void OnDeserialize(NetworkReader reader)
    {
        base.OnDeserialize(reader);
        destination = reader.ReadVector3();
        flight = reader.ReadSingle();
        height = reader.ReadSingle();
        onto = reader.ReadBoolean();
        warn = reader.ReadBoolean();
        fallB = reader.ReadBoolean();
        visitsLeft = reader.ReadInt32();
        station = reader.ReadInt32();
    }
}

/// <summary>Out of a jump and on a station, roaring while the target is picked.</summary>
public class BossFoxRoar : FourState
{
    public int visitsLeft;
    public int station;
    private GameObject prey;

    public override void OnEnter()
    {
        base.OnEnter();
        Face(FloorCenter); // the idle trail will take it from here
        Play("FourRoar", 0.8f, 0.08f);
        Say(NarutoVoiceLines.FourRoar, important: true);
        Util.PlaySound(FourTailsSounds.roar, gameObject);
        if (!NetworkServer.active) return;
        var body = Prey(target);
        prey = body ? body.gameObject : null;
        Vector3 at = body ? BossVfx.Ground(body.footPosition, 3f, 60f) : FloorCenter;
        Face(at);
        float flight = BossFoxJump.Flight(characterBody.footPosition, at);
        // The mark lasts through the roar plus the flight, so it stays until he lands. The jump
        // that follows gets warn false and draws no second mark.
        BossVfx.Warn(BossVfx.Shape.Circle, at, Vector3.forward, 12f, 0.8f + flight,
            BossVfx.red, 0f, prey, NarutoBossValues.foxWarning);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        Hold();
        // The leap follows after 0.8 s of roar.
        if (isAuthority && fixedAge >= NarutoBossValues.foxRoar)
            outer.SetNextState(BossFoxJump.Onto(characterBody, prey, characterBody.footPosition,
                visitsLeft, station, false));
    }

    public override InterruptPriority GetMinimumInterruptPriority()
    {
        return InterruptPriority.Death;
    }

    public override void OnSerialize(NetworkWriter writer)
    {
        base.OnSerialize(writer);
        writer.Write(visitsLeft);
        writer.Write(station);
    }

    public override void OnDeserialize(NetworkReader reader)
    {
        base.OnDeserialize(reader);
        visitsLeft = reader.ReadInt32();
        station = reader.ReadInt32();
    }
}
