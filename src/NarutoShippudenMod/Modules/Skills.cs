using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using EntityStates;
using BepInEx.Configuration;

namespace NarutoShippudenMod.Modules
{
    internal static class Skills
    {
        public static SkillDef CreateSkillDef(SkillDefInfo info) { return CreateSkillDef<SkillDef>(info); }
        public static T CreateSkillDef<T>(SkillDefInfo info) where T : SkillDef { return default; }
        public static GenericSkill CreateGenericSkillWithSkillFamily(GameObject body, SkillSlot slot, bool hidden = false) { return default; }
        public static void ClearGenericSkills(GameObject body) { }
        public static void AddPrimarySkills(GameObject body, params SkillDef[] skills) { }
        public static void AddSecondarySkills(GameObject body, params SkillDef[] skills) { }
        public static void AddUtilitySkills(GameObject body, params SkillDef[] skills) { }
        public static void AddSpecialSkills(GameObject body, params SkillDef[] skills) { }
        public static void AddUnlockablesToFamily(SkillFamily family, params UnlockableDef[] unlocks) { }
    }
}
