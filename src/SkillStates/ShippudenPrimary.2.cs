/*
 * On entering, the authority hands off at once: on the ground to the combo blow at the stored
 * step, in the air to a dive kick once per chain, otherwise to alternating air blows. The step is
 * set by the stepped skill and sent with the state, so every peer enters with the same one.
 */
using EntityStates;
using NarutoShippudenMod.Modules.BaseStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates
{
    // The primary: on the ground the uzumaki combo at the current step; in the
    // air a dive kick when looking down (once until the chain is reset),
    // otherwise the alternating air blows.
    public class ShippudenPrimary : EntityStates.BaseSkillState, RoR2.Skills.SteppedSkillDef.IStepSetter
    {
        public int step;

        public void SetStep(int i)
        {
            step = i;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Only the authority picks the next state.
            if (!isAuthority) return;

            if (isGrounded)
            {
                outer.SetNextState(new UzumakiCombo { swingIndex = step });
                return;
            }

            AirChain air = AirChain.Get(gameObject);
            bool clone = ShadowClones.IsClone(characterBody);
            // Shadow clones never dive kick; the 35 is the looking-down angle.
            if (!air.spent && !clone &&
                AirChain.LookingDown(GetAimRay().direction, 35f))
            {
                // Marked spent first, so later presses in this chain fall through to the air
                // blows.
                air.spent = true;

                // The dive kick takes over the body.
                EntityStateMachine body = EntityStateMachine.FindByCustomName(gameObject, "Body");
                if (body)
                    body.SetInterruptState(new DiveKick(),
                        InterruptPriority.Skill);

                // The kick runs on the Body machine, so this machine just returns to main.
                outer.SetNextStateToMain();
                return;
            }

            // hits 0, 1, 2 give blows 0, 1, 0.
            outer.SetNextState(new AirUzumaki { hit = air.hits % 2 });

            air.hits++;
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }

        public override void OnSerialize(UnityEngine.Networking.NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(step);
        }

        public override void OnDeserialize(UnityEngine.Networking.NetworkReader reader)
        {
            base.OnDeserialize(reader);
            // Read in the same order written: base data, then the step.
            step = reader.ReadInt32();
        }
    }
}
