// Replacement of the KizunaMod framework, written from its callers in this plug-in: extra rows of a
// character's skill list in the lobby (a transformation's key and its skills). Nothing is drawn or kept.

namespace KizunaMod
{
    public static class KizunaSkillList
    {
        /// <summary>A key row (icon, tokens, key) or a skill row (the skill shows its own).</summary>
        public class Row
        {
            public Sprite icon;
            public string nameToken;
            public string descriptionToken;
            public Color color;
            /// <summary>The key that calls it, for a key row; null for a skill row.</summary>
            public string keyLabel;
            public SkillDef skill;
        }

        /// <summary>The rows are read when the lobby is drawn, which it isn't here.</summary>
        public static void Register(string bodyName, Func<IEnumerable<Row>> rows)
        {
        }

        public static Row Key(Sprite icon, string nameToken, string descriptionToken, Color color, string keyLabel)
        {
            return new Row { icon = icon, nameToken = nameToken, descriptionToken = descriptionToken, color = color, keyLabel = keyLabel };
        }

        public static Row Skill(SkillDef skill, Color color)
        {
            return new Row { skill = skill, color = color };
        }
    }
}
