// Stand-in for the R2API modding library: not the real code. Named copies of a prefab, kept as prefabs (asleep,
// out of the scene).

namespace R2API
{
    public static class PrefabAPI
    {
        public static GameObject InstantiateClone(GameObject p0, string p1, bool p2)
        {
            // TODO: park under the engine's prefab root
            GameObject clone = Object.Instantiate(p0);
            clone.name = p1;
            if (p2 && !clone.GetComponent<NetworkIdentity>())
                clone.AddComponent<NetworkIdentity>();
            return clone;
        }

        public static GameObject InstantiateClone(GameObject p0, string p1)
        {
            return InstantiateClone(p0, p1, true);
        }
    }
}
