// Stand-in for the BepInEx mod loader: not the real code; it holds only the members this plug-in calls.

namespace BepInEx.Configuration
{
    public class ConfigEntry<T> : ConfigEntryBase
    {
        public T Value { get; set; }
    }
}
