// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public struct LayerMask
    {
        public static implicit operator int(LayerMask m) { return default; }
        public static implicit operator LayerMask(int i) { return default; }
    }
}
