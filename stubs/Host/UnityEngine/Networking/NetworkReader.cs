// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        public Vector3 ReadVector3() { return default; }
        public int ReadInt32() { return default; }
        public bool ReadBoolean() { return default; }
        public float ReadSingle() { return default; }
        public GameObject ReadGameObject() { return default; }
        public NetworkInstanceId ReadNetworkId() { return default; }
        public string ReadString() { return default; }
        public byte ReadByte() { return default; }
    }
}
