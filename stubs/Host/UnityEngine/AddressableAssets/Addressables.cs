// Stand-in for the Unity engine's Addressables: game assets by address are the host's own art, a
// blank object named after the address's last part (see Resources).

using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>A load that is already done.</summary>
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            string address = key?.ToString() ?? string.Empty;
            object asset = typeof(Object).IsAssignableFrom(typeof(T)) ? Resources.Builtin(typeof(T), Resources.NameOf(address)) : null;
            return new AsyncOperationHandle<T>((T)asset);
        }
    }
}
