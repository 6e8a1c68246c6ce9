// Stand-in for the game (Risk of Rain 2): not the real code. A skill whose presses go through steps (a combo):
// each execution hands the state its step and moves to the next; left ready past the grace, it starts over.

namespace RoR2.Skills
{
    public class SteppedSkillDef : SkillDef
    {
        public int stepCount = 2;
        public float stepGraceDuration = 0.1f;

        public interface IStepSetter
        {
            void SetStep(int i);
        }

        public class InstanceData : BaseSkillInstanceData
        {
            public int step;

            // How long the slot has been able to execute.
            internal float readyTime;
        }

        public override BaseSkillInstanceData OnAssigned(GenericSkill skillSlot)
        {
            return new InstanceData();
        }

        public override void OnExecute(GenericSkill skillSlot)
        {
            base.OnExecute(skillSlot);
            if (skillSlot.skillInstanceData is InstanceData data)
            {
                data.step++;
                if (data.step >= stepCount)
                {
                    data.step = 0;
                }
            }
        }

        public override void OnFixedUpdate(GenericSkill skillSlot, float deltaTime)
        {
            base.OnFixedUpdate(skillSlot, deltaTime);
            if (skillSlot.skillInstanceData is InstanceData data)
            {
                data.readyTime = skillSlot.CanExecute() ? data.readyTime + deltaTime : 0f;
                if (data.readyTime > stepGraceDuration)
                {
                    data.step = 0;
                }
            }
        }
    }
}
