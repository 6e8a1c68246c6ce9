/*
 * Holds two melee states that configure a shared base attack by setting its fields before
 * base.OnEnter. FourArms is a three-step ground combo: swingIndex, clamped to 0–2, selects each
 * step's animation, hit window and timing from parallel tables. The third step is a finisher with
 * a forward-up launch, no push, and effects that sweep ahead as the hit window opens. FourAirArm
 * is an aerial claw that spreads a lunge over the opening of the swing and hovers while its chain
 * reports a strike. Hits are reported to that chain.
 */
using EntityStates;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Modules.BaseStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    //The basics: two swings, then a slam.
    public class FourArms : BaseMeleeAttack, IFormState
    {
        /// <summary>
        /// The three tables are indexed by step, so each one needs exactly three entries.
        /// </summary>
        private static readonly string[] states = new string[]
        {
            "FourClaw1",
            "FourClaw2",
            "FourClaw3"
        };

        /// <summary>
        /// Given as fractions of duration.
        /// </summary>
        private static readonly float[] hitStarts = new float[]
        {
            0.26f,
            0.20f,
            0.22f
        };

        private static readonly float[] hitEnds = new float[]
        {
            0.50f,
            0.60f,
            0.50f
        };

        /// <summary>
        /// Keeps the finisher's effects to a single burst.
        /// </summary>
        private bool struck;

        /// <summary>
        /// A swingIndex of 3 or more clamps to 2, which repeats the finisher.
        /// </summary>
        private int step => Mathf.Clamp(swingIndex, 0, 2);
        private bool finisher => step == 2;

        public override void OnEnter()
        {
            hitboxGroupName = "FourArmGroup";
            damageType = FourDamage.Burning(DamageTypeCombo.GenericPrimary);
            damageCoefficient = FourTailsStaticValues.armDamageCoefficients[step];
            procCoefficient = 1f;
            //No push from the slam - the knockback comes from the launch, which has to send it exactly the way it was going.
            pushForce = finisher ? 0f : 300f;
            bonusForce = Vector3.zero;
            baseDuration = FourTailsStaticValues.armDurations[step];

            attackStartPercentTime = hitStarts[step];
            attackEndPercentTime = hitEnds[step];
            earlyExitPercentTime = finisher ? 0.75f : 0.62f;
            hitStopDuration = finisher ? 0.07f : 0.04f;
            attackRecoil = finisher ? 1f : 0.5f;
            hitHopVelocity = 4f;

            swingSoundString = finisher ? FourTailsSounds.clawBigSwing : FourTailsSounds.clawSwing;
            hitSoundString = "";
            muzzleString = "SwingCenter";
            swingEffectPrefab = finisher ? null : FourTailsContent.swingEffect;
            hitEffectPrefab = FourTailsContent.clawHitEffect;
            impactSound = FourTailsContent.clawHitSound.index;
            playbackRateParam = "Roll.playbackRate";

            // The fields above must already be set when the base entry runs.
            base.OnEnter();
            StormVoice.Say(gameObject, NarutoVoiceLines.FourGrunt, finisher ? 1f : 0.35f, finisher);

            if (NetworkServer.active)
            {
                // Slows the character until the early-exit point. Example: a duration of 0.8 and a
                // share of 0.62 give 0.496 s.
                characterBody.AddTimedBuff(ShippudenBuffs.slowedBuff, duration * earlyExitPercentTime);
            }
        }

        protected override void PlayAttackAnimation()
        {
            PlayCrossfade("FullBody, Override", states[step], "Roll.playbackRate", duration, 0.06f);
        }

        protected override void ModifyOverlapAttack(OverlapAttack attack)
        {
            base.ModifyOverlapAttack(attack);
            if (finisher)
            {
                // Example: a forward of (0,0,1) becomes (0,0.3,1), which normalizes and scales to
                // about (0,259,862).
                attack.forceVector = (FourDamage.Forward(this, characterDirection) + (Vector3.up * 0.3f)).normalized * 900f;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            //The slam sweeps forward with its own shockwave, whether or not anything was in front of it.
            if (finisher && !struck && stopwatch >= duration * attackStartPercentTime)
            {
                Strike();
            }
        }

        /// <summary>
        /// Produces only the effect, sound and shake, on the authority. Damage comes from the
        /// overlap attack.
        /// </summary>
        private void Strike()
        {
            struck = true;
            if (!isAuthority)
            {
                return;
            }

            Vector3 point = characterBody.footPosition + (FourDamage.Forward(this, characterDirection) * FourTailsStaticValues.armSlamDistance) + (Vector3.up * 0.3f);
            EffectManager.SpawnEffect(FourTailsContent.slamEffect, new EffectData
            {
                origin = point,
                scale = 3f
            }, true);
            EffectManager.SimpleSoundEffect(FourTailsContent.slamSound.index, point, true);
            ShakeEmitter.CreateSimpleShakeEmitter(point, new Wave
            {
                amplitude = 2f,
                frequency = 25f,
                cycleOffset = 0f
            }, 0.25f, 20f, true);
        }
    }

    //A claw in the air with a lunge at its start - a hit keeps him up for the next one.
    public class FourAirArm : BaseMeleeAttack, IFormState
    {
        /// <summary>
        /// Total lunge displacement, which is zero when there is no lunge. Set only on the
        /// authority.
        /// </summary>
        private Vector3 lunge;
        private Components.AirChain chain;

        public override void OnEnter()
        {
            //The lunge is spread over the opening of the swing - setting fling speed once would lose the rest of the arc.
            if (isAuthority)
            {
                lunge = AirFollow.Lunge(characterBody, GetAimRay(), GetTeam(), range: 10f, angle: 25f, stop: 2f, max: 5f);
                chain = Components.AirChain.Get(gameObject);
            }

            hitboxGroupName = "FourAirGroup";
            damageType = FourDamage.Burning(DamageTypeCombo.GenericPrimary);
            damageCoefficient = FourTailsStaticValues.airArmDamageCoefficient;
            procCoefficient = 1f;
            pushForce = 250f;
            bonusForce = Vector3.zero;
            baseDuration = FourTailsStaticValues.airArmDuration;

            attackStartPercentTime = 0.20f;
            attackEndPercentTime = 0.68f;
            earlyExitPercentTime = 0.7f;
            hitStopDuration = 0.04f;
            attackRecoil = 0.4f;
            hitHopVelocity = 6f;

            swingSoundString = FourTailsSounds.clawSwing;
            hitSoundString = "";
            muzzleString = "SwingCenter";
            swingEffectPrefab = FourTailsContent.swingEffect;
            hitEffectPrefab = FourTailsContent.clawHitEffect;
            impactSound = FourTailsContent.clawHitSound.index;
            playbackRateParam = "Roll.playbackRate";

            base.OnEnter();
        }

        protected override void PlayAttackAnimation()
        {
            PlayCrossfade("FullBody, Override", "FourAirClaw", "Roll.playbackRate", duration, 0.06f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Proxies, grounded swings and hit pause all leave motion alone.
            if (!isAuthority || !characterMotor || characterMotor.isGrounded || inHitPause)
            {
                return;
            }

            // Each tick adds lunge × (step ÷ burst), so the whole lunge is applied by the time
            // burst ends. Example: a duration of 0.5 gives a burst of 0.15, or about 7.5 ticks of
            // 0.02 s.
            float burst = duration * 0.3f;
            bool lunging = lunge != Vector3.zero && stopwatch < burst;
            if (lunging)
            {
                characterMotor.rootMotion += lunge * (Time.fixedDeltaTime / burst);
            }
            //Hovers through the strike window - a hit connecting keeps the jump alive.
            else if (!chain || !chain.Striking(0.6f))
            {
                return;
            }

            Vector3 velocity = characterMotor.velocity;
            // Falling is stopped while lunging and limited to -2 while hovering.
            velocity.y = Mathf.Max(velocity.y, lunging ? 0f : -2f);
            characterMotor.velocity = velocity;
        }

        protected override void OnHitEnemyAuthority()
        {
            base.OnHitEnemyAuthority();
            if (chain)
            {
                chain.Struck();
            }
        }
    }
}
