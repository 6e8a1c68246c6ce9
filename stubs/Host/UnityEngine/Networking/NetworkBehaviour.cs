// Stand-in for the Unity engine's networking: a networked script. Adding one to an object also adds
// its NetworkIdentity, as the engine requires.

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isServer => NetworkServer.active;

        public bool hasAuthority => true;

        public NetworkInstanceId netId
        {
            get
            {
                NetworkIdentity identity = GetComponent<NetworkIdentity>();
                return identity ? identity.netId : default;
            }
        }
    }
}
