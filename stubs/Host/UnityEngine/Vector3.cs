// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public struct Vector3
    {
        public static Vector3 operator *(Vector3 a, float d) { return default; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return default; }
        public static Vector3 up { get; set; }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return default; }
        public float y;
        public float sqrMagnitude { get; set; }
        public static Vector3 zero { get; set; }
        public Vector3 normalized { get { return default; } }
        public Vector3(float x, float y, float z) { }
        public static Vector3 one { get; set; }
        public float x;
        public static Vector3 Lerp(Vector3 p0, Vector3 p1, float p2) { return default; }
        public static Vector3 forward { get; set; }
        public float z;
        public float magnitude { get; set; }
        public static Vector3 Cross(Vector3 p0, Vector3 p1) { return default; }
        public static Vector3 down { get; set; }
        public static Vector3 operator /(Vector3 a, float d) { return default; }
        public static Vector3 operator -(Vector3 a) { return default; }
        public static float Dot(Vector3 p0, Vector3 p1) { return default; }
        public static Vector3 right { get; set; }
        public static bool operator !=(Vector3 a, Vector3 b) { return default; }
        public Vector3 Normalize() { return default; }
        public static float Distance(Vector3 p0, Vector3 p1) { return default; }
        public static Vector3 ProjectOnPlane(Vector3 p0, Vector3 p1) { return default; }
        public static float SignedAngle(Vector3 p0, Vector3 p1, Vector3 p2) { return default; }
        public static float Angle(Vector3 p0, Vector3 p1) { return default; }
        public float this[int p0] { get { return default; } set { } }
        public static Vector3 operator *(float d, Vector3 a) { return default; }
        public static Vector3 RotateTowards(Vector3 p0, Vector3 p1, float p2, float p3) { return default; }
        public static Vector3 Scale(Vector3 p0, Vector3 p1) { return default; }
        public static Vector3 Slerp(Vector3 p0, Vector3 p1, float p2) { return default; }
        public static Vector3 ClampMagnitude(Vector3 p0, float p1) { return default; }
        public static bool operator ==(Vector3 a, Vector3 b) { return default; }
        public static Vector3 MoveTowards(Vector3 p0, Vector3 p1, float p2) { return default; }
        public static Vector3 back { get; set; }
    }
}
