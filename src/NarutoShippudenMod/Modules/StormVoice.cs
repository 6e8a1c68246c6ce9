using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using EntityStates;
using BepInEx.Configuration;

namespace NarutoShippudenMod.Modules
{
    public static class StormVoice
    {
        public static string Sfx(string[] p0, string p1) { return default; }
        public static void Say(GameObject speaker, string[] lines, float chance = 1f, bool interrupt = true) { }
        public static void SayInTurn(GameObject p0, string[] p1, string p2, bool p3) { }
        public static Func<GameObject, bool> silent;
        public static void Init(params string[] bankFiles) { }
    }
}
