// Stand-in for the Unity engine's networking: the server. The one process is host, server and client,
// so it is always active; objects are known by their NetworkIdentity ids.

namespace UnityEngine.Networking
{
    public class NetworkServer
    {
        public static bool active => true;

        /// <summary>Objects are networked as soon as they wake; there is nothing more to send.</summary>
        public static void Spawn(GameObject obj)
        {
        }

        public static void Destroy(GameObject obj)
        {
            Object.Destroy(obj);
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId) => NetworkIdentity.Find(netId);
    }
}
