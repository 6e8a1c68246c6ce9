// Stand-in for the Unity engine: not the real code. The keyboard: the host presses and releases keys.

namespace UnityEngine
{
    public static class Input
    {
        public static bool GetKey(KeyCode key) { return default; }
        public static bool GetKeyDown(KeyCode key) { return default; }
        public static bool GetKeyUp(KeyCode key) { return default; }
    }
}
