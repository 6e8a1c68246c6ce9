// Stand-in for the BepInEx mod loader: not the real code. A key setting, read through UnityEngine.Input; in the
// file it is the key's name.

namespace BepInEx.Configuration
{
    public struct KeyboardShortcut
    {
        public KeyboardShortcut(KeyCode mainKey)
        {
            MainKey = mainKey;
        }

        public KeyCode MainKey { get; set; }

        public override string ToString() => MainKey.ToString();

        public static KeyboardShortcut Deserialize(string text)
        {
            return new KeyboardShortcut((KeyCode)Enum.Parse(typeof(KeyCode), text.Trim(), true));
        }
    }
}
