// Stand-in for the game (Risk of Rain 2): not the real code. The effect prefabs the content registered, by index.

namespace RoR2
{
    public static class EffectCatalog
    {
        private static GameObject[] prefabs = new GameObject[0];

        /// <summary>Called by StandIn.Game.LoadContent with the prefabs from ContentAddition.AddEffect, in order.</summary>
        internal static void SetEffectPrefabs(GameObject[] effectPrefabs)
        {
            prefabs = effectPrefabs.ToArray();
        }

        public static EffectIndex FindEffectIndexFromPrefab(GameObject prefab)
        {
            if (!prefab)
            {
                return EffectIndex.Invalid;
            }
            int index = Array.IndexOf(prefabs, prefab);
            return index < 0 ? EffectIndex.Invalid : (EffectIndex)index;
        }

        internal static GameObject GetEffectPrefab(EffectIndex index)
        {
            int i = (int)index;
            return i >= 0 && i < prefabs.Length ? prefabs[i] : null;
        }
    }
}
