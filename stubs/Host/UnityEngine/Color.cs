// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public struct Color
    {
        public Color(float r, float g, float b) { }
        public Color(float r, float g, float b, float a) { }
        public static Color white { get; set; }
        public static Color operator *(Color a, float b) { return default; }
        public float a;
        public float r;
        public float g;
        public float b;
        public static Color Lerp(Color p0, Color p1, float p2) { return default; }
        public static Color red { get; set; }
        public static Color black { get; set; }
    }
}
