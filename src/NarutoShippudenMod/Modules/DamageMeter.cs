using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using EntityStates;
using BepInEx.Configuration;

namespace NarutoShippudenMod.Modules
{
    public static class DamageMeter
    {
        public static void Init(string label, Func<CharacterBody, bool> include) { }
        public static Func<DamageInfo, string> tag;
        public static Func<string> stageNote;
    }
}
