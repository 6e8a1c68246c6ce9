// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public struct Quaternion
    {
        public static Quaternion identity { get; set; }
        public static Quaternion LookRotation(Vector3 p0) { return default; }
        public static Vector3 operator *(Quaternion a, Vector3 b) { return default; }
        public static Quaternion AngleAxis(float p0, Vector3 p1) { return default; }
        public static Quaternion operator *(Quaternion a, Quaternion b) { return default; }
        public static Quaternion Euler(float p0, float p1, float p2) { return default; }
        public static Quaternion LookRotation(Vector3 p0, Vector3 p1) { return default; }
        public static Quaternion FromToRotation(Vector3 p0, Vector3 p1) { return default; }
        public static Quaternion Slerp(Quaternion p0, Quaternion p1, float p2) { return default; }
        public static float Angle(Quaternion p0, Quaternion p1) { return default; }
        public static Quaternion Euler(Vector3 p0) { return default; }
    }
}
