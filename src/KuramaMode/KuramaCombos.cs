/*
 * Runs the form's primary attack. KuramaPrimary runs only on the authority: on the ground it hands
 * off to KuramaCombo, indexed by the skill's step. In the air it hands off to KuramaAirBlow,
 * indexed by a per-body AirChain hit counter. Both attack states fill in the base melee fields
 * from per-swing tables before calling base.OnEnter. They then add a lunge through root motion
 * during the windup. The air blow shares the AirChain with KuramaPrimary: KuramaPrimary reads and
 * increments the counter, and the blow reports hits with Struck and asks Striking whether to hold
 * the body's fall.
 */
using EntityStates;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Modules.BaseStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode
{
    public class KuramaPrimary : BaseSkillState, SteppedSkillDef.IStepSetter, IFormState
    {
        /// <summary>
        /// Set through SetStep and carried in OnSerialize/OnDeserialize, so every copy of this
        /// state sees the same ground-combo swing.
        /// </summary>
        public int step;

        public void SetStep(int i) => step = i;

        public override void OnEnter()
        {
            base.OnEnter();
            // Only the authority picks the follow-up state; any other instance just runs the base
            // entry.
            if (!base.isAuthority) return;
            if (base.isGrounded)
            {
                outer.SetNextState(new KuramaCombo { swingIndex = step });
                return;
            }
            AirChain chain = AirChain.Get(base.gameObject);
            outer.SetNextState(new KuramaAirBlow
            {
                swingIndex = chain.hits % 3
            });
            chain.hits++;
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(step);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            // Reads the single int in the same order OnSerialize writes it.
            step = reader.ReadInt32();
        }
    }

    public class KuramaCombo : BaseMeleeAttack, IFormState
    {
        /// <summary>
        /// The three tables are parallel and indexed by step. hitStarts and hitEnds are fractions
        /// of the attack duration; hitStarts also marks where the lunge ends.
        /// </summary>
        private static readonly string[] states = { "KcmCombo1", "KcmCombo2", "KcmCombo3", "KcmCombo4", "KcmCombo5" };
        private static readonly float[] hitStarts = { 0.42857143f, 0.5625f, 0.5f, 0.375f, 0.32142857f };
        private static readonly float[] hitEnds = { 0.64285713f, 0.75f, 0.71428573f, 0.8125f, 0.64285713f };
        private Vector3 lunge;

        /// <summary>
        /// Clamps swingIndex to 0..4 so an out-of-range step cannot index past the tables. For
        /// example, 7 becomes 4, which is the finisher.
        /// </summary>
        private int step => Mathf.Clamp(swingIndex, 0, states.Length - 1);
        private bool finisher => step == states.Length - 1;

        public override void OnEnter()
        {
            // Only the authority computes a lunge, so elsewhere it stays zero and FixedUpdate's
            // motion never runs. Zeroing y keeps the lunge horizontal.
            if (base.isAuthority) lunge = AirFollow.Lunge(base.characterBody, base.GetAimRay(), base.GetTeam(), KuramaStaticValues.comboLungeRange, KuramaStaticValues.comboLungeAngle, KuramaStaticValues.comboLungeStop, KuramaStaticValues.comboLungeMax);
            lunge.y = 0f;
            // The finisher (step 4) uses a different hitbox group, no push force, a later early
            // exit, a longer hit stop and a stronger recoil.
            hitboxGroupName = finisher ? "FourArmGroup" : "UzumakiWideGroup";
            damageType = DamageTypeCombo.GenericPrimary;
            damageCoefficient = KuramaStaticValues.comboDamageCoefficients[step];
            procCoefficient = 1f;
            pushForce = finisher ? 0f : 250f;
            bonusForce = Vector3.zero;
            baseDuration = KuramaStaticValues.comboDurations[step];
            attackStartPercentTime = hitStarts[step];
            attackEndPercentTime = hitEnds[step];
            earlyExitPercentTime = finisher ? 0.75f : 0.6f;
            hitStopDuration = finisher ? 0.07f : 0.035f;
            attackRecoil = finisher ? 1f : 0.4f;
            hitHopVelocity = 4f;
            swingSoundString = ShippudenSounds.comboSwing;
            hitSoundString = "";
            muzzleString = "SwingCenter";
            swingEffectPrefab = ShippudenAssets.swingEffect;
            hitEffectPrefab = ShippudenAssets.hitSparkEffect;
            impactSound = finisher ? ShippudenAssets.comboFinisherHitSoundEvent.index : ShippudenAssets.comboHitSoundEvent.index;
            playbackRateParam = "Roll.playbackRate";
            base.OnEnter();
            StormVoice.Say(base.gameObject, finisher ? NarutoVoiceLines.KuramaFinisher : NarutoVoiceLines.Grunt, finisher ? 1f : 0.3f, finisher);
        }

        protected override void PlayAttackAnimation() => base.PlayCrossfade("FullBody, Override", states[step], "Roll.playbackRate", duration, 0.05f);

        protected override void ModifyOverlapAttack(OverlapAttack attack)
        {
            base.ModifyOverlapAttack(attack);
            // The finisher's force is forward plus 0.35 up, normalized and scaled to 1000, so
            // targets are thrown up and away.
            if (finisher) attack.forceVector = (FourDamage.Forward(this, base.characterDirection) + Vector3.up * 0.35f).normalized * 1000f;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // No root motion is added without a motor or during hit pause.
            if (!base.isAuthority || !base.characterMotor || inHitPause) return;
            float lungeEnd = duration * attackStartPercentTime;
            // Each tick adds fixedDeltaTime/lungeEnd of the lunge, so the full lunge is applied
            // before the hit. For example, with duration 0.7 and start 0.5, lungeEnd is 0.35 s; at
            // a 0.02 s tick each step adds about 1/17.5 of the lunge.
            if (lunge != Vector3.zero && stopwatch < lungeEnd) base.characterMotor.rootMotion += lunge * (Time.fixedDeltaTime / lungeEnd);
        }
    }

    public class KuramaAirBlow : BaseMeleeAttack, IFormState
    {
        private static readonly string[] states = { "KcmAir1", "KcmAir2", "KcmAir3" };
        private static readonly float[] hitStarts = { 0.25f, 0.33333334f, 0.35714287f };
        private static readonly float[] hitEnds = { 0.5f, 0.8333333f, 0.5714286f };
        private Vector3 lunge;
        private AirChain chain;

        public override void OnEnter()
        {
            if (base.isAuthority)
            {
                lunge = AirFollow.Lunge(base.characterBody, base.GetAimRay(), base.GetTeam(), 10f, 25f, 2f, 5f);
                // The chain is fetched only on the authority, so Struck and the Striking check
                // only act there.
                chain = AirChain.Get(base.gameObject);
            }
            int line = Mathf.Clamp(swingIndex, 0, states.Length - 1);
            hitboxGroupName = "FourAirGroup";
            damageType = DamageTypeCombo.GenericPrimary;
            damageCoefficient = KuramaStaticValues.airDamageCoefficient;
            procCoefficient = 1f;
            pushForce = 200f;
            bonusForce = Vector3.zero;
            baseDuration = KuramaStaticValues.airDurations[line];
            attackStartPercentTime = hitStarts[line];
            attackEndPercentTime = hitEnds[line];
            // Early exit comes 0.1 after the hit window ends, capped at 0.85. For example, blow 1
            // gives 0.833 + 0.1, which is capped to 0.85.
            earlyExitPercentTime = Mathf.Min(0.85f, hitEnds[line] + 0.1f);
            hitStopDuration = 0.035f;
            attackRecoil = 0.4f;
            hitHopVelocity = 6f;
            swingSoundString = ShippudenSounds.comboSwing;
            hitSoundString = "";
            muzzleString = "SwingCenter";
            swingEffectPrefab = ShippudenAssets.swingEffect;
            hitEffectPrefab = ShippudenAssets.hitSparkEffect;
            impactSound = ShippudenAssets.comboHitSoundEvent.index;
            playbackRateParam = "Roll.playbackRate";
            base.OnEnter();
            // The third blow (index 2) gets its own voice line at a higher chance; the others use
            // a grunt.
            if (line == 2) StormVoice.Say(base.gameObject, NarutoVoiceLines.KuramaAir, 0.6f, false);
            else StormVoice.Say(base.gameObject, NarutoVoiceLines.Grunt, 0.25f, false);
        }

        protected override void PlayAttackAnimation() => base.PlayCrossfade("FullBody, Override", states[Mathf.Clamp(swingIndex, 0, states.Length - 1)], "Roll.playbackRate", duration, 0.05f);

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The lunge and hover run only while airborne, so landing mid-blow ends them.
            if (!base.isAuthority || !base.characterMotor || base.characterMotor.isGrounded || inHitPause) return;
            // The air lunge uses the first 30% of the duration rather than the hit start.
            float lungeEnd = duration * 0.3f;
            bool lunging = lunge != Vector3.zero && stopwatch < lungeEnd;
            if (lunging)
            {
                base.characterMotor.rootMotion += lunge * (Time.fixedDeltaTime / lungeEnd);
            }
            else if (!chain || !chain.Striking(0.6f))
            {
                return;
            }
            Vector3 v = base.characterMotor.velocity;
            // Vertical speed is floored at 0 while lunging and at -2 afterwards, giving a slow
            // drift down during a chain.
            v.y = Mathf.Max(v.y, lunging ? 0f : -2f);
            base.characterMotor.velocity = v;
        }

        protected override void OnHitEnemyAuthority()
        {
            base.OnHitEnemyAuthority();
            // Reports each hit to the chain so later blows keep the hover active.
            if (chain) chain.Struck();
        }
    }
}
