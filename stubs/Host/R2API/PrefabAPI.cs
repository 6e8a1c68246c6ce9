// Stand-in for the R2API modding library: not the real code. Named copies of a prefab, kept as prefabs (under the
// engine's hidden root: asleep, out of the scene).

namespace R2API
{
    public static class PrefabAPI
    {
        /// <summary>A copy of the prefab with this name; with registerNetwork it carries a NetworkIdentity.</summary>
        public static GameObject InstantiateClone(GameObject p0, string p1, bool p2)
        {
            GameObject clone = Object.Instantiate(p0, StandIn.Engine.prefabRoot);
            clone.name = p1;
            if (p2 && !clone.GetComponent<NetworkIdentity>())
                clone.AddComponent<NetworkIdentity>();
            return clone;
        }
    }
}
