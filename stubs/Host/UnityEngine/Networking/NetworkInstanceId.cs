// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine.Networking
{
    public struct NetworkInstanceId
    {
        public uint Value { get; set; }
        public NetworkInstanceId(uint p0) { }
    }
}
