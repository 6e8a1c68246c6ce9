// Stand-in for the Unity engine: keyboard input, read from StandIn.Keyboard.

using StandIn;

namespace UnityEngine
{
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Keyboard.WentDown(key);
    }
}
