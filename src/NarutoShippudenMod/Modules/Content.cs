using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using EntityStates;
using BepInEx.Configuration;

namespace NarutoShippudenMod.Modules
{
    internal static class Content
    {
        public static void AddEntityState(Type p0) { }
        public static BuffDef CreateAndAddBuff(string p0, Sprite p1, Color p2, bool p3, bool p4) { return default; }
        public static NetworkSounds CreateAndAddNetworkSounds(string p0) { return default; }
        public static void CreateAndAddEffectDef(GameObject p0) { }
        public static UnlockableDef CreateAndAddUnlockbleDef(string p0, string p1, Sprite p2) { return default; }
        public static void AddCharacterBodyPrefab(GameObject p0) { }
        public static void AddProjectilePrefab(GameObject p0) { }
        public static void AddItemDef(ItemDef p0) { }
        public static BuffDef CreateAndAddBuff(string p0, object p1, Color p2) { return default; }
    }
}
