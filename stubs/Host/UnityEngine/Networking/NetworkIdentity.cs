// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine.Networking
{
    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId { get; set; }
    }
}
