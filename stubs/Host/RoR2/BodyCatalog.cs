// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public static class BodyCatalog
    {
        public static BodyIndex FindBodyIndex(string p0) { return default; }
        public static BodyIndex FindBodyIndex(GameObject p0) { return default; }
        public static GameObject FindBodyPrefab(string p0) { return default; }
        public static GameObject GetBodyPrefab(BodyIndex p0) { return default; }
        public static string GetBodyName(BodyIndex p0) { return default; }
    }
}
