/*
 * Each swing fills BaseMeleeAttack from tables indexed by step, using a separate set for shadow
 * clones. FixedUpdate then adds root motion by sampling the swing's take between the previous and
 * current clip time. For the owner, steps 1 to 3 spawn scenic clones and build an authority-only
 * OverlapAttack that fires once, at a set fraction of duration; on the finisher it fires twice. On
 * the server, the finisher orders the existing clones at its hit start. At 70% of duration, or on
 * exit once the hit has started, the staying scenic clone is removed and a real clone is summoned
 * at its position. Clones in frog kumite use their own hitbox and trigger a ripple on their first
 * hit.
 */
using EntityStates;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Modules.BaseStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Bonds;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using RoR2;
using RoR2.Navigation;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;

// Uzumaki one to four, timed to the authored clips and moved along their root paths. From the second swing on,
// scenic clones play beside the take and strike once with their own attack; the finisher launches, and near its
// end leaves a real clone where the scenic one stood.
public class UzumakiCombo : BaseMeleeAttack
{
    /// <summary>
    /// Every table here is indexed by step 0..3, so each must keep four entries.
    /// </summary>
    private static readonly string[] states = ["Uzumaki1", "Uzumaki2", "Uzumaki3", "Uzumaki4"];
    private static readonly string[] takes = ["cmb00", "cmb01", "cmb02", "cmb09"];
    /// <summary>
    /// Null means the first swing spawns no scenic clone.
    /// </summary>
    private static readonly string[] cloneStates = [null, "Uzumaki2Clone", "Uzumaki3Clone", "Uzumaki4Clone1"];
    private static readonly float[] hitStarts = [.06f, .25f, .27f, .33f];
    private static readonly float[] hitEnds = [.32f, .50f, .62f, .50f];
    // A clone's own blows and root-motion takes, each take entered at its start time.
    private static readonly string[] cloneBlows = ["CloneCombo1", "CloneCombo2", "CloneCombo3", "CloneCombo4"];
    private static readonly string[] cloneTakes = ["cmb10", "cmb11", "cmb06", "cmb12"];
    /// <summary>
    /// These are times in seconds at 30 fps; for example, 2/30 is frame 2 of the take.
    /// </summary>
    private static readonly float[] cloneTakeStarts = [2f / 30f, 10f / 30f, 4f / 30f, 0];
    private static readonly float[] cloneHitStarts = [.3f, .35f, .3f, .25f];
    private static readonly float[] cloneHitEnds = [.6f, .75f, .65f, .56f];
    /// <summary>
    /// The fraction of duration at which the scenic clone's attack fires. The step 0 value goes
    /// unused, because that swing builds no attack.
    /// </summary>
    private static readonly float[] cloneHits = [0, .82f, .85f, .45f];
    /// <summary>
    /// The same value is also used in StayClone as the 0.7 m sideways offset of the fallback
    /// position.
    /// </summary>
    private const float summonPercent = .7f;

    /// <summary>
    /// Clip seconds per state second, which converts stopwatch into take time.
    /// </summary>
    private float clipRate;
    /// <summary>
    /// The last take time sampled. Each step moves by the Delta from here to the new time.
    /// </summary>
    private float rootTime;
    private bool isClone;
    private OverlapAttack cloneAttack;
    private bool cloneStruck;
    private ScenicClone stayingClone;
    private bool summoned;
    private bool clonesOrdered;
    private bool frogKumite;
    private bool rippled;

    /// <summary>
    /// Clamped so any swingIndex maps to a valid table entry.
    /// </summary>
    private int step => Mathf.Clamp(swingIndex, 0, 3);
    /// <summary>
    /// A clone's fourth swing counts as a normal swing, not a finisher.
    /// </summary>
    private bool finisher => step == 3 && !isClone;
    
