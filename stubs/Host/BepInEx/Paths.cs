// Stand-in for the BepInEx mod loader: not the real code. The loader's folders.

using System.IO;

namespace BepInEx
{
    public static class Paths
    {
        /// <summary>Where the plug-ins' .cfg files go; the host may point it elsewhere before loading.</summary>
        public static string ConfigPath { get; set; } = Path.Combine(Path.GetTempPath(), "BepInEx", "config");
    }
}
