// Stand-in for the BepInEx mod loader: not the real code. The loader's folders.

namespace BepInEx
{
    public static class Paths
    {
        public static string ConfigPath { get; set; }
    }
}
