using BepInEx.Configuration;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Modules
{
    /// <summary>The plug-in's config file and the keys it binds.</summary>
    internal static class Config
    {
        private static ConfigFile configFile;

        internal static void Init(ConfigFile file)
        {
            configFile = file;
        }

        /// <summary>
        /// Binds an entry in the config file. There is no in-game options menu: the entry is
        /// changed in the file, and one that needs a restart says so in its description.
        /// </summary>
        public static ConfigEntry<T> BindAndOptions<T>(string section, string name, T defaultValue, string description, bool restartRequired = false)
        {
            if (restartRequired)
            {
                description += " (restart required)";
            }
            return configFile.Bind(section, name, defaultValue, description);
        }

        /// <summary>
        /// The short text of a key for a HUD label ("LeftShift" → "LShift", "Alpha1" → "1"), with
        /// the D-pad's arrow beside it when the D-pad does the same.
        /// </summary>
        public static string KeyLabel(string keyText, bool dpadUp)
        {
            string label = keyText
                .Replace("Left", "L")
                .Replace("Right", "R")
                .Replace("Control", "Ctrl")
                .Replace("Alpha", "")
                .Replace("Keypad", "Num");
            return dpadUp ? label + "/↑" : label;
        }

        /// <summary>Whether the shortcut's key went down this frame.</summary>
        public static bool GetKeyPressed(KeyboardShortcut shortcut)
        {
            return Input.GetKeyDown(shortcut.MainKey);
        }

        /// <summary>Whether the user's gamepad D-pad went up (or down) this frame.</summary>
        public static bool DPadPressed(LocalUser user, bool up)
        {
            Rewired.Player player = user.inputPlayer;
            return player != null && player.GetButtonDown(up ? "DPadUp" : "DPadDown");
        }
    }
}