    public override void OnEnter()
    {
        isClone = Clones.ShadowClones.IsClone(characterBody);
        // Decided only on the server, so frog kumite is never active on other copies.
        frogKumite = isClone && NetworkServer.active && NarutoKizuna.FrogKumite(characterBody);
        // Frog kumite takes priority. Next, the owner's first swing uses the narrow group;
        // everything else uses the wide one.
        hitboxGroupName = frogKumite ? "UzumakiFrogGroup" : step == 0 && !isClone ? "UzumakiGroup" : "UzumakiWideGroup";
        damageType = DamageTypeCombo.GenericPrimary;
        damageCoefficient = isClone
            ? 1.2f
            : finisher
                ? 3.2f
                : 1.5f;
        procCoefficient = 1;
        pushForce = finisher ? 0 : 300f;
        bonusForce = Vector3.zero;
        baseDuration = isClone ? ShippudenStaticValues.cloneComboDurations[step] : ShippudenStaticValues.comboDurations[step];
        attackStartPercentTime = isClone ? cloneHitStarts[step] : hitStarts[step];
        attackEndPercentTime = isClone ? cloneHitEnds[step] : hitEnds[step];
        // A clone leaves 0.1 after its hit ends, capped at 0.9. For example, step 1 gives 0.75 +
        // 0.1 = 0.85.
        earlyExitPercentTime = finisher ? .8f : isClone ? Mathf.Min(.9f, cloneHitEnds[step] + .1f) : .65f;
        hitStopDuration = finisher ? .08f : .04f;
        attackRecoil = finisher ? 1f : .4f;
        hitHopVelocity = 4f;
        swingSoundString = ShippudenSounds.comboSwing;
        hitSoundString = "";
        muzzleString = "SwingCenter";
        swingEffectPrefab = null;
        hitEffectPrefab = ShippudenAssets.hitSparkEffect;
        impactSound = (finisher ? ShippudenAssets.comboFinisherHitSoundEvent : ShippudenAssets.comboHitSoundEvent).index;
        playbackRateParam = "Roll.playbackRate";
        base.OnEnter();

        // For example, a 1.2 s clip over a 0.8 s duration gives a rate of 1.5.
        clipRate = ShippudenAnimator.ClipLength(isClone ? cloneBlows[step] : states[step]) / duration;
        rootTime = isClone ? cloneTakeStarts[step] : 0;
        StormVoice.Say(gameObject, finisher ? NarutoVoiceLines.Finisher : NarutoVoiceLines.Grunt,
            finisher ? .6f : .3f, finisher);
        // The slow lasts until the early-exit point.
        if (NetworkServer.active) characterBody.AddTimedBuff(ShippudenBuffs.slowedBuff, duration * earlyExitPercentTime);

        var copy = cloneStates[step];
        if (copy == null || isClone) return;
        var model = GetModelTransform();
        // Dividing by clipRate makes the scenic clone end when this swing does.
        var clone = ScenicClone.Spawn(model, copy, ShippudenAnimator.ClipLength(copy) / clipRate, clipRate, 0f);
        if (finisher)
        {
            ScenicClone.Spawn(model, "Uzumaki4Clone2", ShippudenAnimator.ClipLength("Uzumaki4Clone2") / clipRate, clipRate, 0f);
            // Only the finisher's first scenic clone is kept, to be swapped for a real clone
            // later.
            stayingClone = clone;
        }
        if (isAuthority)
        {
            // Deals 0.8 × damage. Crit is rolled once here, and both finisher fires share the
            // result.
            cloneAttack = new OverlapAttack
            {
                damageType = damageType,
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                damage = 0.8f * damageStat,
                procCoefficient = 1,
                hitEffectPrefab = hitEffectPrefab,
                pushAwayForce = 300,
                hitBoxGroup = FindHitBoxGroup("UzumakiWideGroup"),
                isCrit = RollCrit(),
                impactSound = ShippudenAssets.comboHitSoundEvent.index
            };
        }
    }

