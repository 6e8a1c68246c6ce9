using System.IO;
using BepInEx;
using NarutoShippudenMod.Survivors.NarutoShippuden;
using R2API.Utils;

namespace NarutoShippudenMod
{
    /// <summary>
    /// The plug-in the mod loader wakes: it hands the log and the config file to the mod, builds
    /// the survivor with everything it brings (forms, clones, items, the rival, the bonds), and
    /// hands the mod's console commands to the game.
    /// </summary>
    [BepInDependency("com.bepis.r2api")]
    [BepInPlugin(GUID, MODNAME, VERSION)]
    public class NarutoShippudenPlugin : BaseUnityPlugin
    {
        public const string GUID = "com.Quanenia.NarutoShippudenMod";
        public const string MODNAME = "NarutoShippudenMod";
        public const string VERSION = "1.0.0";

        /// <summary>The plug-in's folder: the asset bundle and the sound banks are beside it.</summary>
        internal static string folder = Path.GetDirectoryName(typeof(NarutoShippudenPlugin).Assembly.Location);

        private void Awake()
        {
            Log.Init(Logger);
            Modules.Config.Init(Config);

            new NarutoShippudenSurvivor().Initialize();

            CommandHelper.AddToConsoleWhenReady();
        }
    }
}
