// Stand-in for the Unity engine's networking: the server. The one process is host, server and client,
// so it is active, except while the host plays a remote client's machine (StandIn.Game.AsClient);
// objects are known by their NetworkIdentity ids.

namespace UnityEngine.Networking
{
    public class NetworkServer
    {
        public static bool active => !playingClient;

        /// <summary>Set while the process plays a remote client's machine.</summary>
        internal static bool playingClient;

        /// <summary>Objects are networked as soon as they wake; there is nothing more to send.</summary>
        public static void Spawn(GameObject obj)
        {
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId) => NetworkIdentity.Find(netId);
    }
}
