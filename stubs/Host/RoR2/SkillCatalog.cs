// Stand-in for the game (Risk of Rain 2): not the real code. The skill defs and families of the content, by index.

namespace RoR2
{
    public static class SkillCatalog
    {
        static SkillDef[] skillDefs = Array.Empty<SkillDef>();

        // The game takes the skill defs registered with ContentAddition.AddSkillDef, in order.
        internal static void SetSkillDefs(SkillDef[] defs)
        {
            skillDefs = defs.ToArray();
            for (int i = 0; i < skillDefs.Length; i++)
            {
                skillDefs[i].skillIndex = i;
            }
        }

        // The game takes the skill families registered with ContentAddition.AddSkillFamily, in order.
        internal static void SetSkillFamilies(SkillFamily[] families)
        {
            for (int i = 0; i < families.Length; i++)
            {
                families[i].catalogIndex = i;
            }
        }

    }
}
