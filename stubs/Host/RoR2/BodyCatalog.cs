// Stand-in for the game (Risk of Rain 2): not the real code. The body prefabs by index and by name: those of the
// content (in name order) and those the host builds at run time.

namespace RoR2
{
    public static class BodyCatalog
    {
        // Index i is at i - 1 (BodyIndex.None is 0).
        private static readonly List<GameObject> prefabs = new List<GameObject>();
        private static readonly Dictionary<string, BodyIndex> byName = new Dictionary<string, BodyIndex>();

        public static BodyIndex FindBodyIndex(string p0)
        {
            return p0 != null && byName.TryGetValue(p0, out BodyIndex index) ? index : BodyIndex.None;
        }

        /// <summary>The index of a body prefab or of a body made from one.</summary>
        public static BodyIndex FindBodyIndex(GameObject p0)
        {
            CharacterBody body = p0 ? p0.GetComponent<CharacterBody>() : null;
            return body ? body.bodyIndex : BodyIndex.None;
        }

        public static GameObject FindBodyPrefab(string p0) { return GetBodyPrefab(FindBodyIndex(p0)); }

        public static GameObject GetBodyPrefab(BodyIndex p0)
        {
            int i = (int)p0 - 1;
            return i >= 0 && i < prefabs.Count ? prefabs[i] : null;
        }

        public static string GetBodyName(BodyIndex p0)
        {
            GameObject prefab = GetBodyPrefab(p0);
            return prefab ? prefab.name : null;
        }

        internal static void SetBodyPrefabs(IEnumerable<GameObject> bodyPrefabs)
        {
            prefabs.Clear();
            byName.Clear();
            foreach (GameObject prefab in bodyPrefabs.OrderBy(p => p.name, StringComparer.Ordinal))
                Register(prefab);
        }

        /// <summary>Gives the prefab the next index (its CharacterBody keeps it, and so do the bodies made from it).</summary>
        internal static BodyIndex Register(GameObject bodyPrefab)
        {
            prefabs.Add(bodyPrefab);
            var index = (BodyIndex)prefabs.Count;
            byName[bodyPrefab.name] = index;
            CharacterBody body = bodyPrefab.GetComponent<CharacterBody>();
            if (body)
                body.bodyIndex = index;
            return index;
        }
    }
}
