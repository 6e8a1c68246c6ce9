// Stand-in for the Unity engine's networking: what makes an object networked. It gets a unique id
// when it wakes, by which it can be found (NetworkServer.FindLocalObject).

namespace UnityEngine.Networking
{
    public class NetworkIdentity : MonoBehaviour
    {
        static uint lastId;
        static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();

        [NonSerialized] NetworkInstanceId m_NetId;

        public NetworkInstanceId netId => m_NetId;

        void Awake()
        {
            if (m_NetId.IsEmpty())
            {
                m_NetId = new NetworkInstanceId(++lastId);
                spawned[m_NetId.Value] = this;
            }
        }

        void OnDestroy()
        {
            spawned.Remove(m_NetId.Value);
        }

        internal static GameObject Find(NetworkInstanceId id)
        {
            return spawned.TryGetValue(id.Value, out NetworkIdentity identity) && identity ? identity.gameObject : null;
        }
    }
}
