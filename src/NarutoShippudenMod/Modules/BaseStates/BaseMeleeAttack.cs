using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Modules.BaseStates
{
    /// <summary>
    /// One melee swing. A subclass sets the fields below in OnEnter before calling the base. The
    /// swing lasts baseDuration / attack speed; between the start and end fractions of it, the
    /// overlap attack on the model's hitboxGroupName hits what is inside. A hit pauses the swing
    /// for hitStopDuration (the animation holds still, the body stops) and hops the body up if it
    /// is airborne. From earlyExitPercentTime on, the next skill may cut in; at the end the
    /// machine goes back to its main state.
    /// </summary>
    public abstract class BaseMeleeAttack : BaseSkillState, SteppedSkillDef.IStepSetter
    {
        /// <summary>The swing's place in its combo, set by the skill's step.</summary>
        public int swingIndex;

        protected string hitboxGroupName = "SwordGroup";
        protected DamageTypeCombo damageType = DamageTypeCombo.GenericPrimary;
        protected float damageCoefficient = 3f;
        protected float procCoefficient = 1f;
        protected float pushForce = 300f;
        protected Vector3 bonusForce = Vector3.zero;
        protected float baseDuration = 1f;

        protected float attackStartPercentTime = 0.2f;
        protected float attackEndPercentTime = 0.4f;
        protected float earlyExitPercentTime = 0.4f;

        protected float hitStopDuration = 0.012f;
        protected float attackRecoil = 0.75f;
        protected float hitHopVelocity = 4f;

        protected string swingSoundString = "";
        protected string hitSoundString = "";
        protected string muzzleString = "SwingCenter";
        protected string playbackRateParam = "Slash.playbackRate";
        protected GameObject swingEffectPrefab;
        protected GameObject hitEffectPrefab;
        protected NetworkSoundEventIndex impactSound = NetworkSoundEventIndex.Invalid;

        protected float duration;
        /// <summary>Time into the swing; it stands still while the swing is paused by a hit.</summary>
        protected float stopwatch;
        protected bool inHitPause;
        protected Animator animator;

        private OverlapAttack attack;
        private bool hasFired;
        private bool hasHopped;
        private float hitPauseTimer;
        private Vector3 storedVelocity;
        private float storedPlaybackRate;

        public void SetStep(int i)
        {
            swingIndex = i;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            animator = GetModelAnimator();
            StartAimMode(0.5f + duration, false);

            PlayAttackAnimation();

            attack = new OverlapAttack
            {
                damageType = damageType,
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                damage = damageCoefficient * damageStat,
                procCoefficient = procCoefficient,
                hitEffectPrefab = hitEffectPrefab,
                forceVector = bonusForce,
                pushAwayForce = pushForce,
                hitBoxGroup = FindHitBoxGroup(hitboxGroupName),
                isCrit = RollCrit(),
                impactSound = impactSound
            };
            ModifyOverlapAttack(attack);
        }

        /// <summary>The swing's animation; duration and playbackRateParam are set by then.</summary>
        protected abstract void PlayAttackAnimation();

        /// <summary>Changes to the attack before it fires (e.g. a launch instead of a push).</summary>
        protected virtual void ModifyOverlapAttack(OverlapAttack overlapAttack)
        {
        }

        /// <summary>The attack hit something (on the authority, once per frame that it hits).</summary>
        protected virtual void OnHitEnemyAuthority()
        {
            Util.PlaySound(hitSoundString, gameObject);

            if (!hasHopped)
            {
                if (characterMotor && !characterMotor.isGrounded && hitHopVelocity > 0f)
                {
                    Hop();
                }
                hasHopped = true;
            }

            ApplyHitStop();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            hitPauseTimer -= Time.fixedDeltaTime;
            if (inHitPause && hitPauseTimer <= 0f)
            {
                RemoveHitStop();
            }

            if (inHitPause)
            {
                if (characterMotor)
                {
                    characterMotor.velocity = Vector3.zero;
                }
            }
            else
            {
                stopwatch += Time.fixedDeltaTime;
            }

            // A window shorter than a frame still fires once.
            bool started = stopwatch >= duration * attackStartPercentTime;
            bool ended = stopwatch >= duration * attackEndPercentTime;
            if (started && (!ended || !hasFired))
            {
                if (!hasFired)
                {
                    EnterAttack();
                }
                FireAttack();
            }

            if (stopwatch >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            if (inHitPause)
            {
                RemoveHitStop();
            }
            base.OnExit();
        }

        /// <summary>
        /// Skill until the early exit, then anything. A swing still waiting to begin (its duration
        /// not set yet) can't be cut in on either.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return duration > 0f && stopwatch >= duration * earlyExitPercentTime ? InterruptPriority.Any : InterruptPriority.Skill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(swingIndex);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            swingIndex = reader.ReadInt32();
        }

        // The moment the window opens: the swing's sound, its effect and the camera's kick.
        private void EnterAttack()
        {
            hasFired = true;
            Util.PlayAttackSpeedSound(swingSoundString, gameObject, attackSpeedStat);
            PlaySwingEffect();
            if (isAuthority)
            {
                AddRecoil(-1f * attackRecoil, -2f * attackRecoil, -0.5f * attackRecoil, 0.5f * attackRecoil);
            }
        }

        private void FireAttack()
        {
            if (isAuthority && attack.Fire())
            {
                OnHitEnemyAuthority();
            }
        }

        // At the muzzle child when the model has one, else at the model itself.
        private void PlaySwingEffect()
        {
            if (!swingEffectPrefab)
            {
                return;
            }
            Transform muzzle = FindModelChild(muzzleString);
            if (!muzzle)
            {
                muzzle = GetModelTransform();
            }
            if (!muzzle)
            {
                return;
            }
            EffectManager.SpawnEffect(swingEffectPrefab, new EffectData
            {
                origin = muzzle.position,
                rotation = muzzle.rotation,
                rootObject = gameObject
            }, false);
        }

        private void Hop()
        {
            if (characterMotor.Motor)
            {
                characterMotor.Motor.ForceUnground();
            }
            Vector3 velocity = characterMotor.velocity;
            velocity.y = Mathf.Max(velocity.y, hitHopVelocity);
            characterMotor.velocity = velocity;
        }

        private void ApplyHitStop()
        {
            if (inHitPause || hitStopDuration <= 0f)
            {
                return;
            }
            storedVelocity = characterMotor ? characterMotor.velocity : Vector3.zero;
            if (animator)
            {
                storedPlaybackRate = animator.GetFloat(playbackRateParam);
                animator.SetFloat(playbackRateParam, 0f);
            }
            hitPauseTimer = hitStopDuration / attackSpeedStat;
            inHitPause = true;
        }

        private void RemoveHitStop()
        {
            if (characterMotor)
            {
                characterMotor.velocity = storedVelocity;
            }
            if (animator)
            {
                animator.SetFloat(playbackRateParam, storedPlaybackRate);
            }
            inHitPause = false;
        }
    }
}
