// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public virtual void OnFixedUpdate(GenericSkill skillSlot, float deltaTime) { }
        public virtual Sprite GetCurrentIcon(GenericSkill skillSlot) { return default; }
        public virtual BaseSkillInstanceData OnAssigned(GenericSkill skillSlot) { return default; }
        public class BaseSkillInstanceData
        {
        }
    }
}
