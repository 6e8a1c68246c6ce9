using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using EntityStates;
using BepInEx.Configuration;

namespace NarutoShippudenMod
{
    public static class Log
    {
        public static void Info(string p0) { }
        public static void Error(string p0) { }
        public static void Warning(string p0) { }
        public static void ErrorAssetBundle(string p0, string p1) { }
    }
}

// LinkBijuuFire.cs imports this namespace; nothing in it is called.
namespace NarutoShippudenMod.Misc
{
}
