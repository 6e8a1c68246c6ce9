// Stand-in for the BepInEx mod loader: not the real code. A typed setting: setting its value saves the file.

namespace BepInEx.Configuration
{
    public class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        internal ConfigEntry(ConfigFile file, string section, string key, T defaultValue, string description)
            : base(file, section, key, typeof(T), defaultValue, description)
        {
            value = defaultValue;
        }

        public T Value
        {
            get => value;
            set
            {
                this.value = value;
                File.Save();
            }
        }

        internal override string GetSerializedValue() => Write(value);

        internal override void SetSerializedValue(string text)
        {
            if (TryRead(text, typeof(T), out object read))
                value = (T)read;
        }
    }
}
