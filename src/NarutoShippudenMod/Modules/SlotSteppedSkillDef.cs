using RoR2;
using RoR2.Skills;

namespace NarutoShippudenMod.Modules
{
    // keeps each slot's step as it was before the base update, and resets it to the first step
    // once the slot has been ready to use for longer than the grace duration
    public class SlotSteppedSkillDef : SteppedSkillDef
    {
        public override SkillDef.BaseSkillInstanceData OnAssigned(GenericSkill skillSlot)
        {
            // Each slot gets its own SlotData, so steps and timers are never shared between slots.
            return new SlotData();
        }

        public override void OnFixedUpdate(GenericSkill skillSlot, float deltaTime)
        {
            if (skillSlot.skillInstanceData is not SlotData slotData)
            {
                base.OnFixedUpdate(skillSlot, deltaTime);
                return;
            }
            // Restoring the step undoes any change the base update made to it, so only the grace
            // timer below resets it.
            int savedStep = slotData.step;
            base.OnFixedUpdate(skillSlot, deltaTime);
            slotData.step = savedStep;
            // accumulates while the slot can execute, cleared otherwise
            slotData.resetTimer = skillSlot.CanExecute() ? slotData.resetTimer + deltaTime : 0f;
            if (slotData.resetTimer > stepGraceDuration)
            {
                slotData.step = 0;
            }
        }

        public class SlotData : InstanceData
        {
            public float resetTimer;
        }
    }
}
