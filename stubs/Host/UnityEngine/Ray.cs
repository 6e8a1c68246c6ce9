// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 direction { get; set; }
        public Vector3 origin { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { }
        public Vector3 GetPoint(float p0) { return default; }
    }
}
