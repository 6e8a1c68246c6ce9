// Stand-in for the BepInEx mod loader: not the real code. The base of a plug-in: the loader gives it its
// logger and its config file before Awake.

using System.IO;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; private set; }
        public ConfigFile Config { get; private set; }

        // Built as the component is added, so they are there when Awake runs: the names come from the
        // class's [BepInPlugin], the file from Paths.ConfigPath.
        protected BaseUnityPlugin()
        {
            BepInPlugin metadata = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            string guid = metadata != null ? metadata.GUID : GetType().FullName;
            Logger = new ManualLogSource(metadata != null ? metadata.Name : GetType().Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, guid + ".cfg"));
        }
    }
}
