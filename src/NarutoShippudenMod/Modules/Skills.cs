using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace NarutoShippudenMod.Modules
{
    /// <summary>
    /// Skill slots, their families and the skill defs in them. Every def and family made here is
    /// handed to the game's content.
    /// </summary>
    internal static class Skills
    {
        /// <summary>
        /// Removes every GenericSkill from the body, so the families can be built again (a copied
        /// body starts with its original's slots). The SkillLocator still points at the removed
        /// slots until they are made again or set to null.
        /// </summary>
        public static void ClearGenericSkills(GameObject body)
        {
            foreach (GenericSkill skill in body.GetComponents<GenericSkill>())
            {
                Object.DestroyImmediate(skill);
            }
        }

        /// <summary>
        /// A new slot with an empty family of its own. The four skill slots are also set on the
        /// body's SkillLocator; SkillSlot.None makes a slot the locator doesn't know (such as a
        /// loadout row). A hidden slot is left out of the character select screen.
        /// </summary>
        public static GenericSkill CreateGenericSkillWithSkillFamily(GameObject body, SkillSlot slot, bool hidden = false)
        {
            SkillLocator skillLocator = body.GetComponent<SkillLocator>();
            switch (slot)
            {
                case SkillSlot.Primary:
                    return skillLocator.primary = CreateGenericSkillWithSkillFamily(body, "Primary", hidden);
                case SkillSlot.Secondary:
                    return skillLocator.secondary = CreateGenericSkillWithSkillFamily(body, "Secondary", hidden);
                case SkillSlot.Utility:
                    return skillLocator.utility = CreateGenericSkillWithSkillFamily(body, "Utility", hidden);
                case SkillSlot.Special:
                    return skillLocator.special = CreateGenericSkillWithSkillFamily(body, "Special", hidden);
                default:
                    return CreateGenericSkillWithSkillFamily(body, "Misc", hidden);
            }
        }

        /// <summary>
        /// The family's name is the body's name and the slot's ("…BodyPrimaryFamily"), so each
        /// body's families stay apart in the catalog.
        /// </summary>
        public static GenericSkill CreateGenericSkillWithSkillFamily(GameObject body, string familyName, bool hidden = false)
        {
            SkillFamily family = ScriptableObject.CreateInstance<SkillFamily>();
            family.name = body.name + familyName + "Family";
            family.variants = new SkillFamily.Variant[0];
            Content.AddSkillFamily(family);

            GenericSkill skill = body.AddComponent<GenericSkill>();
            skill.skillName = familyName;
            skill.hideInCharacterSelect = hidden;
            skill.skillFamily = family;
            return skill;
        }

        /// <summary>Appends the variants in order; the first variant of a family is its default.</summary>
        public static void AddSkillsToFamily(SkillFamily family, SkillDef[] skillDefs)
        {
            SkillFamily.Variant[] variants = new SkillFamily.Variant[family.variants.Length + skillDefs.Length];
            family.variants.CopyTo(variants, 0);
            for (int i = 0; i < skillDefs.Length; i++)
            {
                variants[family.variants.Length + i] = new SkillFamily.Variant { skillDef = skillDefs[i] };
            }
            family.variants = variants;
        }

        public static void AddPrimarySkills(GameObject body, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(body.GetComponent<SkillLocator>().primary.skillFamily, skillDefs);
        }

        public static void AddSecondarySkills(GameObject body, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(body.GetComponent<SkillLocator>().secondary.skillFamily, skillDefs);
        }

        public static void AddUtilitySkills(GameObject body, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(body.GetComponent<SkillLocator>().utility.skillFamily, skillDefs);
        }

        public static void AddSpecialSkills(GameObject body, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(body.GetComponent<SkillLocator>().special.skillFamily, skillDefs);
        }

        /// <summary>
        /// Gives the family's variants their unlockables in order: the first unlockable to the
        /// first variant, and so on. A null unlockable leaves that variant always available.
        /// </summary>
        public static void AddUnlockablesToFamily(SkillFamily family, params UnlockableDef[] unlockableDefs)
        {
            for (int i = 0; i < family.variants.Length && i < unlockableDefs.Length; i++)
            {
                family.variants[i].unlockableDef = unlockableDefs[i];
            }
        }

        public static SkillDef CreateSkillDef(SkillDefInfo skillDefInfo)
        {
            return CreateSkillDef<SkillDef>(skillDefInfo);
        }

        /// <summary>A def of type T with every setting of the info, added to the content.</summary>
        public static T CreateSkillDef<T>(SkillDefInfo skillDefInfo) where T : SkillDef
        {
            T skillDef = ScriptableObject.CreateInstance<T>();
            skillDef.name = skillDefInfo.skillName;

            skillDef.skillName = skillDefInfo.skillName;
            skillDef.skillNameToken = skillDefInfo.skillNameToken;
            skillDef.skillDescriptionToken = skillDefInfo.skillDescriptionToken;
            skillDef.keywordTokens = skillDefInfo.keywordTokens;
            skillDef.icon = skillDefInfo.skillIcon;

            skillDef.activationState = skillDefInfo.activationState;
            skillDef.activationStateMachineName = skillDefInfo.activationStateMachineName;
            skillDef.interruptPriority = skillDefInfo.interruptPriority;

            skillDef.baseRechargeInterval = skillDefInfo.baseRechargeInterval;
            skillDef.baseMaxStock = skillDefInfo.baseMaxStock;
            skillDef.rechargeStock = skillDefInfo.rechargeStock;
            skillDef.requiredStock = skillDefInfo.requiredStock;
            skillDef.stockToConsume = skillDefInfo.stockToConsume;

            skillDef.resetCooldownTimerOnUse = skillDefInfo.resetCooldownTimerOnUse;
            skillDef.fullRestockOnAssign = skillDefInfo.fullRestockOnAssign;
            skillDef.dontAllowPastMaxStocks = skillDefInfo.dontAllowPastMaxStocks;
            skillDef.beginSkillCooldownOnSkillEnd = skillDefInfo.beginSkillCooldownOnSkillEnd;
            skillDef.mustKeyPress = skillDefInfo.mustKeyPress;

            skillDef.isCombatSkill = skillDefInfo.isCombatSkill;
            skillDef.canceledFromSprinting = skillDefInfo.canceledFromSprinting;
            skillDef.cancelSprintingOnActivation = skillDefInfo.cancelSprintingOnActivation;
            skillDef.forceSprintDuringState = skillDefInfo.forceSprintDuringState;

            Content.AddSkillDef(skillDef);
            return skillDef;
        }
    }
}
