// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2.Skills
{
    public class SkillFamily : ScriptableObject
    {
        public Variant[] variants;
        public struct Variant
        {
            public UnlockableDef unlockableDef;
            public SkillDef skillDef;
        }
    }
}
