using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using EntityStates;
using BepInEx.Configuration;

namespace NarutoShippudenMod.Forms
{
    public static class FormChoice
    {
        public static SkillDef Variant(string p0, string p1, string p2, Sprite p3) { return default; }
        public static void Add(GameObject p0, SkillDef[] p1, UnlockableDef[] p2) { }
    }
}
