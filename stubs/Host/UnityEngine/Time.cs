// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class Time
    {
        public static float fixedDeltaTime { get; set; }
        public static float fixedTime { get; set; }
        public static float deltaTime { get; set; }
        public static float time { get; set; }
        public static float unscaledTime { get; set; }
        public static float unscaledDeltaTime { get; set; }
    }
}
