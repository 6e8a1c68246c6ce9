// Stand-in for the Unity engine's Addressables: a reference to a game asset by its id (kept, not loaded).

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReferenceT<T>
    {
        public AssetReferenceT(string guid)
        {
            AssetGUID = guid;
        }

        public string AssetGUID { get; }
    }
}