    protected override void PlayAttackAnimation()
    {
        var blow = Clones.ShadowClones.IsClone(characterBody) ? cloneBlows[step] : states[step];
        var into = ShippudenAnimator.Resolve(animator, "FullBody, Override", blow, "BufferEmpty");
        PlayCrossfade("FullBody, Override", into, "Roll.playbackRate", duration, .06f);
    }

    protected override void ModifyOverlapAttack(OverlapAttack attack)
    {
        base.ModifyOverlapAttack(attack);
        if (!finisher) return;
        var facing = characterDirection ? characterDirection.forward : transform.forward;
        // For example, facing (0, 0, 1) gives (0, 0.35, 1) normalized, about (0, 0.33, 0.94). At
        // 800 force, that is roughly 264 up and 755 forward.
        attack.forceVector = (facing + Vector3.up * .35f).normalized * 800f;
    }

    protected override void OnHitEnemyAuthority()
    {
        base.OnHitEnemyAuthority();
        // rippled limits the ripple to one per swing.
        if (frogKumite && !rippled)
        {
            rippled = true;
            NarutoKizuna.FrogRipple(characterBody);
        }
        if (!finisher) return;
        ShakeEmitter.CreateSimpleShakeEmitter(characterBody.corePosition,
            new Wave { amplitude = 2f, frequency = 25f, cycleOffset = 0 }, .25f, 20f, true);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        // Runs on every copy, so the scenic clone vanishes everywhere. The real summon inside
        // StayClone is server-only.
        if (finisher && !summoned && stopwatch >= duration * summonPercent) StayClone();
        if (finisher && !clonesOrdered && NetworkServer.active && stopwatch >= duration * attackStartPercentTime)
        {
            clonesOrdered = true;
            Clones.ShadowClones.OrderFinisher(characterBody);
        }
        if (!isAuthority || !characterMotor || inHitPause) return;
        // Clones start from their take's start time, consistent with rootTime on entry.
        var to = (isClone ? cloneTakeStarts[step] : 0) + stopwatch * clipRate;
        var facing = characterDirection ? characterDirection.forward : transform.forward;
        // The per-step deltas add up to the take's path from its start to the current time.
        characterMotor.rootMotion += StormRootMotion.Delta(isClone ? cloneTakes[step] : takes[step], rootTime, to, facing);
        rootTime = to;
        // Fires once when the threshold passes. For example, step 1 with a 1.0 s duration fires at
        // 0.82 s.
        if (cloneAttack != null && !cloneStruck && stopwatch >= duration * cloneHits[step])
        {
            cloneStruck = true;
            cloneAttack.Fire();
            if (finisher)
            {
                // Clearing the ignore list lets the second fire hit the same enemies again.
                cloneAttack.ResetIgnoredHealthComponents();
                cloneAttack.Fire();
            }
        }
    }

    public override void OnExit()
    {
        // If the swing is cut short after its hit started but before 70%, the clone is still left
        // behind.
        if (finisher && !summoned && stopwatch >= duration * attackStartPercentTime) StayClone();
        base.OnExit();
    }

    private void StayClone()
    {
        summoned = true;
        var facing = characterDirection ? characterDirection.forward : transform.forward;
        facing.y = 0;
        facing = facing.sqrMagnitude > .01f ? facing.normalized : Vector3.forward;
        var site = stayingClone
            ? stayingClone.BodyPosition
            : characterBody.corePosition + facing * 1.6f + Vector3.Cross(Vector3.up, facing) * summonPercent;
        if (stayingClone) stayingClone.Vanish(true);
        // A real clone is summoned only on the server, only by the owner, and only when
        // TakeFinisherSlot returns true.
        if (!NetworkServer.active || isClone || !Clones.ShadowClones.TakeFinisherSlot(characterBody)) return;
        Clones.ShadowClones.Summon(characterBody, Clones.ShadowClones.OnGround(site, 2f, 8f), Quaternion.LookRotation(facing), false);
    }
}
