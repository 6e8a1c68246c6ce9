// Stand-in for the game (Risk of Rain 2): not the real code. The unlockables of the content, by name.

namespace RoR2
{
    public static class UnlockableCatalog
    {
        private static readonly Dictionary<string, UnlockableDef> byName = new Dictionary<string, UnlockableDef>();

        internal static void SetUnlockableDefs(IEnumerable<UnlockableDef> unlockableDefs)
        {
            byName.Clear();
            foreach (UnlockableDef def in unlockableDefs)
                byName[def.cachedName ?? def.name] = def;
        }
    }
}
