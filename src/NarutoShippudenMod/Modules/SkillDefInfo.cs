/*
 * Holds the settings for one skill, with field defaults for a bare instance and a constructor that
 * fills the common settings.
 */
using EntityStates;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Modules
{
    internal class SkillDefInfo
    {
        public string skillName;

        public string skillNameToken;

        public string skillDescriptionToken;

        public Sprite skillIcon;

        /// <summary>
        /// Empty rather than null by default; only the constructor, for agile skills, puts a
        /// keyword here.
        /// </summary>
        public string[] keywordTokens = System.Array.Empty<string>();

        public SerializableEntityStateType activationState;

        public string activationStateMachineName;

        public InterruptPriority interruptPriority;

        public float baseRechargeInterval;

        public bool resetCooldownTimerOnUse;

        public bool dontAllowPastMaxStocks;

        public bool beginSkillCooldownOnSkillEnd;

        public bool mustKeyPress;

        public bool canceledFromSprinting;

        public bool forceSprintDuringState;

        /// <summary>
        /// These stock defaults of 1 hold only for the parameterless constructor.
        /// </summary>
        public int baseMaxStock = 1;

        public int rechargeStock = 1;

        public int requiredStock = 1;

        public int stockToConsume = 1;

        public bool fullRestockOnAssign = true;

        public bool isCombatSkill = true;

        public bool cancelSprintingOnActivation = true;

        public SkillDefInfo()
        {
        }

        /// <summary>
        /// Unlike the field defaults, this sets required and consumed stock to 0, any interrupt
        /// priority and no recharge, so the skill needs and uses no stock; agile skills also get
        /// the agile keyword and keep sprinting on activation.
        /// </summary>
        public SkillDefInfo(string skillName, string skillNameToken, string skillDescriptionToken, Sprite skillIcon, SerializableEntityStateType activationState, string activationStateMachineName = "Weapon", bool agile = false)
        {
            this.skillName = skillName;
            this.skillNameToken = skillNameToken;
            this.skillDescriptionToken = skillDescriptionToken;
            this.skillIcon = skillIcon;
            this.activationState = activationState;
            this.activationStateMachineName = activationStateMachineName;
            cancelSprintingOnActivation = !agile;
            if (agile)
                keywordTokens = new string[] { "KEYWORD_AGILE" };

            interruptPriority = InterruptPriority.Any;
            isCombatSkill = true;
            baseRechargeInterval = 0f;
            requiredStock = 0;
            stockToConsume = 0;
        }
    }

}
