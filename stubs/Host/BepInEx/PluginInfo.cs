// Stand-in for the BepInEx mod loader: not the real code. What the loader knows of a plug-in.

namespace BepInEx
{
    public class PluginInfo
    {
        public BepInPlugin Metadata { get; set; }
        public string Location { get; set; }
    }
}
