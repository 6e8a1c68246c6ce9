// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public struct Vector2
    {
        public Vector2(float x, float y) { }
        public static Vector2 operator *(Vector2 a, float d) { return default; }
        public float x;
        public float y;
        public static Vector2 operator +(Vector2 a, Vector2 b) { return default; }
        public static Vector2 zero { get; set; }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return default; }
        public Vector2 normalized { get { return default; } }
        public float magnitude { get; set; }
        public static Vector2 operator /(Vector2 a, float d) { return default; }
    }
}
