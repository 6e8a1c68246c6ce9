// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 size { get; set; }
        public void Encapsulate(Bounds p0) { }
        public void Encapsulate(Vector3 point) { }
        public Vector3 max { get; set; }
        public Vector3 min { get; set; }
        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Bounds(Vector3 p0, Vector3 p1) { }
    }
}
