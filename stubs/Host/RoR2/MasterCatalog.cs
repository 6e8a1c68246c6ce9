// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // Every master prefab of the content.
    public static class MasterCatalog
    {
        internal static GameObject[] masterPrefabs = new GameObject[0];

        internal static void SetMasterPrefabs(GameObject[] prefabs)
        {
            masterPrefabs = prefabs.Where(prefab => prefab).Distinct().ToArray();
        }

        public static GameObject FindMasterPrefab(string name)
        {
            return Array.Find(masterPrefabs, prefab => prefab.name == name);
        }
    }
}
