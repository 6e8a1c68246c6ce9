// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        public string[] keywordTokens;
        public Sprite icon;
        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public InterruptPriority interruptPriority;
        public float baseRechargeInterval;
        public int baseMaxStock;
        public int rechargeStock;
        public int requiredStock;
        public int stockToConsume;
        public bool resetCooldownTimerOnUse;
        public bool fullRestockOnAssign;
        public bool dontAllowPastMaxStocks;
        public bool beginSkillCooldownOnSkillEnd;
        public bool mustKeyPress;
        public bool isCombatSkill;
        public bool canceledFromSprinting;
        public bool cancelSprintingOnActivation;
        public bool forceSprintDuringState;
        public virtual void OnFixedUpdate(GenericSkill skillSlot, float deltaTime) { }
        public virtual Sprite GetCurrentIcon(GenericSkill skillSlot) { return default; }
        public virtual BaseSkillInstanceData OnAssigned(GenericSkill skillSlot) { return default; }
        public class BaseSkillInstanceData
        {
        }
    }
}
