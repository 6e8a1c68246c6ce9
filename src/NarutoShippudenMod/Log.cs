using BepInEx.Logging;

namespace NarutoShippudenMod
{
    // The plug-in's log: the loader's ManualLogSource, handed over by the plug-in in Awake.
    public static class Log
    {
        private static ManualLogSource logSource;

        internal static void Init(ManualLogSource source)
        {
            logSource = source;
        }

        public static void Info(string message) => logSource?.LogInfo(message);

        public static void Warning(string message) => logSource?.LogWarning(message);

        public static void Error(string message) => logSource?.LogError(message);

        public static void ErrorAssetBundle(string assetName, string bundleName)
        {
            Error($"failed to load asset {assetName} from the asset bundle {bundleName}");
        }
    }
}

// LinkBijuuFire.cs imports this namespace; nothing in it is called.
namespace NarutoShippudenMod.Misc
{
}
