using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using EntityStates;
using BepInEx.Configuration;

namespace NarutoShippudenMod.Modules
{
    internal static class Asset
    {
        public static GameObject LoadEffect(AssetBundle p0, string p1, string p2, bool p3) { return default; }
        public static GameObject LoadEffect(AssetBundle p0, string p1) { return default; }
        public static GameObject LoadEffect(AssetBundle p0, string p1, bool p2) { return default; }
        public static void ConvertAllRenderersToHopooShader(GameObject p0) { }
        public static object LoadCrosshair(string p0) { return default; }
    }
}
