/*
 * Runs the roar as a rooted, timed skill state. It holds the character still and, on the server,
 * gives it invincibility for roarDuration. It fires one shockwave each time fixedAge passes a
 * fraction of that duration listed in roarWaveTimes. Every peer running the state plays the
 * effects and sounds, only the authority shakes the camera, and only the server deals damage. The
 * airborne flag is chosen on the authority and serialized, so other peers play the same animation
 * and place the rings at the same height.
 */
using EntityStates;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    //Chakra Roar: an invincible roar, three burning shockwaves, the last one pushing back.
    public class ChakraRoar : BaseSkillState, IFormState
    {
        /// <summary>
        /// Effect scale of the extra burst that only the final wave spawns.
        /// </summary>
        private const float lastBurstSize = 6f;

        private bool air;
        /// <summary>
        /// Number of waves already fired; it is also the index of the next threshold in
        /// roarWaveTimes.
        /// </summary>
        private int waves;

        private bool done
        {
            // With three wave times, this becomes true once waves reaches 3.
            get { return waves >= FourTailsStaticValues.roarWaveTimes.Length; }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            if (isAuthority)
            {
                // Only the authority decides this; other peers receive it through OnDeserialize.
                air = !isGrounded;
                SkillCancel.CancelCombo(gameObject);
            }

            PlayCrossfade("FullBody, Override", air ? "FourAirRoar" : "FourRoar", "Roll.playbackRate", 1f, 0.05f);
            Util.PlaySound("Play_beetle_queen_spawn", gameObject);
            Modules.StormVoice.Say(gameObject, NarutoVoiceLines.FourRoar, 1f, true);

            if (NetworkServer.active)
            {
                // The buff lasts roarDuration, which is 1 second here, so invincibility covers the
                // whole roar.
                characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, FourTailsStaticValues.roarDuration);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (isAuthority && characterMotor)
            {
                // Both the input direction and the velocity are zeroed every tick, which roots the
                // character in place, even mid-air.
                characterMotor.moveDirection = Vector3.zero;
                characterMotor.velocity = Vector3.zero;
            }

            // A while loop rather than an if, so a long tick that crosses several thresholds fires
            // each pending wave in order. For example, if fixedAge jumps from 0.3 to 0.6, the
            // waves at 0.34 and 0.59 both fire. Because waves is incremented first, done is
            // already true when the third wave is fired, which marks it as the last.
            while (!done && fixedAge >= FourTailsStaticValues.roarDuration * FourTailsStaticValues.roarWaveTimes[waves])
            {
                waves++;
                RoarWave(done);
            }

            // Before every wave has fired, only the full duration ends the state; after that, a
            // cancel request may end it early.
            if (isAuthority && (fixedAge >= FourTailsStaticValues.roarDuration || (done && SkillCancel.Requested(skillLocator, inputBank, true))))
            {
                outer.SetNextStateToMain();
            }
        }

        //Each wave: a ring at the feet (at the body when airborne), a burst on the last one, and the blast itself.
        private void RoarWave(bool last)
        {
            // The blast and the shake are centred on the body core, while the ring effects use the
            // feet on the ground.
            Vector3 spot = characterBody.corePosition;
            Vector3 origin = air ? spot : characterBody.footPosition;
            float damage = FourTailsStaticValues.roarDamageCoefficient * damageStat;
            float radius = FourTailsStaticValues.roarRadius;

            if (FourTailsContent.roarRingEffect)
            {
                EffectManager.SpawnEffect(FourTailsContent.roarRingEffect, new EffectData { origin = origin, scale = radius }, false);
            }
            if (last && FourTailsContent.burstEffect)
            {
                EffectManager.SpawnEffect(FourTailsContent.burstEffect, new EffectData { origin = origin, scale = lastBurstSize }, false);
            }
            Util.PlaySound("Play_moonBrother_phaseJump_shockwave_single", gameObject);
            if (isAuthority)
            {
                // The final wave shakes harder (amplitude 3 against 2), and the shake reaches 2.5
                // times the blast radius.
                ShakeEmitter.CreateSimpleShakeEmitter(spot, new Wave { amplitude = last ? 3f : 2f, frequency = 22f, cycleOffset = 0f }, 0.3f, radius * 2.5f, true);
            }

            // Everything above runs on every peer; the damage below runs only on the server.
            if (!NetworkServer.active)
            {
                return;
            }

            new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = spot,
                radius = radius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = damage,
                baseForce = last ? FourTailsStaticValues.roarLastForce : 0f,
                bonusForce = last ? Vector3.up * 600f : Vector3.zero,
                crit = RollCrit(),
                damageType = FourDamage.Burning(DamageTypeCombo.GenericSpecial),
                procCoefficient = FourTailsStaticValues.roarProcCoefficient
            }.Fire();
        }

        public override void OnExit()
        {
            if (isAuthority && characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // The state resists interruption by anything below PrioritySkill until all waves are
            // out.
            return done ? InterruptPriority.Any : InterruptPriority.PrioritySkill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // The write order must match the read order in OnDeserialize.
            writer.Write(air);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            air = reader.ReadBoolean();
        }
    }
}
