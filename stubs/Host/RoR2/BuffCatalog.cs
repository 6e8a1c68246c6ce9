// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // Every buff of the game: its own first, then the content's, each given its index in that order.
    public static class BuffCatalog
    {
        private static BuffDef[] buffDefs = new BuffDef[0];

        public static int buffCount => buffDefs.Length;

        internal static void SetBuffDefs(BuffDef[] defs)
        {
            buffDefs = RoR2Content.Buffs.all.Concat(DLC2Content.Buffs.all).Concat(defs.Where(def => def)).Distinct().ToArray();
            for (int i = 0; i < buffDefs.Length; i++)
                buffDefs[i].buffIndex = (BuffIndex)i;
        }

        public static BuffDef GetBuffDef(BuffIndex buffIndex)
        {
            int i = (int)buffIndex;
            return i >= 0 && i < buffDefs.Length ? buffDefs[i] : null;
        }

    }
}
