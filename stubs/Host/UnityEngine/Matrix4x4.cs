// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public struct Matrix4x4
    {
        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) { return default; }
        public Quaternion rotation { get { return default; } }
        public Vector3 MultiplyPoint3x4(Vector3 point) { return default; }
        public Matrix4x4 inverse { get { return default; } }
    }
}
