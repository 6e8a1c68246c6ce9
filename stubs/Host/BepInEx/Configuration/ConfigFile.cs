// Stand-in for the BepInEx mod loader: not the real code. A plug-in's config file, in the loader's .cfg layout:
// a [Section] line, then for each setting its description lines and "Key = value".

using System.IO;
using System.Text;

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();
        // What the file held when it was opened: "section\nkey" -> value text.
        private readonly Dictionary<string, string> stored = new Dictionary<string, string>();

        public string ConfigFilePath { get; }

        /// <summary>Opens the file; the settings bound later take the values it holds.</summary>
        public ConfigFile(string configPath)
        {
            ConfigFilePath = configPath;
            if (!File.Exists(ConfigFilePath))
                return;

            string section = "";
            foreach (string raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals > 0)
                    stored[section + "\n" + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
        }

        /// <summary>The setting's entry: the value the file holds for it, or the default; the file is saved with it.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            foreach (ConfigEntryBase known in entries)
                if (known.Section == section && known.Key == key)
                    return (ConfigEntry<T>)known;

            var entry = new ConfigEntry<T>(section, key, defaultValue, description);
            if (stored.TryGetValue(section + "\n" + key, out string text))
                entry.SetSerializedValue(text);
            entries.Add(entry);
            Save();
            return entry;
        }

        public void Save()
        {
            var text = new StringBuilder();
            foreach (string section in entries.Select(e => e.Section).Distinct())
            {
                text.Append('[').Append(section).Append("]\n\n");
                foreach (ConfigEntryBase entry in entries.Where(e => e.Section == section))
                {
                    if (!string.IsNullOrEmpty(entry.Description))
                        text.Append("## ").Append(entry.Description.Replace("\n", "\n## ")).Append('\n');
                    text.Append("# Setting type: ").Append(entry.SettingType.Name).Append('\n');
                    text.Append("# Default value: ").Append(ConfigEntryBase.Write(entry.DefaultValue)).Append('\n');
                    text.Append(entry.Key).Append(" = ").Append(entry.GetSerializedValue()).Append("\n\n");
                }
            }
            string folder = Path.GetDirectoryName(ConfigFilePath);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllText(ConfigFilePath, text.ToString());
        }
    }
}
