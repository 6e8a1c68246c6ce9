/*
 * Dive attack run mostly on the authority. OnEnter turns the facing into a steep forward-and-down
 * direction. The body hovers for startDuration, then is driven along that direction at 38 units
 * per second. It lands on ground contact after 0.2s, on an enemy within contactRadius of the feet,
 * or after 2.5s. Land fires the blast, effects and shake, then switches to the landing animation.
 * Other clients only switch animation when they see the diving body grounded. After landing, the
 * state returns to main after landDuration, or sooner on a cancel request. The direction is
 * serialized so all copies share it.
 */
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using RoR2;
using EntityStates;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates
{
    /// <summary>
    /// Brief hang, then a steep forward dive that ends in a ground blast on landing or on touching an enemy.
    /// </summary>
    public class DiveKick : EntityStates.BaseSkillState
    {
        const float startDuration = 0.15f;//fists up, hang briefly
        const float landDuration = 0.4f;
        const float minimumRecover = 0.15f;

        const float contactRadius = 1.8f;//any enemy this close to the descent path ends it

        Vector3 direction;
        bool diving;
        bool landed;
        float landAge;

        public override void OnEnter()
        {
            base.OnEnter();

            if (base.isAuthority)
            {
                Vector3 flat = base.characterDirection ? base.characterDirection.forward : base.transform.forward;
                flat.y = 0;
                // Adding 0.45 of flat forward to straight down and normalizing tilts the dive
                // about 24 degrees off vertical: forward (0,0,1) gives roughly (0,-0.91,0.41). A
                // facing with no horizontal part leaves a pure downward dive.
                direction = (flat.normalized * 0.45f + Vector3.down).normalized;
                SkillCancel.CancelCombo(base.gameObject);
            }

            PlayCrossfade("FullBody, Override", "DiveKickStart", "Roll.playbackRate", startDuration, 0.05f);
            Util.PlaySound(ShippudenSounds.comboSwing, base.gameObject);
            StormVoice.Say(base.gameObject, NarutoVoiceLines.DiveKick, 1.0f, true);
            LaunchFlight.Begin(base.characterBody, true);
            base.StartAimMode(1f, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (landed)
            {
                landAge += Time.fixedDeltaTime;
                // A cancel request is honoured once 0.15s of the landing has passed; otherwise the
                // state ends at landDuration.
                if (base.isAuthority && (landAge >= landDuration ||
                                         (landAge >= 0.15f && SkillCancel.Requested(skillLocator, inputBank, true)))) outer.SetNextStateToMain();
                return;
            }

            if (!diving && fixedAge >= startDuration)
            {
                diving = true;
                PlayCrossfade("FullBody, Override", "DiveKickFall", 0.05f);
            }

            bool grounded = characterMotor && characterMotor.isGrounded;

            if (!base.isAuthority)
            {
                // Remote copies never run Land; they only play the landing pose, and LandVisuals'
                // guard stops it repeating.
                if (diving && grounded) LandVisuals();
                return;
            }
            if (!characterMotor) return;

            if (!diving)
            {
                //fists up: hover briefly so the dive reads
                characterMotor.velocity = Vector3.up * 1.5f;
            }
            else
            {
                characterMotor.velocity = direction * 38f;
                // Ground contact is ignored for the first 0.2s, which covers the hover and the
                // first ticks of the dive. The 2.5s cap ends a dive that never meets ground or an
                // enemy.
                if ((grounded && fixedAge > 0.2f) || TouchesEnemy() || fixedAge > 2.5f) Land();
            }
        }

        bool TouchesEnemy()
        {
            TeamIndex team = base.GetTeam();
            // Checks around the feet, including trigger colliders on the precise hurtbox layer. It
            // skips dead targets, the diver's own hurtboxes and any target the friendly-fire rules
            // exclude.
            foreach (var hit in Physics.OverlapSphere(base.characterBody.footPosition, contactRadius,
                         LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
            {
                var hurtBox = hit.GetComponent<HurtBox>();
                if (!hurtBox || !hurtBox.healthComponent || !hurtBox.healthComponent.alive) continue;
                if (hurtBox.healthComponent == base.healthComponent) continue;
                if (!FriendlyFireManager.ShouldDirectHitProceed(hurtBox.healthComponent, team)) continue;
                return true;
            }
            return false;
        }

        private void Land()
        {
            Vector3 point = base.characterBody.footPosition;
            // Zeroing velocity first stops the dive speed from carrying on after impact.
            base.characterMotor.velocity = Vector3.zero;
            new BlastAttack
            {
                attacker = base.gameObject,
                inflictor = base.gameObject,
                teamIndex = base.GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = point,
                radius = 5f,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = 3f * damageStat,
                baseForce = 800f,
                bonusForce = Vector3.up * 400f,
                crit = base.RollCrit(),
                damageType = DamageTypeCombo.GenericPrimary,
                procCoefficient = 1f
            }.Fire();

            EffectManager.SpawnEffect(ShippudenAssets.impactEffect, new EffectData
            {
                origin = point,
                scale = 5f
            }, true);
            EffectManager.SimpleSoundEffect(ShippudenAssets.diveKickLandSoundEvent.index, point, true);
            ShakeEmitter.CreateSimpleShakeEmitter(point, new Wave { amplitude = 2.5f, frequency = 25f, cycleOffset = 0 }, 0.3f, 25, true);

            LandVisuals();
        }

        private void LandVisuals()
        {
            // Both Land and the remote grounded check call this, so the flag makes the landing
            // pose play once.
            if (landed) return;
            landed = true;
            PlayCrossfade("FullBody, Override", "DiveKickLand", "Roll.playbackRate", 0.8f, 0.04f);
        }

        public override void OnExit()
        {
            if (!landed)
            {
                // A dive cut short before landing blends out of the fall pose instead of leaving
                // it on the layer.
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.15f);
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Until landing, only priority skills or higher can interrupt; after that anything
            // can.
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
