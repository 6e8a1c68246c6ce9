using EntityStates;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates
{
    // Whether a skill wants the body's attention: its button is held (or its press
    // is there to be had), and its cooldown allows it.
    internal static class SkillCancel
    {
        public static bool Requested(SkillLocator skills, InputBankTest inputs, bool heldCounts)
        {
            // A missing locator or input bank means no request.
            if (!skills || !inputs) return false;

            return Wants(skills.primary, inputs.skill1, heldCounts) ||
                   Wants(skills.secondary, inputs.skill2, heldCounts) ||
                   Wants(skills.utility, inputs.skill3, heldCounts) ||
                   Wants(skills.special, inputs.skill4, heldCounts);
        }

        // The jutsu keys only, the primary left out, and only a fresh press.
        public static bool RequestedJutsu(SkillLocator skills, InputBankTest inputs)
        {
            if (!skills || !inputs) return false;

            return Wants(skills.secondary, inputs.skill2, false) ||
                   Wants(skills.utility, inputs.skill3, false) ||
                   Wants(skills.special, inputs.skill4, false);
        }

        static bool Wants(GenericSkill skill, InputBankTest.ButtonState button,
                          bool heldCounts)
        {
            // The button has to be down now, whatever heldCounts says.
            if (!skill || !button.down) return false;

            // A press already claimed counts only where held keys count and the
            // skill does not demand a fresh press.
            if (button.hasPressBeenClaimed)
            {
                // A press another state has already claimed counts only when held keys are allowed
                // and the skill takes held keys.
                if (skill.mustKeyPress || !heldCounts) return false;
            }

            return skill.IsReady();
        }

        // Sends the weapon machine back to idle when it is mid-attack.
        public static void CancelCombo(GameObject body)
        {
            EntityStateMachine weapon = EntityStateMachine.FindByCustomName(body, "Weapon");
            // A machine already in its main state is left alone.
            if (weapon && !weapon.IsInMainState())
                weapon.SetState(new Idle());
        }
    }
}
