// Stand-in for the game (Risk of Rain 2): not the real code. One skill slot of a body: the skill it holds
// (the loadout's choice, or an override while one is set), its stock and its recharge.

namespace RoR2
{
    /// <summary>
    /// Holds one skill slot: the set calls work out which skill is current, each new skill's stock
    /// is capped or refilled, and RunRecharge refills stock as its stopwatch passes the recharge
    /// interval.
    /// </summary>
    public class GenericSkill : MonoBehaviour
    {
        public enum SkillOverridePriority
        {
            Contextual,
        }

        struct SkillOverride
        {
            public object source;
            public SkillDef skillDef;
            public SkillOverridePriority priority;
        }

        public string skillName;
        public SkillFamily skillFamily { get; set; }
        public bool hideInCharacterSelect;

        public int stock;
        public float rechargeStopwatch;
        public SkillDef.BaseSkillInstanceData skillInstanceData;

        public SkillDef baseSkill { get; private set; }
        public SkillDef skillDef { get; private set; }

        // Made again in Awake, so that a copy of a prefab never shares the prefab's list.
        List<SkillOverride> overrides = new List<SkillOverride>();

        public CharacterBody characterBody => GetComponent<CharacterBody>();

        // The machine the skill's states run on.
        public EntityStateMachine stateMachine => skillDef ? EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName) : null;

        /// <summary>
        /// The maximum is only the skill's base stock in this stub, while the game also adds the
        /// stocks the body grants, as from Backup Magazine.
        /// </summary>
        public int maxStock => skillDef ? skillDef.baseMaxStock : 1;
        public int rechargeStock => skillDef ? skillDef.rechargeStock : 1;
        /// <summary>
        /// The interval is only the skill's base interval in this stub, while the game lowers it by
        /// the body's cooldown reductions.
        /// </summary>
        public float finalRechargeInterval => skillDef ? skillDef.baseRechargeInterval : 0f;
        public bool mustKeyPress => skillDef && skillDef.mustKeyPress;
        public float cooldownRemaining => stock >= maxStock ? 0f : Mathf.Max(0f, finalRechargeInterval - rechargeStopwatch);

        void Awake()
        {
            overrides = new List<SkillOverride>();
            if (!baseSkill && skillFamily)
            {
                SetBaseSkill(skillFamily.defaultSkillDef);
            }
        }

        void FixedUpdate()
        {
            if (skillDef)
            {
                skillDef.OnFixedUpdate(this, Time.fixedDeltaTime);
            }
        }

        // The loadout's choice for this slot.
        public void SetBaseSkill(SkillDef newBaseSkill)
        {
            baseSkill = newBaseSkill;
            Assign();
        }

        public void SetSkillOverride(object source, SkillDef newSkillDef, SkillOverridePriority priority)
        {
            overrides.Add(new SkillOverride { source = source, skillDef = newSkillDef, priority = priority });
            Assign();
        }

        public void UnsetSkillOverride(object source, SkillDef oldSkillDef, SkillOverridePriority priority)
        {
            int index = overrides.FindLastIndex(o => o.source == source && o.skillDef == oldSkillDef && o.priority == priority);
            if (index < 0)
            {
                return;
            }
            overrides.RemoveAt(index);
            Assign();
        }

        // The highest priority override wins, the latest among equals; without one, the base skill.
        void Assign()
        {
            SkillDef wanted = baseSkill;
            SkillOverridePriority best = default;
            bool found = false;
            foreach (SkillOverride o in overrides)
            {
                if (!found || o.priority >= best)
                {
                    wanted = o.skillDef;
                    best = o.priority;
                    found = true;
                }
            }
            if (wanted == skillDef)
            {
                return;
            }
            skillDef = wanted;
            skillInstanceData = skillDef ? skillDef.OnAssigned(this) : null;
            rechargeStopwatch = 0f;
            if (skillDef && skillDef.fullRestockOnAssign)
            {
                stock = maxStock;
            }
            else
            {
                stock = Mathf.Min(stock, maxStock);
            }
        }

        public bool IsReady()
        {
            return skillDef && skillDef.IsReady(this);
        }

        public bool CanExecute()
        {
            return skillDef && skillDef.CanExecute(this);
        }

        public bool ExecuteIfReady()
        {
            if (!CanExecute())
            {
                return false;
            }
            skillDef.OnExecute(this);
            return true;
        }

        public void AddOneStock()
        {
            if (skillDef && skillDef.dontAllowPastMaxStocks && stock >= maxStock)
            {
                return;
            }
            stock++;
            if (stock >= maxStock)
            {
                rechargeStopwatch = 0f;
            }
        }

        // Below the full stock the stopwatch runs; each full interval gives rechargeStock back.
        internal void RunRecharge(float deltaTime)
        {
            if (stock >= maxStock || rechargeStock <= 0)
            {
                return;
            }
            if (skillDef.beginSkillCooldownOnSkillEnd && skillDef.IsInActivationState(this))
            {
                return;
            }
            rechargeStopwatch += deltaTime;
            float interval = finalRechargeInterval;
            while (stock < maxStock && rechargeStopwatch >= interval)
            {
                stock = Mathf.Min(maxStock, stock + rechargeStock);
                rechargeStopwatch = stock >= maxStock ? 0f : rechargeStopwatch - interval;
            }
        }
    }
}
