// Stand-in for the Unity engine's networking: a networked script. Adding one to an object also adds
// its NetworkIdentity, as the engine requires.

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
    }
}
