using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using EntityStates;
using BepInEx.Configuration;

namespace NarutoShippudenMod.Modules
{
    internal static class Materials
    {
        public static Material LoadMaterial(AssetBundle p0, string p1) { return default; }
        public static void SetEmission(Material p0, float p1, Color p2) { }
        public static Material ConvertDefaultShaderToHopoo(Material p0) { return default; }
    }
}
