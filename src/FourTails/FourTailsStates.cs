/*
 * Entity states for the Four-Tails form, plus a few shared helpers. FourTailsEnter dismisses the
 * clones and wraps the body in a cocoon, and on the server it starts the form through
 * FormController. It holds the body in place, then at enterBurstTime shatters the cocoon once and
 * fires a burning blast from the authority. FourTailsRevert reverses this and can be cut short by
 * a skill-cancel request. FourTailsPrimary picks a follow-up on the authority: the stepped ground
 * combo, an air arm, or a dive when aiming down with the air chain unspent.
 */
using EntityStates;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    // the chakra's colour on any state.
    internal static class FourDamage
    {
        /// <summary>
        /// Adds the ignite-on-hit flag to the given damage type and leaves every other flag in
        /// place.
        /// </summary>
        public static DamageTypeCombo Burning(DamageTypeCombo type)
        {
            type.damageType |= DamageType.IgniteOnHit;
            return type;
        }

        // the way the body faces, flattened - a dash, a hop and a hook all read on the ground plane.
        public static Vector3 Forward(EntityState state, CharacterDirection direction)
        {
            // Prefers the CharacterDirection forward and falls back to the transform. Flattening
            // removes any pitch.
            Vector3 forward = direction ? direction.forward : state.outer.transform.forward;
            forward.y = 0f;
            // A vector that flattens to near zero, such as one pointing straight up, falls back to
            // world forward instead of normalising to garbage.
            return forward.sqrMagnitude > 0.0001f ? forward.normalized : Vector3.forward;
        }

        // an enemy hurtbox within the radius of the feet.
        public static bool TouchesEnemy(CharacterBody body, float radius)
        {
            // A body without a team component checks friendly fire as TeamIndex.None.
            TeamIndex team = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;
            foreach (Collider collider in Physics.OverlapSphere(body.footPosition, radius,
                LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
            {
                HurtBox hurtBox = collider.GetComponent<HurtBox>();
                // Skips dead targets and the body's own hurtboxes, and applies the friendly-fire
                // rule. It returns on the first qualifying hurtbox without scanning the rest.
                if (hurtBox && hurtBox.healthComponent && hurtBox.healthComponent.alive
                    && hurtBox.healthComponent != body.healthComponent
                    && FriendlyFireManager.ShouldDirectHitProceed(hurtBox.healthComponent, team))
                    return true;
            }
            return false;
        }
    }

    // the change: the cocoon wraps the body, a Kyuubi roar, and the form comes on with a burning burst.
    public class FourTailsEnter : BaseState
    {
        const float burstShare = 31f / 44f;
        /// <summary>
        /// Guards Burst so the blast fires once, even though FixedUpdate keeps passing
        /// enterBurstTime.
        /// </summary>
        bool burst;
        FourCocoon cocoon;

        public override void OnEnter()
        {
            base.OnEnter();

            // the clones are dismissed for the change.
            if (NetworkServer.active && characterBody.master)
                ShadowClones.DismissClones(characterBody.master);

            // The cocoon is kept so that both Burst and OnExit can shatter it.
            cocoon = FourCocoon.Create(characterBody, FourTailsStaticValues.cocoonRadius, -1f);
            FormController.ShowNow(gameObject, true);
            PlayCrossfade("FullBody, Override", "FourEnter", "Roll.playbackRate", 22f / 31f, 0.05f);
            Util.PlaySound(FourTailsSounds.roar, gameObject);
            StormVoice.Say(gameObject, NarutoVoiceLines.Awaken, 1f, true);

            if (NetworkServer.active)
            {
                FormController.ServerEnter(characterBody);
                // The invincibility buff lasts enterInvulnerability seconds and covers the body
                // while the change plays.
                characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, FourTailsStaticValues.enterInvulnerability);
            }

            // whatever combo he was mid-way through unwinds into the form.
            if (isAuthority) SkillCancel.CancelCombo(gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Each tick halves the horizontal velocity and keeps the vertical. For example, 10
            // becomes 5, then 2.5, so a fall continues while sliding stops.
            if (isAuthority && characterMotor) // held in place while the change plays
            {
                characterMotor.moveDirection = Vector3.zero;
                Vector3 v = characterMotor.velocity;
                characterMotor.velocity = new Vector3(v.x * 0.5f, v.y, v.z * 0.5f);
            }

            // Runs on every machine, so the cocoon shatter and the sound play everywhere. Burst
            // itself limits the blast to the authority.
            if (!burst && fixedAge >= FourTailsStaticValues.enterBurstTime) Burst();

            if (isAuthority && fixedAge >= FourTailsStaticValues.enterDuration)
                outer.SetNextStateToMain();
        }

        // the roaring burst: the shell shatters and the blast detonates around the body.
        private void Burst()
        {
            burst = true;
            if (cocoon) cocoon.Burst();
            Util.PlaySound(FourTailsSounds.burst, gameObject);

            // Only the authority fires the blast and spawns the networked effect, sound and shake,
            // so each happens once.
            if (!isAuthority) return;

            Vector3 origin = characterBody.corePosition;
            new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.AlwaysHit,
                position = origin,
                radius = FourTailsStaticValues.enterRadius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = FourTailsStaticValues.enterDamageCoefficient * damageStat,
                baseForce = FourTailsStaticValues.enterForce,
                bonusForce = Vector3.up * 600f,
                crit = RollCrit(),
                damageType = FourDamage.Burning(DamageTypeCombo.GenericSpecial),
                procCoefficient = 1f
            }.Fire();

            // The effect's scale is the blast radius, so the scaled burst visual matches the area
            // that was hit.
            EffectManager.SpawnEffect(FourTailsContent.burstEffect, new EffectData
            {
                origin = characterBody.footPosition,
                scale = FourTailsStaticValues.enterRadius
            }, true);
            EffectManager.SimpleSoundEffect(FourTailsContent.slamSound.index, characterBody.footPosition, true);
            ShakeEmitter.CreateSimpleShakeEmitter(origin, new Wave { amplitude = 3f, frequency = 25f, cycleOffset = 0f }, 0.4f, 30f, true);
        }

        public override void OnExit()
        {
            if (cocoon) cocoon.Burst(); // interrupted mid-coil still lets the shell go

            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Before the burst, only a death-level interrupt can end the change. After it,
            // anything can.
            return fixedAge < FourTailsStaticValues.enterBurstTime ? InterruptPriority.Death : InterruptPriority.Any;
        }
    }

    // the reversion: the form is shown off and the change plays out backwards.
    public class FourTailsRevert : BaseState
    {
        /// <summary>
        /// Blocks skill-cancel and interrupts below PrioritySkill for the first 0.15 seconds of the
        /// reversion.
        /// </summary>
        const float minimumAge = 0.15f;

        public override void OnEnter()
        {
            base.OnEnter();

            // The cocoon is not stored, because this state never shatters it; the hold value
            // passed in governs how long it stays.
            FourCocoon.Create(characterBody, FourTailsStaticValues.revertCocoonRadius, FourTailsStaticValues.revertCocoonHold);
            FormController.ShowNow(gameObject, false);
            if (NetworkServer.active) FormController.ServerExit(characterBody);
            PlayCrossfade("FullBody, Override", "FourExit", "Roll.playbackRate", 0.6f, 0.05f);
            Util.PlaySound(FourTailsSounds.transformEnd, gameObject);
            StormVoice.Say(gameObject, NarutoVoiceLines.AwakenEnd, 1f, true);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (!isAuthority) return;

            // Ends at exitDuration, or earlier once minimumAge has passed and SkillCancel reports
            // a request.
            if (fixedAge >= FourTailsStaticValues.exitDuration || fixedAge >= minimumAge && SkillCancel.Requested(skillLocator, inputBank, true))
                outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            // Only when cut short: it fades the full-body layer to empty so the exit animation
            // does not keep playing.
            if (fixedAge < FourTailsStaticValues.exitDuration)
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.15f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return fixedAge < minimumAge ? InterruptPriority.PrioritySkill : InterruptPriority.Any;
        }
    }

    // the primary in the form - the three-hit combo on the ground, the arm in the air, or the dive when looking down
    // with the air chain unspent.
    public class FourTailsPrimary : BaseSkillState, SteppedSkillDef.IStepSetter, IFormState
    {
        /// <summary>
        /// Set by SteppedSkillDef through SetStep before OnEnter, and serialized below so every
        /// copy sees the same swing index.
        /// </summary>
        public int step;

        public void SetStep(int i)
        {
            step = i;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Only the authority picks the follow-up. Other machines receive the chosen state
            // through the state machine.
            if (!isAuthority) return;

            if (isGrounded)
            {
                outer.SetNextState(new FourArms { swingIndex = step });
            }
            else
            {
                Components.AirChain chain = Components.AirChain.Get(gameObject);
                // The dive is offered only while the air chain is unspent, and taking it spends
                // the chain.
                if (!chain.spent)
                {
                    if (Components.AirChain.LookingDown(GetAimRay().direction, FourTailsStaticValues.diveAimAngle))
                    {
                        chain.spent = true;
                        EntityStateMachine body = EntityStateMachine.FindByCustomName(gameObject, "Body");
                        // The dive goes to the "Body" machine at Skill priority, while this
                        // machine returns to its main state.
                        if (body) body.SetInterruptState(new FourDive(), InterruptPriority.Skill);
                        outer.SetNextStateToMain();
                        return;
                    }
                }
                outer.SetNextState(new FourAirArm());
                // Each air arm counts one hit on the chain. The dive does not add to the count.
                chain.hits++;
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }

        public override void OnSerialize(NetworkWriter writer) { base.OnSerialize(writer); writer.Write(step); }
        public override void OnDeserialize(NetworkReader reader) { base.OnDeserialize(reader); step = reader.ReadInt32(); }
    }
}
