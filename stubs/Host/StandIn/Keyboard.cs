// Stand-in for the host: the keyboard, whose keys the example and the tests hold and release.
// UnityEngine.Input reads it: a key is "down" during the first frame stepped after it was pressed.

namespace StandIn
{
    public static class Keyboard
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> pressedFrame = new Dictionary<KeyCode, int>();

        public static void Hold(KeyCode key, bool down)
        {
            if (down == held.Contains(key))
            {
                return;
            }
            if (down)
            {
                held.Add(key);
                pressedFrame[key] = Engine.frameCount + 1;
            }
            else
            {
                held.Remove(key);
            }
        }

        internal static bool WentDown(KeyCode key) => pressedFrame.TryGetValue(key, out int frame) && frame == Engine.frameCount;

        /// <summary>Lets every key go, for a fresh start.</summary>
        internal static void Release()
        {
            held.Clear();
            pressedFrame.Clear();
        }
    }
}
