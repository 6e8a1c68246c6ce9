// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // Every master prefab of the content, each given its index in that order.
    public static class MasterCatalog
    {
        private static GameObject[] masterPrefabs = new GameObject[0];

        internal static void SetMasterPrefabs(GameObject[] prefabs)
        {
            masterPrefabs = prefabs.Where(prefab => prefab).Distinct().ToArray();
        }

        public static GameObject GetMasterPrefab(int masterIndex)
        {
            return masterIndex >= 0 && masterIndex < masterPrefabs.Length ? masterPrefabs[masterIndex] : null;
        }

        public static int FindMasterIndex(string name)
        {
            return Array.FindIndex(masterPrefabs, prefab => prefab.name == name);
        }

        public static GameObject FindMasterPrefab(string name)
        {
            return GetMasterPrefab(FindMasterIndex(name));
        }
    }
}
