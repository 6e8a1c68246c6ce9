// Stand-in for the Unity engine: the game clock, moved only by StandIn.Engine's fixed steps.

namespace UnityEngine
{
    public class Time
    {
        static double clock;

        public static float fixedDeltaTime => StandIn.Engine.step;
        public static float deltaTime => StandIn.Engine.step;
        public static float unscaledDeltaTime => StandIn.Engine.step;
        public static float time => (float)clock;
        public static float fixedTime => (float)clock;
        public static float unscaledTime => (float)clock;

        internal static void Advance(double seconds)
        {
            clock += seconds;
        }

        internal static void Restart()
        {
            clock = 0;
        }
    }
}
