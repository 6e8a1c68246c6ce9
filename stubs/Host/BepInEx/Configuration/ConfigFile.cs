// Stand-in for the BepInEx mod loader: not the real code. A plug-in's config file.

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        public string ConfigFilePath { get; }

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) { return default; }
        public void Save() { }
        public void Reload() { }
    }
}
