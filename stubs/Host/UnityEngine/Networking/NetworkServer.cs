// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine.Networking
{
    public class NetworkServer
    {
        public static bool active { get; set; }
        public static void Spawn(GameObject p0) { }
    }
}
