// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2.Skills
{
    public class SteppedSkillDef : SkillDef
    {
        public float stepGraceDuration;
        public int stepCount;
        public interface IStepSetter
        {
        }
        public class InstanceData : BaseSkillInstanceData
        {
            public int step;
        }
    }
}
