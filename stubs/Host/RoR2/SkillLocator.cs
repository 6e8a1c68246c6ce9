// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class SkillLocator : MonoBehaviour
    {
        public GenericSkill special;
        public GenericSkill secondary;
        public GenericSkill utility;
        public PassiveSkill passiveSkill;
        public GenericSkill primary;
        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken;
            public string skillDescriptionToken;
            public Sprite icon;
        }
    }
}
