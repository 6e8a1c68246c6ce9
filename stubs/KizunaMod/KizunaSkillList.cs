// Replacement of the KizunaMod bond framework, written from its callers in this plug-in.

namespace KizunaMod
{
    public static class KizunaSkillList
    {
        public static void Register(string p0, Delegate p1) { }
        public static Row Key(Sprite p0, string p1, string p2, Color p3, string p4) { return default; }
        public static Row Skill(SkillDef p0, Color p1) { return default; }
        public class Row
        {
        }
    }
}
