using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using RoR2;
using RoR2.Skills;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;

// The one Primary slot. On ground each press is the Uzumaki swing at the current step; in the air the presses
// alternate the two air swings, or, looking down with the dive unspent, hand the body over to the dive kick.
public class ShippudenPrimary : BaseSkillState, SteppedSkillDef.IStepSetter
{
    public int step;

    public void SetStep(int i) => step = i;

    public override void OnEnter()
    {
        base.OnEnter();
        if (!isAuthority) return;

        if (isGrounded)
        {
            outer.SetNextState(new UzumakiCombo { swingIndex = step });
            return;
        }

        var chain = AirChain.Get(gameObject);
        if (!chain.spent && !Clones.ShadowClones.IsClone(characterBody))
        {
            var aim = GetAimRay().direction;
            if (AirChain.LookingDown(aim, 35f))
            {
                // Marked spent before the hand-off, so the next looking-down press swings instead
                // of diving again.
                chain.spent = true;
                var state = EntityStateMachine.FindByCustomName(gameObject, "Body");
                // The dive runs on the "Body" machine while this machine goes back to main.
                if (state) state.SetInterruptState(new DiveKick(), InterruptPriority.Skill);
                outer.SetNextStateToMain();
                return;
            }
        }

        // The hit count alternates the two air swings: 0, 1, 0, 1.
        outer.SetNextState(new AirUzumaki { hit = chain.hits % 2 });
        chain.hits++;
    }

    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;

    public override void OnSerialize(NetworkWriter writer)
    {
        base.OnSerialize(writer);
        // The step is sent so other machines play the same swing.
        writer.Write(step);
    }

    public override void OnDeserialize(NetworkReader reader)
    {
        base.OnDeserialize(reader);
        step = reader.ReadInt32();
    }
}
