// Stand-in for the game (Risk of Rain 2): not the real code. A skill: what state it starts on which machine,
// and its stock and cooldown rules. GenericSkill runs it.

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
        public InterruptPriority interruptPriority = InterruptPriority.Any;

        public float baseRechargeInterval = 1f;
        public int baseMaxStock = 1;
        public int rechargeStock = 1;
        public int requiredStock = 1;
        public int stockToConsume = 1;
        public bool resetCooldownTimerOnUse;
        public bool fullRestockOnAssign = true;
        public bool dontAllowPastMaxStocks;
        public bool beginSkillCooldownOnSkillEnd;

        public bool cancelSprintingOnActivation = true;
        public bool forceSprintDuringState;
        public bool canceledFromSprinting;
        public bool isCombatSkill = true;
        public bool mustKeyPress;

        public class BaseSkillInstanceData
        {
        }

        public virtual BaseSkillInstanceData OnAssigned(GenericSkill skillSlot)
        {
            return null;
        }

        public virtual Sprite GetCurrentIcon(GenericSkill skillSlot)
        {
            return icon;
        }

        // Enough stock.
        public virtual bool IsReady(GenericSkill skillSlot)
        {
            return skillSlot.stock >= requiredStock;
        }

        // Ready, the skills not disabled, and the machine willing to be interrupted at this priority.
        public virtual bool CanExecute(GenericSkill skillSlot)
        {
            if (!IsReady(skillSlot))
            {
                return false;
            }
            CharacterBody body = skillSlot.characterBody;
            if (body && body.HasBuff(DLC2Content.Buffs.DisableAllSkills))
            {
                return false;
            }
            EntityStateMachine machine = skillSlot.stateMachine;
            return machine && machine.CanInterruptState(interruptPriority);
        }

        public virtual void OnExecute(GenericSkill skillSlot)
        {
            EntityStateMachine machine = skillSlot.stateMachine;
            EntityState state = InstantiateNextState(skillSlot);
            if (machine && state != null)
            {
                machine.SetInterruptState(state, interruptPriority);
            }
            CharacterBody body = skillSlot.characterBody;
            if (cancelSprintingOnActivation && body)
            {
                body.isSprinting = false;
            }
            skillSlot.stock -= stockToConsume;
            if (resetCooldownTimerOnUse)
            {
                skillSlot.rechargeStopwatch = 0f;
            }
            if (body)
            {
                body.OnSkillActivatedServer(skillSlot);
            }
        }

        // The activation state; a stepped state is told its step.
        protected virtual EntityState InstantiateNextState(GenericSkill skillSlot)
        {
            Type type = activationState.stateType;
            if (type == null)
            {
                return null;
            }
            EntityState state = EntityStateCatalog.InstantiateState(type);
            if (state is SteppedSkillDef.IStepSetter setter && skillSlot.skillInstanceData is SteppedSkillDef.InstanceData data)
            {
                setter.SetStep(data.step);
            }
            return state;
        }

        public virtual void OnFixedUpdate(GenericSkill skillSlot, float deltaTime)
        {
            skillSlot.RunRecharge(deltaTime);
            CharacterBody body = skillSlot.characterBody;
            if (!body || (!canceledFromSprinting && !forceSprintDuringState) || !IsInActivationState(skillSlot))
            {
                return;
            }
            if (canceledFromSprinting && body.isSprinting)
            {
                skillSlot.stateMachine.SetNextStateToMain();
            }
            else if (forceSprintDuringState)
            {
                body.isSprinting = true;
            }
        }

        internal bool IsInActivationState(GenericSkill skillSlot)
        {
            EntityStateMachine machine = skillSlot.stateMachine;
            return machine && machine.state != null && machine.state.GetType() == activationState.stateType;
        }
    }
}
