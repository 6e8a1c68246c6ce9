using UnityEngine;
using RoR2.Projectile;
using EntityStates;
using RoR2;
using RoR2.Orbs;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Modules.BaseStates;
using UnityEngine.Networking;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Survivors.NarutoShippuden.Bonds;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates
{
    // One blow of the grounded uzumaki combo, step 0..3. Each step plays its
    // clip and moves the body along the clip's recorded root path. From the
    // second step a scenic clone swings alongside and strikes on its own; the
    // fourth, the finisher, ends by summoning a real clone where it stood.
    // Shadow clones run the same chain on their own takes.
    public class UzumakiCombo : BaseMeleeAttack
    {
        const float summonPercent = 0.7f;

        // How fast the clip plays: its length over the state's duration.
        float clipRate;

        // How far into the take the root motion has been applied.
        float rootTime;

        bool isClone;

        // The scenic clone's own strike.
        OverlapAttack cloneAttack;
        bool cloneStruck;

        ScenicClone stayingClone;
        bool summoned;
        bool clonesOrdered;
        bool frogKumite;
        bool rippled;

        /// <summary>
        /// Clamped, so every table below is read within 0..3.
        /// </summary>
        int step => Mathf.Clamp(swingIndex, 0, 3);

        // The finisher is the player's alone.
        bool finisher => step == 3 && !isClone;

        public override void OnEnter()
        {
            // A clone runs its own take of each blow.
            isClone = ShadowClones.IsClone(characterBody);

            // A clone in the frog kumite bond swings with the kumite hitbox.
            frogKumite = isClone && NetworkServer.active &&
                NarutoKizuna.FrogKumite(characterBody);

            // The player's opening blow uses the narrow hitbox; the rest the
            // wide one.
            hitboxGroupName = frogKumite ? "UzumakiFrogGroup" :
                step == 0 && !isClone ? "UzumakiGroup" : "UzumakiWideGroup";

            damageType = DamageTypeCombo.GenericPrimary;
            damageCoefficient = isClone ? 1.2f : finisher ? 3.2f : 1.5f;
            procCoefficient = 1f;
            pushForce = finisher ? 0f : 300f;
            bonusForce = Vector3.zero;
            // Index 3 of the clone duration table is the clone's fourth blow, which is no
            // finisher.
            baseDuration = isClone ? ShippudenStaticValues.cloneComboDurations[step] :
                ShippudenStaticValues.comboDurations[step];
            attackStartPercentTime = isClone ? cloneHitStarts[step] : hitStarts[step];
            attackEndPercentTime = isClone ? cloneHitEnds[step] : hitEnds[step];

            // The finisher holds through its pause and throw; the rest chain
            // early.
            earlyExitPercentTime = finisher ? 0.8f :
                isClone ? Mathf.Min(0.9f, cloneHitEnds[step] + 0.1f) : 0.65f;

            hitStopDuration = finisher ? 0.08f : 0.04f;
            attackRecoil = finisher ? 1f : 0.4f;
            hitHopVelocity = 4f;

            swingSoundString = ShippudenSounds.comboSwing;
            hitSoundString = "";
            muzzleString = "SwingCenter";
            swingEffectPrefab = null;
            hitEffectPrefab = ShippudenAssets.hitSparkEffect;
            impactSound = (finisher ? ShippudenAssets.comboFinisherHitSoundEvent : ShippudenAssets.comboHitSoundEvent).index;

            playbackRateParam = "Roll.playbackRate";

            base.OnEnter();

            // Example: a 1.2 s clip over a 0.8 s duration plays at 1.5x; root motion and the
            // scenic clones use the same rate.
            clipRate = ShippudenAnimator.ClipLength(isClone ? cloneBlows[step] : states[step]) / duration;
            // Must begin where FixedUpdate's progress begins, or the first tick's delta jumps.
            rootTime = isClone ? cloneTakeStarts[step] : 0f;  // a copy's chain reads the blow past its entrance
            // The finisher calls its line; every other swing grunts.
            if (finisher) StormVoice.Say(gameObject, NarutoVoiceLines.Finisher, 0.6f, true);
            else StormVoice.Say(gameObject, NarutoVoiceLines.Grunt, 0.3f, false);

            // Slowed for the swing.
            if (NetworkServer.active)
            {
                // The slow lasts until the early exit, not the whole duration.
                characterBody.AddTimedBuff(ShippudenBuffs.slowedBuff,
                    duration * earlyExitPercentTime);
            }

            // The player's blows from the second on bring a scenic clone
            // swinging beside him; the finisher adds a second one and keeps the
            // first to stand in for the clone summoned at the end. The scenic
            // clone's own strike is fired from FixedUpdate.
            string cloneState = cloneStates[step];
            if (cloneState != null && !isClone)
            {
                Transform model = GetModelTransform();
                ScenicClone clone = ScenicClone.Spawn(
                    model, cloneState,
                    ShippudenAnimator.ClipLength(cloneState) / clipRate,
                    clipRate);

                if (finisher)
                {
                    ScenicClone.Spawn(model, "Uzumaki4Clone2",
                        ShippudenAnimator.ClipLength("Uzumaki4Clone2") / clipRate,
                        clipRate);
                    stayingClone = clone;
                }

                // Only the authority builds the strike, so the hit is resolved on one machine.
                if (isAuthority)
                {
                    cloneAttack = new OverlapAttack
                    {
                        damageType = damageType,
                        attacker = gameObject,
                        inflictor = gameObject,
                        teamIndex = GetTeam(),
                        damage = 0.8f * damageStat,
                        procCoefficient = 1f,
                        hitEffectPrefab = hitEffectPrefab,
                        pushAwayForce = 300f,
                        hitBoxGroup = FindHitBoxGroup("UzumakiWideGroup"),
                        isCrit = RollCrit(),
                        impactSound = ShippudenAssets.comboHitSoundEvent.index,
                    };
                }
            }
        }

        protected override void PlayAttackAnimation()
        {
            // A clone plays its own blow; the player the step's.
            string blow = ShadowClones.IsClone(characterBody) ? cloneBlows[step]
                : states[step];
            string state = ShippudenAnimator.Resolve(animator, "FullBody, Override", blow, "BufferEmpty");
            PlayCrossfade("FullBody, Override", state, "Roll.playbackRate",
                duration, 0.06f);
        }

        // The finisher launches its victim forward and up.
        protected override void ModifyOverlapAttack(OverlapAttack attack)
        {
            base.ModifyOverlapAttack(attack);

            if (!finisher) return;

            Vector3 forward = characterDirection
                ? characterDirection.forward : transform.forward;
            // Forward and up, normalised and then scaled to 800.
            attack.forceVector = (forward + Vector3.up * 0.35f).normalized * 800f;
        }

        protected override void OnHitEnemyAuthority()
        {
            base.OnHitEnemyAuthority();

            // The bond's ripple goes off once per swing.
            if (frogKumite && !rippled)
            {
                rippled = true;
                NarutoKizuna.FrogRipple(characterBody);
            }

            if (finisher)
                // The finisher shakes the screen.
                ShakeEmitter.CreateSimpleShakeEmitter(characterBody.corePosition,
                    new Wave { amplitude = 2f, frequency = 25f, cycleOffset = 0f }, 0.25f, 20f, true);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // At its summon point the finisher brings in its clone.
            if (finisher && !summoned && stopwatch >= duration * summonPercent)
                StayClone();

            // Once the finisher's strike begins, the clones are ordered in.
            if (finisher && !clonesOrdered && NetworkServer.active &&
                stopwatch >= duration * attackStartPercentTime)
            {
                clonesOrdered = true;
                ShadowClones.OrderFinisher(characterBody);
            }

            // Root motion: the body travels where the take's root did, laid
            // along the facing; a clone's take starts partway in.
            if (isAuthority && characterMotor && !inHitPause)
            {
                // Progress is in take seconds: the clone's offset plus elapsed time times clip
                // rate.
                float progress = (isClone ? cloneTakeStarts[step] : 0f)
                    + stopwatch * clipRate;
                Vector3 forward = characterDirection
                    ? characterDirection.forward : transform.forward;
                // rootTime is the previous sample, so each tick adds only its own slice.
                characterMotor.rootMotion += StormRootMotion.Delta(
                    isClone ? cloneTakes[step] : takes[step], rootTime, progress, forward);
                rootTime = progress;

                if (cloneAttack != null && !cloneStruck &&
                    stopwatch >= duration * cloneHits[step])
                {
                    cloneStruck = true;
                    cloneAttack.Fire();

                    // The finisher's clone strikes twice.
                    if (finisher)
                    {
                        // Clears the hit list so the second fire can strike the same targets.
                        cloneAttack.ResetIgnoredHealthComponents();
                        cloneAttack.Fire();
                    }
                }
            }
        }

        public override void OnExit()
        {
            // A state stood down before its summon still gets its clone.
            if (finisher && !summoned && stopwatch >= duration * attackStartPercentTime)
                StayClone();

            base.OnExit();
        }

        // The finisher's clone: the scenic stand-in vanishes and, on the
        // server, a real clone is summoned where it stood.
        void StayClone()
        {
            // Set first, so both FixedUpdate and OnExit summon only once.
            summoned = true;

            Vector3 forward = characterDirection
                ? characterDirection.forward : transform.forward;
            forward.y = 0f;
            // A flat or empty facing falls back to world forward.
            forward = forward.sqrMagnitude > 0.01f ? forward.normalized : Vector3.forward;

            // Where the stand-in stood, or else ahead and to the right.
            Vector3 at = stayingClone
                ? stayingClone.BodyPosition
                : characterBody.corePosition + forward * 1.6f
                    + Vector3.Cross(Vector3.up, forward) * 0.7f;

            if (stayingClone) stayingClone.Vanish(true);

            // Only the server summons, and only while the finisher's slot is free.
            if (NetworkServer.active && !isClone &&
                ShadowClones.TakeFinisherSlot(characterBody))
                ShadowClones.Summon(characterBody,
                    ShadowClones.OnGround(at, 2f, 8f),
                    Quaternion.LookRotation(forward), false);
        }

        static readonly string[] states = { "Uzumaki1", "Uzumaki2", "Uzumaki3", "Uzumaki4" };
        static readonly string[] takes = { "cmb00", "cmb01", "cmb02", "cmb09" };
        static readonly string[] cloneStates = { null, "Uzumaki2Clone", "Uzumaki3Clone", "Uzumaki4Clone1" };
        static readonly float[] hitStarts = { 0.06f, 0.25f, 0.27f, 0.33f };
        static readonly float[] hitEnds = { 0.32f, 0.5f, 0.62f, 0.5f };
        static readonly string[] cloneBlows = { "CloneCombo1", "CloneCombo2", "CloneCombo3", "CloneCombo4" };
        static readonly string[] cloneTakes = { "cmb10", "cmb11", "cmb06", "cmb12" };
        static readonly float[] cloneTakeStarts = { 2f / 30f, 10f / 30f, 4f / 30f, 0f };
        static readonly float[] cloneHitStarts = { 0.3f, 0.35f, 0.3f, 0.25f };
        static readonly float[] cloneHitEnds = { 0.6f, 0.75f, 0.65f, 0.56f };
        /// <summary>
        /// Fraction of the duration at which the scenic clone strikes; step 0 has no scenic clone.
        /// </summary>
        static readonly float[] cloneHits = { 0f, 0.82f, 0.85f, 0.45f };
    }
}
