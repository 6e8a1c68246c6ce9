// Stand-in for the host: the engine's frame loop, which the example and the tests step.

namespace StandIn
{
    public static class Engine
    {
        /// <summary>One fixed frame: FixedUpdate, then Update and LateUpdate of every live behaviour, then due destroys.</summary>
        public static void Step() { }

        /// <summary>Steps until this much game time has passed.</summary>
        public static void Run(float seconds) { }

        /// <summary>Destroys every scene object and sets the clock back, for a fresh start.</summary>
        public static void Reset() { }
    }
}
