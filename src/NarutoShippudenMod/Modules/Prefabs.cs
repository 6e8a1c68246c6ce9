using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using EntityStates;
using BepInEx.Configuration;

namespace NarutoShippudenMod.Modules
{
    internal static class Prefabs
    {
        public static void SetupHitBoxGroup(GameObject p0, string p1, Transform[] p2) { }
        public static GameObject CreateBlankMasterPrefab(GameObject p0, string p1) { return default; }
        public static void AddEntityStateMachine(GameObject p0, string p1) { }
        public static void ClearEntityStateMachines(GameObject p0) { }
        public static void AddMainEntityStateMachine(GameObject p0, string p1, Type p2, Type p3) { }
    }
}
