// Stand-in for the BepInEx mod loader: not the real code. A setting of a config file, whatever its type.

using System.Globalization;

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        internal string Section { get; }
        internal string Key { get; }
        internal string Description { get; }
        internal Type SettingType { get; }
        internal object DefaultValue { get; }

        internal ConfigEntryBase(string section, string key, Type settingType, object defaultValue, string description)
        {
            Section = section;
            Key = key;
            SettingType = settingType;
            DefaultValue = defaultValue;
            Description = description;
        }

        internal abstract string GetSerializedValue();

        /// <summary>Takes the value from its text form; text that does not read as the type leaves it as it was.</summary>
        internal abstract void SetSerializedValue(string text);

        internal static string Write(object value)
        {
            if (value is bool flag)
                return flag ? "true" : "false";
            if (value is IFormattable formattable && !(value is Enum))
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            return value == null ? "" : value.ToString();
        }

        internal static bool TryRead(string text, Type type, out object value)
        {
            value = null;
            try
            {
                // In this stub a string setting is read and written as the bare text, while the
                // BepInEx loader's own converter escapes backslashes and line breaks in strings.
                if (type == typeof(string))
                    value = text;
                else if (type == typeof(KeyboardShortcut))
                    value = KeyboardShortcut.Deserialize(text);
                else if (type.IsEnum)
                    value = Enum.Parse(type, text, true);
                else
                    value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException)
            {
                return false;
            }
        }
    }
}
