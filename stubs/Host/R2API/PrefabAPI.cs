// Stand-in for the R2API modding library: not the real code; it holds only the members this plug-in calls.

namespace R2API
{
    public static class PrefabAPI
    {
        public static GameObject InstantiateClone(GameObject p0, string p1, bool p2) { return default; }
        public static GameObject InstantiateClone(GameObject p0, string p1) { return default; }
    }
}
