using EntityStates;
using NarutoShippudenMod.Modules;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace NarutoShippudenMod.Forms
{
    /// <summary>
    /// The loadout row that picks a body's form. Each form is a variant of a hidden slot's own
    /// family; the variant the player picks sits in that slot, and FormController.DefinitionOf
    /// uses the form whose choice it is.
    /// </summary>
    public static class FormChoice
    {
        /// <summary>
        /// A form's card in the row. It is only ever picked, never used: it does nothing when
        /// activated and takes no stock.
        /// </summary>
        public static SkillDef Variant(string skillName, string nameToken, string descriptionToken, Sprite icon)
        {
            return Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = skillName,
                skillNameToken = nameToken,
                skillDescriptionToken = descriptionToken,
                skillIcon = icon,
                activationState = new SerializableEntityStateType(typeof(Idle)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.Any,
                baseRechargeInterval = 0f,
                requiredStock = 0,
                stockToConsume = 0,
                isCombatSkill = false,
                cancelSprintingOnActivation = false
            });
        }

        /// <summary>
        /// The row on the body: its variants in order (the first is the default), each behind its
        /// unlockable (null: always open).
        /// </summary>
        public static void Add(GameObject bodyPrefab, SkillDef[] variants, UnlockableDef[] unlocks)
        {
            GenericSkill row = Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, "Form", true);
            Skills.AddSkillsToFamily(row.skillFamily, variants);
            Skills.AddUnlockablesToFamily(row.skillFamily, unlocks);
        }
    }
}
