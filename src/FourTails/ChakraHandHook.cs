/*
 * Flies the character toward where the hand stuck: a live enemy's core, or otherwise the stored
 * point. The authority sets the motor's velocity straight at the target every tick. The flight
 * ends when the character comes within hookStop of the target, when a wall short of the target
 * blocks the next tick's path, or when hookMaxDuration passes; it then moves to ChakraHandSlam.
 * The arm line and the model's tilt are driven on every peer, and the tilt is reset on exit.
 */
using EntityStates;
using KinematicCharacterController;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    //Flies him to where the hand stuck - onto a large enemy or a wall.
    public class ChakraHandHook : BaseSkillState, IFormState
    {
        /// <summary>
        /// Filled in by ChakraHand before this state starts, and serialized so that peers follow
        /// the same target.
        /// </summary>
        public GameObject target;
        public Vector3 point;

        private CharacterBody targetBody;
        private ChakraArmLine arm;

        public override void OnEnter()
        {
            base.OnEnter();
            // Null for a world hook, so Target uses point.
            targetBody = target ? target.GetComponent<CharacterBody>() : null;
            arm = ChakraArmLine.Create(FindModelChild("HandR"));
            LaunchFlight.Begin(characterBody, true);

            //Ungrounds him so the motor doesn't hold him to the floor during the flight.
            if (isAuthority && characterMotor)
            {
                characterMotor.Motor.ForceUnground(0.1f);
            }
            PlayCrossfade("FullBody, Override", "FourReachHold", 0.05f);
        }

        private Vector3 Target()
        {
            if (!targetBody || !targetBody.healthComponent || !targetBody.healthComponent.alive)
            {
                return point;
            }
            return targetBody.corePosition;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Vector3 to = Target() - characterBody.corePosition;

            if (characterDirection)
            {
                Vector3 flat = to;
                flat.y = 0f;
                if (flat.sqrMagnitude > 0.01f)
                {
                    characterDirection.forward = flat.normalized;
                }
            }

            // Pitches the model along the direction of flight on every peer.
            Components.ModelTilt.Set(gameObject, Components.ModelTilt.PitchOf(to));

            if (!isAuthority || !characterMotor)
            {
                return;
            }

            float distance = to.magnitude;
            // Sphere-casts one tick of flight plus 0.5 ahead. A hit counts only if the wall is
            // nearer than the target minus hookStop. Example: at a hookSpeed of 60 and a step of
            // 0.02 s, the cast reaches 1.7 units.
            bool struck = distance > 0.01f && Physics.SphereCast(characterBody.corePosition, 0.5f, to / distance, out RaycastHit hit, FourTailsStaticValues.hookSpeed * Time.fixedDeltaTime + 0.5f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore) && hit.distance < distance - FourTailsStaticValues.hookStop;
            if (distance <= FourTailsStaticValues.hookStop || struck || fixedAge >= FourTailsStaticValues.hookMaxDuration)
            {
                outer.SetNextState(new ChakraHandSlam
                {
                    target = targetBody ? target : null
                });
                return;
            }

            characterMotor.moveDirection = Vector3.zero;
            // Velocity is overwritten every tick, so gravity never builds up during the flight.
            characterMotor.velocity = to / distance * FourTailsStaticValues.hookSpeed;
        }

        public override void Update()
        {
            base.Update();
            if (arm)
            {
                arm.tip = Target();
            }
        }

        public override void OnExit()
        {
            if (arm)
            {
                Destroy(arm.gameObject);
            }
            Components.ModelTilt.Set(gameObject, 0f);

            //Bleeds off most of the flight speed.
            if (isAuthority && characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                characterMotor.velocity *= 0.25f;
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(target);
            writer.Write(point);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            target = reader.ReadGameObject();
            point = reader.ReadVector3();
        }
    }
}
