using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using EntityStates;
using BepInEx.Configuration;

namespace NarutoShippudenMod.Modules
{
    public static class VoiceBox
    {
        public static object Hush(GameObject p0) { return default; }
    }
}
