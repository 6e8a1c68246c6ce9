// Replacement of the KizunaMod framework, written from its callers in this plug-in: extra rows of a
// character's skill list in the lobby (a transformation's key and its skills). Kept; nothing drawn.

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

        private static readonly Dictionary<string, List<Func<IEnumerable<Row>>>> lists = new Dictionary<string, List<Func<IEnumerable<Row>>>>();

        public static void Register(string bodyName, Func<IEnumerable<Row>> rows)
        {
            if (!lists.TryGetValue(bodyName, out var list)) lists[bodyName] = list = new List<Func<IEnumerable<Row>>>();
            list.Add(rows);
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
