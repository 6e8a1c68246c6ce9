// Stand-in for the BepInEx mod loader: not the real code; it holds only the members this plug-in calls.

namespace BepInEx.Configuration
{
    public struct KeyboardShortcut
    {
        public KeyboardShortcut(KeyCode p0) { }
        public KeyCode MainKey { get; set; }
    }
}
