// Stand-in for the Unity engine's networking: the client; the one process is also the client.

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        public static bool active => true;
    }
}
