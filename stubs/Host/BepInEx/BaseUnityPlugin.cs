// Stand-in for the BepInEx mod loader: not the real code. The base of a plug-in: the loader gives it its
// logger and its config file before Awake.

using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; private set; }
        public ConfigFile Config { get; private set; }
        public PluginInfo Info { get; private set; }

        protected BaseUnityPlugin()
        {
        }
    }
}
