// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public struct Color32
    {
        public static implicit operator Color(Color32 c) { return default; }
        public static implicit operator Color32(Color c) { return default; }
        public Color32(byte r, byte g, byte b, byte a) { }
    }
}
