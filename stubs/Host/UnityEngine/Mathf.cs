// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public struct Mathf
    {
        public static float Max(float a, float b) { return default; }
        public static float Clamp01(float p0) { return default; }
        public static float Lerp(float p0, float p1, float p2) { return default; }
        public static float Min(float a, float b) { return default; }
        public static float Sin(float p0) { return default; }
        public static float Abs(float v) { return default; }
        public static float Clamp(float v, float a, float b) { return default; }
        public static int Min(int a, int b) { return default; }
        public static float Cos(float p0) { return default; }
        public const float PI = 3.14159274f;
        public static float MoveTowards(float p0, float p1, float p2) { return default; }
        public static int Max(int a, int b) { return default; }
        public static int RoundToInt(float p0) { return default; }
        public static float SmoothStep(float p0, float p1, float p2) { return default; }
        public const float Deg2Rad = 0.0174532924f;
        public static float Repeat(float p0, float p1) { return default; }
        public static int Clamp(int v, int a, int b) { return default; }
        public static int FloorToInt(float p0) { return default; }
        public const float Infinity = float.PositiveInfinity;
        public const float Rad2Deg = 57.29578f;
        public static float Exp(float p0) { return default; }
        public static float InverseLerp(float p0, float p1, float p2) { return default; }
        public static float Pow(float p0, float p1) { return default; }
        public static float Sqrt(float p0) { return default; }
        public static float Atan2(float p0, float p1) { return default; }
        public static float Acos(float p0) { return default; }
        public static float Asin(float p0) { return default; }
        public static float Sign(float p0) { return default; }
        public static float DeltaAngle(float p0, float p1) { return default; }
        public static float MoveTowardsAngle(float p0, float p1, float p2) { return default; }
    }
}
