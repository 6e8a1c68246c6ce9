// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public struct Rect
    {
        public Rect(int p0, int p1, int p2, int p3) { }
        public float height { get; set; }
    }
}
