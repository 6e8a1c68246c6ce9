/*
 * Dives forward and mostly down, then slams where it lands. The authority fixes the direction on
 * entry and holds the character up through a short windup. After that it drives the motor along
 * the direction at diveSpeed until ground, an enemy or the time limit ends the dive, and then Land
 * fires the blast. Other peers play only the landing, once they see the character grounded. After
 * landing, landAge times the recovery.
 */
using EntityStates;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    //Dives forward and down, slamming where it lands.
    public class FourDive : BaseSkillState, IFormState
    {
        /// <summary>
        /// Recovery after landing before the state returns to main on its own.
        /// </summary>
        private const float landDuration = 0.4f;
        /// <summary>
        /// Earliest point after landing at which a cancel request may end the state.
        /// </summary>
        private const float minimumRecover = 0.12f;
        /// <summary>
        /// How close an enemy must be to end the dive early.
        /// </summary>
        private const float contactRadius = 1.8f;
        /// <summary>
        /// Length of the windup before falling begins.
        /// </summary>
        private const float startDuration = 0.15f;

        /// <summary>
        /// Set on the authority and serialized to other peers.
        /// </summary>
        private Vector3 direction;
        private bool falling;
        private bool landed;
        /// <summary>
        /// Counts from the landing, separately from fixedAge.
        /// </summary>
        private float landAge;

        public override void OnEnter()
        {
            base.OnEnter();

            if (isAuthority)
            {
                // The forward weight of 0.4 keeps the dive heading mostly downward, at a ratio of
                // 0.4 forward to 1 down before normalizing.
                direction = (FourDamage.Forward(this, characterDirection) * 0.4f + Vector3.down).normalized;
                SkillCancel.CancelCombo(gameObject);
            }

            PlayCrossfade("FullBody, Override", "FourDiveStart", "Roll.playbackRate", startDuration, 0.05f);
            Util.PlaySound(FourTailsSounds.clawBigSwing, gameObject);

            LaunchFlight.Begin(characterBody, true);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (landed)
            {
                landAge += Time.fixedDeltaTime;
                // Both clauses require authority, because && binds tighter than ||.
                if (isAuthority && landAge >= landDuration || isAuthority && landAge >= minimumRecover && SkillCancel.Requested(skillLocator, inputBank, true))
                {
                    outer.SetNextStateToMain();
                }
                return;
            }

            // The switch to falling is timed on every peer, so the animation changes everywhere.
            if (!falling && fixedAge >= startDuration)
            {
                falling = true;
                PlayCrossfade("FullBody, Override", "FourDiveFall", 0.05f);
            }

            bool grounded = characterMotor && characterMotor.isGrounded;

            //Other clients only play the landing once they see him grounded.
            if (!isAuthority)
            {
                if (falling && grounded)
                {
                    LandVisuals();
                }
                return;
            }

            if (!characterMotor)
            {
                return;
            }

            if (!falling)
            {
                //Holds him up during the windup, so he launches from the spot instead of sinking first.
                characterMotor.velocity = Vector3.up * 1.5f;
                return;
            }

            // Overwritten each tick, so the dive keeps a constant speed.
            characterMotor.velocity = direction * FourTailsStaticValues.diveSpeed;

            // Falling starts at 0.15 s, and ground only counts after 0.2 s, so a dive that starts
            // on the ground does not land at once.
            if (grounded && fixedAge > 0.2f || FourDamage.TouchesEnemy(characterBody, contactRadius) || fixedAge > FourTailsStaticValues.diveMaxDuration)
            {
                Land();
            }
        }

        /// <summary>
        /// Called only from the authority path. It stops the motor and fires the blast at the feet.
        /// </summary>
        private void Land()
        {
            Vector3 point = characterBody.footPosition;
            characterMotor.velocity = Vector3.zero;

            new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = point,
                radius = FourTailsStaticValues.diveRadius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = FourTailsStaticValues.diveDamageCoefficient * damageStat,
                baseForce = 900f,
                bonusForce = Vector3.up * 500f,
                crit = RollCrit(),
                damageType = FourDamage.Burning(DamageTypeCombo.GenericPrimary),
                procCoefficient = 1f
            }.Fire();

            EffectManager.SpawnEffect(FourTailsContent.slamEffect, new EffectData
            {
                origin = point,
                scale = FourTailsStaticValues.diveRadius
            }, true);
            EffectManager.SimpleSoundEffect(FourTailsContent.slamSound.index, point, true);
            ShakeEmitter.CreateSimpleShakeEmitter(point, new Wave
            {
                amplitude = 2.5f,
                frequency = 25f,
                cycleOffset = 0f
            }, 0.3f, 25f, true);

            LandVisuals();
        }

        /// <summary>
        /// Both the authority's Land and the peers' grounded check end up here. The landed flag
        /// lets the landing play only once, and it switches FixedUpdate into recovery.
        /// </summary>
        private void LandVisuals()
        {
            if (landed)
            {
                return;
            }

            landed = true;
            PlayCrossfade("FullBody, Override", "Land", "Roll.playbackRate", 0.8f, 0.04f);
        }

        public override void OnExit()
        {
            if (!landed)
            {
                // Clears the animation if the dive was interrupted before landing.
                PlayCrossfade("FullBody, Override", "BufferEmpty", startDuration);
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return landed ? InterruptPriority.Any : InterruptPriority.PrioritySkill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(direction);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            direction = reader.ReadVector3();
        }
    }
}
