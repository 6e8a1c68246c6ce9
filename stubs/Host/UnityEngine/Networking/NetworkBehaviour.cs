// Stand-in for the Unity engine: not the real code. A networked behaviour; here one process is host and server.

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
    }
}
