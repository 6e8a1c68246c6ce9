// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public static class Random
    {
        public static float Range(float a, float b) { return default; }
        public static float value { get; set; }
        public static Vector3 insideUnitSphere { get; set; }
        public static int Range(int a, int b) { return default; }
        public static Vector2 insideUnitCircle { get; set; }
    }
}
