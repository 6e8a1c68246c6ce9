using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using EntityStates;
using BepInEx.Configuration;

namespace NarutoShippudenMod.Modules
{
    internal static class Language
    {
        public static void Add(string p0, string p1) { }
        public static void Add(string p0, string p1, string p2) { }
    }
}
