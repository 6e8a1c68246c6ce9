// Stand-in for the host: the keyboard, whose keys the example and the tests hold and release.
// UnityEngine.Input reads it: a key is "down" during the first frame stepped after it was pressed,
// "up" during the first frame stepped after it was released.

namespace StandIn
{
    public static class Keyboard
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> pressedFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> releasedFrame = new Dictionary<KeyCode, int>();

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
                releasedFrame[key] = Engine.frameCount + 1;
            }
        }

        internal static bool IsHeld(KeyCode key) => held.Contains(key);

        internal static bool WentDown(KeyCode key) => pressedFrame.TryGetValue(key, out int frame) && frame == Engine.frameCount;

        internal static bool WentUp(KeyCode key) => releasedFrame.TryGetValue(key, out int frame) && frame == Engine.frameCount;

        /// <summary>Lets every key go, for a fresh start.</summary>
        internal static void Release()
        {
            held.Clear();
            pressedFrame.Clear();
            releasedFrame.Clear();
        }
    }
}
