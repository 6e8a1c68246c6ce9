using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using EntityStates;
using BepInEx.Configuration;

namespace NarutoShippudenMod.Modules
{
    internal static class Config
    {
        public static string KeyLabel(string p0, bool p1) { return default; }
        public static ConfigEntry<KeyboardShortcut> BindAndOptions(string p0, string p1, KeyboardShortcut p2, string p3, bool p4) { return default; }
        public static bool GetKeyPressed(KeyboardShortcut p0) { return default; }
        public static bool DPadPressed(LocalUser p0, bool p1) { return default; }
    }
}
