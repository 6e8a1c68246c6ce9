// Stand-in for the BepInEx mod loader: not the real code. A typed setting: its value, the file's or the default.

namespace BepInEx.Configuration
{
    public class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        internal ConfigEntry(string section, string key, T defaultValue, string description)
            : base(section, key, typeof(T), defaultValue, description)
        {
            value = defaultValue;
        }

        public T Value => value;

        internal override string GetSerializedValue() => Write(value);

        internal override void SetSerializedValue(string text)
        {
            if (TryRead(text, typeof(T), out object read))
                value = (T)read;
        }
    }
}
