/*
 * Runs one of two air swings, chosen by hit, on top of BaseMeleeAttack. On entry the authority
 * works out a single lunge offset toward the enemy closest to the aim and fetches the body's
 * AirChain. FixedUpdate spreads that lunge over the first 30% of the swing and limits falling,
 * while the chain reports it is striking. Each hit landed on authority is reported back to the
 * chain. The hit index is sent over the network, so remote copies play the same clip and timings.
 * A non-clone's second swing also spawns a scenic clone that runs at the same playback rate.
 */
using EntityStates;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Modules.BaseStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using RoR2;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;

// Air Uzumaki one and two, timed to the authored clips. The swing lunges toward an enemy ahead within reach, and
// while the air chain is striking the fall is held back to a slow speed.
public class AirUzumaki : BaseMeleeAttack
{
    /// <summary>
    /// states, hitStarts and hitEnds are all indexed by hit, so each must keep exactly two entries.
    /// Starts and ends are fractions of duration.
    /// </summary>
    private static readonly string[] states = ["AirUzumaki1", "AirUzumaki2"];
    private static readonly float[] hitStarts = [.2f, .06f];
    private static readonly float[] hitEnds = [.45f, .35f];

    /// <summary>
    /// Set by whoever creates the state. It is clamped to 0..1 on entry, so an out-of-range value
    /// plays the nearest swing instead of overrunning the tables.
    /// </summary>
    public int hit;

    /// <summary>
    /// Stays zero when no target was found or on a non-authority copy, and FixedUpdate treats zero
    /// as no leap.
    /// </summary>
    private Vector3 lunge;
    /// <summary>
    /// Only fetched on authority, so it is null elsewhere.
    /// </summary>
    private AirChain chain;

    public override void OnEnter()
    {
        // The clamp must come before any table lookup below.
        hit = Mathf.Clamp(hit, 0, 1);
        if (isAuthority)
        {
            // Reach 10 m within 25 degrees of the aim. The offset stops 2 m short of the target
            // and is at most 5 m long.
            lunge = AirFollow.Lunge(characterBody, GetAimRay(), GetTeam(), 10f, 25f, 2f, 5f);
            chain = AirChain.Get(gameObject);
        }
        var clone = ShadowClones.IsClone(characterBody);
        hitboxGroupName = "UzumakiWideGroup";
        damageType = DamageTypeCombo.GenericPrimary;
        damageCoefficient = clone ? 1.2f : 1.5f;
        procCoefficient = 1;
        pushForce = 250;
        bonusForce = Vector3.zero;
        // Fields are filled before base.OnEnter, which sets up the attack and duration from them;
        // duration is used after it.
        baseDuration = ShippudenStaticValues.airComboDurations[hit];
        attackStartPercentTime = hitStarts[hit];
        attackEndPercentTime = hitEnds[hit];
        earlyExitPercentTime = .65f;
        hitStopDuration = .04f;
        attackRecoil = .4f;
        hitHopVelocity = 6;
        swingSoundString = ShippudenSounds.comboSwing;
        hitSoundString = "";
        muzzleString = "SwingCenter";
        swingEffectPrefab = null;
        hitEffectPrefab = ShippudenAssets.hitSparkEffect;
        impactSound = ShippudenAssets.comboHitSoundEvent.index;
        playbackRateParam = "Roll.playbackRate";
        base.OnEnter();

        StormVoice.Say(gameObject, NarutoVoiceLines.Grunt, .25f, false);
        // Only the second swing of a non-clone spawns the scenic clone.
        if (hit != 1 || clone) return;
        // This is the clip speed needed to fit the clip into duration. For example, a 0.9 s clip
        // over a 0.6 s duration gives a rate of 1.5. The clone clip's length is divided by the
        // same rate, so the clone runs in step with this swing.
        var clipRate = ShippudenAnimator.ClipLength(states[hit]) / duration;
        ScenicClone.Spawn(GetModelTransform(), "AirUzumaki2Clone",
            ShippudenAnimator.ClipLength("AirUzumaki2Clone") / clipRate, clipRate, 0f);
    }

    protected override void PlayAttackAnimation()
    {
        var into = ShippudenAnimator.Resolve(animator, "FullBody, Override", states[hit], "BufferEmpty");
        PlayCrossfade("FullBody, Override", into, "Roll.playbackRate", duration, .06f);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (!isAuthority || !characterMotor || characterMotor.isGrounded || inHitPause) return;
        // Each fixed step adds lunge × dt / until, so the steps add up to the whole lunge by
        // until. For example, duration 0.5 gives until 0.15; with a 5 m lunge and dt 0.02, that is
        // about 0.67 m per step.
        var until = duration * .3f;
        var leaping = lunge != Vector3.zero && stopwatch < until;
        if (leaping)
            characterMotor.rootMotion += lunge * (Time.fixedDeltaTime / until);
        else if (!chain || !chain.Striking(.6f))
            return;
        var fall = characterMotor.velocity;
        // Vertical speed is floored at 0 while leaping, so there is no drop. Otherwise it is
        // floored at -2 for a slow fall. Upward speed is left as it is.
        fall.y = Mathf.Max(fall.y, leaping ? 0 : -2f);
        characterMotor.velocity = fall;
    }

    protected override void OnHitEnemyAuthority()
    {
        base.OnHitEnemyAuthority();
        if (chain) chain.Struck();
    }

    public override void OnSerialize(NetworkWriter writer)
    {
        base.OnSerialize(writer);
        // Read back in OnDeserialize in the same order after the base data.
        writer.Write(hit);
    }

    public override void OnDeserialize(NetworkReader reader)
    {
        base.OnDeserialize(reader);
        hit = reader.ReadInt32();
    }
}

internal static class AirFollow
{
    /// <summary>
    /// Searches enemy teams with line of sight, sorted by angle, and takes the first result, which
    /// is the one nearest the aim. For example, a target 8 m away with stop 2 and max 5 gives
    /// clamp(6, 0, 5) = 5 m toward it. A target 1.5 m away gives clamp(-0.5) = 0, which is a zero
    /// vector.
    /// </summary>
    public static Vector3 Lunge(CharacterBody body, Ray aim, TeamIndex team, float range, float angle, float stop, float max)
    {
        if (!body) return Vector3.zero;
        var search = new BullseyeSearch
        {
            teamMaskFilter = TeamMask.GetEnemyTeams(team),
            filterByLoS = true,
            searchOrigin = aim.origin,
            searchDirection = aim.direction,
            sortMode = BullseyeSearch.SortMode.Angle,
            maxDistanceFilter = range,
            maxAngleFilter = angle
        };
        search.RefreshCandidates();
        // The caster's own object is dropped from the candidates.
        search.FilterOutGameObject(body.gameObject);
        var target = search.GetResults().FirstOrDefault();
        if (!target) return Vector3.zero;
        var toward = target.transform.position - body.corePosition;
        var away = toward.magnitude;
        // The guard avoids dividing by a near-zero distance.
        return away < .01f ? Vector3.zero : toward / away * Mathf.Clamp(away - stop, 0, max);
    }
}
