/*
 * Runs a three-stage skill state: a short lift, a dive along a fixed down-and-forward line, then a
 * landing pause. The authority instance picks the dive direction at entry, overwrites motor
 * velocity each tick, decides when the dive ends and fires the landing blast. The direction
 * travels to other instances through OnSerialize and OnDeserialize. Non-authority instances only
 * switch the dive and landing animations, and they land when their own motor reports ground. Once
 * landed, FixedUpdate stops touching movement and only counts landAge until the state returns to
 * main.
 */
using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Modules; using NarutoShippudenMod;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.Networking;
using UnityEngine;
using UnityEngine.Networking;
using RoR2.Projectile;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates
{
    //A short hop, then a fast drop forward and down. The fall ends on the ground, on
    //contact with an enemy, or after a time limit, and the landing hits everything around it.
    public class DiveKick : BaseSkillState
    {
        private const float startDuration = 0.15f;   //the hop before the drop
        private const float landDuration = 0.4f;
        private const float minimumRecover = 0.15f;   //a floor, not a wall — animation cancels are welcome
        private const float contactRadius = 1.8f;    //an enemy under-foot, before the ground arrives

        /// <summary>
        /// Set only on the authority in OnEnter and carried to other instances by OnSerialize and
        /// OnDeserialize.
        /// </summary>
        private Vector3 direction;    //down and a little forward, unit
        private bool diving;
        private bool landed;
        /// <summary>
        /// Seconds since landing, counted apart from fixedAge because fixedAge also includes the
        /// lift and the dive.
        /// </summary>
        private float landAge;

        public override void OnEnter()
        {
            base.OnEnter();
            if (isAuthority)
            {
                Vector3 forward = characterDirection ? characterDirection.forward : transform.forward;
                forward.y = 0f;
                // Flattened facing plus a 0.45 forward lean: facing (0,0,1) gives (0,-1,0.45),
                // normalized to about (0,-0.91,0.41). At 38 m/s that drops about 34.7 m/s and
                // moves about 15.6 m/s forward. If the facing is vertical, the flattened vector is
                // zero and the dive goes straight down.
                direction = (forward.normalized * 0.45f + Vector3.down).normalized;
                SkillCancel.CancelCombo(gameObject);
            }
            PlayCrossfade("FullBody, Override", "DiveKickStart", "Roll.playbackRate", startDuration, 0.05f);
            Util.PlaySound(ShippudenSounds.comboSwing, gameObject);
            StormVoice.Say(gameObject, NarutoVoiceLines.DiveKick, 1f, true);
            LaunchFlight.Begin(characterBody, true);
            StartAimMode(1f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (landed)
            {
                landAge += Time.fixedDeltaTime;
                // Only the authority ends the state. It leaves at landDuration, or earlier once
                // minimumRecover has passed and a cancel is requested.
                if (isAuthority && (landAge >= landDuration || (landAge >= minimumRecover && SkillCancel.Requested(skillLocator, inputBank, true))))
                    outer.SetNextStateToMain();
                // Returning here keeps the landed state out of the dive logic, so Land runs only
                // once.
                return;
            }
            // Every instance switches into the dive at startDuration, whatever its network role.
            if (!diving && fixedAge >= startDuration)
            {
                diving = true;
                PlayCrossfade("FullBody, Override", "DiveKickFall", 0.05f);   //the dive visual starts on time, not when the ground arrives
            }
            bool grounded = characterMotor && characterMotor.isGrounded;
            if (!isAuthority)
            {
                // Other instances can't see the authority's landing decision, so they land on
                // their own ground contact. The guard in LandVisuals stops this from replaying
                // every tick.
                if (diving && grounded) LandVisuals();
                return;
            }
            if (!characterMotor) return;
            if (!diving)
            {
                characterMotor.velocity = Vector3.up * 1.5f;   //a little lift before the drop
                return;
            }
            // Velocity is overwritten every tick, so gravity and input can't bend the line.
            characterMotor.velocity = direction * 38f;
            // The ground check waits until 0.2 s, which is 0.05 s into the dive, so ground contact
            // left from the lift doesn't end it at once. The 2.5 s limit ends a dive that never
            // meets ground or an enemy.
            if ((grounded && fixedAge > 0.2f) || TouchesEnemy() || fixedAge > 2.5f) Land();
        }

        //Any live enemy within reach of the feet.
        private bool TouchesEnemy()
        {
            TeamIndex team = GetTeam();
            // Checks precise entity colliders around the feet, triggers included. The first
            // qualifying hurt box ends the search.
            foreach (Collider hit in Physics.OverlapSphere(characterBody.footPosition, contactRadius, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
            {
                HurtBox h = hit.GetComponent<HurtBox>();
                // Skips dead targets, the caster's own health component, and anything
                // FriendlyFireManager rejects for this team.
                if (h && h.healthComponent && h.healthComponent.alive
                    && h.healthComponent != healthComponent
                    && FriendlyFireManager.ShouldDirectHitProceed(h.healthComponent, team)) return true;
            }
            return false;
        }

        private void Land()
        {
            // Land is reached only from the authority path, so the blast, effect, sound and shake
            // come from the owning instance.
            Vector3 spot = characterBody.footPosition;
            characterMotor.velocity = Vector3.zero;

            BlastAttack landingHit = new BlastAttack();
            landingHit.attacker = gameObject; landingHit.inflictor = gameObject;
            landingHit.teamIndex = GetTeam(); landingHit.attackerFiltering = AttackerFiltering.NeverHitSelf;
            landingHit.position = spot;
            landingHit.radius = 5f;
            // With no falloff, everything within 5 m takes the full 3× damage, 800 outward force
            // and 400 upward.
            landingHit.falloffModel = BlastAttack.FalloffModel.None;
            landingHit.baseDamage = 3f * damageStat;
            landingHit.baseForce = 800f;
            landingHit.bonusForce = Vector3.up * 400f;
            landingHit.crit = RollCrit();
            landingHit.damageType = DamageTypeCombo.GenericPrimary;
            landingHit.procCoefficient = 1f;
            landingHit.Fire();
            EffectManager.SpawnEffect(ShippudenAssets.impactEffect, new EffectData {
                origin = spot, scale = 5f
            }, true);
            EffectManager.SimpleSoundEffect(ShippudenAssets.diveKickLandSoundEvent.index, spot, true);
            ShakeEmitter.CreateSimpleShakeEmitter(spot, new Wave { amplitude = 2.5f, frequency = 25f, cycleOffset = 0f }, 0.3f, 25f, true);

            LandVisuals();
        }

        private void LandVisuals()
        {
            // Both Land and the non-authority ground check call this. The flag plays the landing
            // clip once and switches FixedUpdate to the recovery branch.
            if (landed) return;
            landed = true;
            PlayCrossfade("FullBody, Override", "DiveKickLand", "Roll.playbackRate", 0.8f, 0.04f);
        }

        public override void OnExit()
        {
            if (!landed)
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.15f);   //never landed: don't leave the fall clip holding the whole body
            base.OnExit();
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Must stay in the same order that OnDeserialize reads.
            writer.Write(direction);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            direction = reader.ReadVector3();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // The lift and the dive yield only to PrioritySkill or higher; once landed, anything
            // can interrupt.
            return landed ? InterruptPriority.Any : InterruptPriority.PrioritySkill;
        }
    }
}
