// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public struct Vector4
    {
        public Vector4(float x, float y, float z, float w) { }
        public float z;
        public float w;
    }
}
