// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class GenericSkill : MonoBehaviour
    {
        public string skillName;
        public bool hideInCharacterSelect;
        public SkillFamily skillFamily { get; set; }
        public SkillDef skillDef { get; set; }
        public CharacterBody characterBody { get; set; }
        public int stock;
        public float rechargeStopwatch;
        public void AddOneStock() { }
        public void SetSkillOverride(object p0, SkillDef p1, SkillOverridePriority p2) { }
        public void UnsetSkillOverride(object p0, SkillDef p1, SkillOverridePriority p2) { }
        public int maxStock { get; set; }
        public float finalRechargeInterval { get; set; }
        public int rechargeStock;
        public SkillDef.BaseSkillInstanceData skillInstanceData;
        public bool CanExecute() { return default; }
        public bool mustKeyPress;
        public bool IsReady() { return default; }
        public enum SkillOverridePriority
        {
            Contextual,
        }
    }
}
