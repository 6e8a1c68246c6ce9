// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) { return default; }
    }
}
