// Stand-in for the game (Risk of Rain 2): not the real code. The survivors of the content.

namespace RoR2
{
    public static class SurvivorCatalog
    {
        private static readonly List<SurvivorDef> survivors = new List<SurvivorDef>();

        public static SurvivorDef FindSurvivorDefFromBody(GameObject p0)
        {
            return p0 ? survivors.FirstOrDefault(s => s.bodyPrefab == p0) : null;
        }

        internal static void SetSurvivorDefs(IEnumerable<SurvivorDef> survivorDefs)
        {
            survivors.Clear();
            survivors.AddRange(survivorDefs.OrderBy(s => s.desiredSortPosition));
        }
    }
}
