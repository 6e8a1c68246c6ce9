// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // A character in the world: its stats (base and per level, recomputed through R2API's stat hook and the
    // On.RoR2.CharacterBody.RecalculateStats hook when marked dirty), its buffs and timed buffs, its parts on
    // the same object, and the master that spawned it.
    public class CharacterBody : NetworkBehaviour
    {
        private static readonly List<CharacterBody> instancesList = new List<CharacterBody>();

        public static ReadOnlyCollection<CharacterBody> readOnlyInstancesList { get; } = instancesList.AsReadOnly();

        public static event Action<CharacterBody> onBodyStartGlobal;
        public static event Action<CharacterBody> onBodyInventoryChangedGlobal;

        // Raised by GenericSkill when one of this body's skills is used.
        public event Action<GenericSkill> onSkillActivatedServer;

        public string baseNameToken;
        public string subtitleNameToken;
        public BodyIndex bodyIndex = BodyIndex.None;
        public BodyFlags bodyFlags;
        public HullClassification hullClassification;
        public GameObject preferredPodPrefab;
        public SerializableEntityStateType preferredInitialStateType;
        public Transform coreTransform;
        public Texture portraitIcon;
        public Color bodyColor = Color.white;
        public GameObject defaultCrosshairPrefab;
        public Transform aimOriginTransform;
        public int skinIndex;
        public bool shouldAim;

        // Base stats, and what each level after the first adds.
        public float baseMaxHealth = 100f;
        public float levelMaxHealth;
        public float baseRegen;
        public float levelRegen;
        public float baseArmor;
        public float levelArmor;
        public float baseDamage = 12f;
        public float levelDamage;
        public float baseAttackSpeed = 1f;
        public float baseCrit = 1f;
        public float baseMoveSpeed = 7f;
        public float levelMoveSpeed;
        public float baseAcceleration = 80f;
        public float baseJumpPower = 15f;
        public int baseJumpCount = 1;
        public float sprintingSpeedMultiplier = 1.45f;

        // The stats as last computed.
        public float level { get; private set; } = 1f;
        public float maxHealth { get; private set; }
        public float regen { get; private set; }
        public float armor { get; private set; }
        public float damage { get; private set; }
        public float attackSpeed { get; private set; }
        public float crit { get; private set; }
        public float moveSpeed { get; private set; }
        public float acceleration { get; private set; }
        public float jumpPower { get; private set; }
        public int maxJumpCount { get; private set; }

        public bool isChampion { get; set; }
        public bool isBoss { get; set; }
        public bool isElite { get; set; }

        [Flags]
        public enum BodyFlags
        {
            None = 0,
            IgnoreFallDamage = 1,
            ImmuneToExecutes = 2,
        }

        // An item's effect on the body that holds it (AddItemBehavior).
        public class ItemBehavior : MonoBehaviour
        {
            public CharacterBody body;
            public int stack;
        }

        private class TimedBuff
        {
            public BuffIndex buffIndex;
            public float timer;
        }

        // Made in Awake, so a copy of a body never shares them with its original.
        private int[] buffs;
        private List<TimedBuff> timedBuffs;

        private bool statsDirty = true;
        private bool _isSprinting;
        private float outOfCombatStopwatch;

        private HealthComponent _healthComponent;
        private TeamComponent _teamComponent;
        private SkillLocator _skillLocator;
        private InputBankTest _inputBank;
        private CharacterMotor _characterMotor;
        private CharacterDirection _characterDirection;
        private ModelLocator _modelLocator;
        private Rigidbody _rigidbody;
        private HurtBox _mainHurtBox;

        public HealthComponent healthComponent => Sibling(ref _healthComponent);
        public TeamComponent teamComponent => Sibling(ref _teamComponent);
        public SkillLocator skillLocator => Sibling(ref _skillLocator);
        public InputBankTest inputBank => Sibling(ref _inputBank);
        public CharacterMotor characterMotor => Sibling(ref _characterMotor);
        public CharacterDirection characterDirection => Sibling(ref _characterDirection);
        public ModelLocator modelLocator => Sibling(ref _modelLocator);
        public Rigidbody rigidbody => Sibling(ref _rigidbody);

        private T Sibling<T>(ref T cache) where T : Component
        {
            if (!cache)
                cache = GetComponent<T>();
            return cache;
        }

        // The master that spawned it (CharacterMaster.SpawnBody); none for a body placed on its own.
        public CharacterMaster master { get; internal set; }

        public Inventory inventory => master ? master.inventory : null;

        public bool isPlayerControlled => master && master.playerCharacterMasterController;

        // A body without a motor flies.
        public bool isFlying => !characterMotor;

        // Everything has authority here: one process is host, server and client.
        public bool hasEffectiveAuthority => true;

        public bool isSprinting
        {
            get => _isSprinting;
            set
            {
                if (_isSprinting == value)
                    return;
                _isSprinting = value;
                statsDirty = true;
            }
        }

        // True after 5 s without dealing or taking damage.
        public bool outOfCombat => outOfCombatStopwatch >= 5f;

        public Vector3 corePosition => coreTransform ? coreTransform.position : transform.position;

        // The bottom of the body's capsule, or its position without one.
        public Vector3 footPosition
        {
            get
            {
                CapsuleCollider capsule = GetComponent<CapsuleCollider>();
                if (!capsule)
                    return transform.position;
                float half = Mathf.Max(capsule.height * 0.5f, capsule.radius);
                return transform.TransformPoint(capsule.center + Vector3.down * half);
            }
        }

        public float radius
        {
            get
            {
                CapsuleCollider capsule = GetComponent<CapsuleCollider>();
                return capsule ? capsule.radius * Mathf.Abs(transform.lossyScale.x) : 1f;
            }
        }

        // The model's main hurt box, or the first hurt box under the body.
        public HurtBox mainHurtBox
        {
            get
            {
                if (!_mainHurtBox)
                {
                    Transform model = modelLocator ? modelLocator.modelTransform : null;
                    HurtBoxGroup group = model ? model.GetComponent<HurtBoxGroup>() : null;
                    _mainHurtBox = group && group.mainHurtBox ? group.mainHurtBox : GetComponentInChildren<HurtBox>(false);
                }
                return _mainHurtBox;
            }
        }

        private void Awake()
        {
            buffs = new int[BuffCatalog.buffCount];
            timedBuffs = new List<TimedBuff>();
            statsDirty = true;
        }

        private void OnEnable()
        {
            if (!instancesList.Contains(this))
                instancesList.Add(this);
        }

        private void OnDisable()
        {
            instancesList.Remove(this);
        }

        private void Start()
        {
            if (statsDirty)
                RecalculateStats();
            onBodyStartGlobal?.Invoke(this);
        }

        private void FixedUpdate()
        {
            outOfCombatStopwatch += Time.fixedDeltaTime;

            foreach (TimedBuff timed in timedBuffs.ToArray())
            {
                timed.timer -= Time.fixedDeltaTime;
                if (timed.timer <= 0f)
                {
                    timedBuffs.Remove(timed);
                    ChangeBuffCount(timed.buffIndex, -1);
                }
            }

            if (statsDirty)
                RecalculateStats();
        }

        private float TeamLevel()
        {
            return TeamManager.instance && teamComponent ? TeamManager.instance.GetTeamLevel(teamComponent.teamIndex) : 1f;
        }

        public void MarkAllStatsDirty()
        {
            statsDirty = true;
        }

        // Computes the stats through the hooks; a raised max health raises health by as much.
        public void RecalculateStats()
        {
            float oldMaxHealth = maxHealth;
            statsDirty = false;
            On.RoR2.CharacterBody.CallRecalculateStats(this, body => body.ComputeStats());
            if (healthComponent)
                healthComponent.OnMaxHealthRaised(maxHealth - oldMaxHealth);
        }

        private void ComputeStats()
        {
            level = TeamLevel();
            float levels = level - 1f;
            R2API.RecalculateStatsAPI.StatHookEventArgs args = R2API.RecalculateStatsAPI.Ask(this);

            maxHealth = (baseMaxHealth + levelMaxHealth * levels) * args.healthTotalMult;
            regen = baseRegen + levelRegen * levels + args.baseRegenAdd;
            armor = baseArmor + levelArmor * levels + args.armorAdd;
            damage = (baseDamage + levelDamage * levels) * (1f + args.damageMultAdd);
            attackSpeed = baseAttackSpeed * (1f + args.attackSpeedMultAdd);
            crit = baseCrit;

            // Slow60 leaves 40% of the speed; Entangle roots.
            float reduction = args.moveSpeedReductionMultAdd + (HasBuff(RoR2Content.Buffs.Slow60) ? 1.5f : 0f);
            moveSpeed = (baseMoveSpeed + levelMoveSpeed * levels) * (1f + args.moveSpeedMultAdd) / (1f + reduction);
            if (isSprinting)
                moveSpeed *= sprintingSpeedMultiplier;
            if (HasBuff(RoR2Content.Buffs.Entangle))
                moveSpeed = 0f;

            acceleration = baseAcceleration;
            jumpPower = baseJumpPower;
            maxJumpCount = baseJumpCount;
        }

        public bool RollCrit()
        {
            return Util.CheckRoll(crit, master);
        }

        public string GetDisplayName()
        {
            return Language.GetString(baseNameToken);
        }

        // Buffs: a count per buff. A timed buff is a stack that goes when its timer runs out.

        public bool HasBuff(BuffDef buffDef)
        {
            return GetBuffCount(buffDef) > 0;
        }

        public int GetBuffCount(BuffDef buffDef)
        {
            return buffDef ? GetBuffCount(buffDef.buffIndex) : 0;
        }

        private int GetBuffCount(BuffIndex buffIndex)
        {
            int i = (int)buffIndex;
            return buffs != null && i >= 0 && i < buffs.Length ? buffs[i] : 0;
        }

        public void AddBuff(BuffDef buffDef)
        {
            if (buffDef)
                ChangeBuffCount(buffDef.buffIndex, 1);
        }

        public void RemoveBuff(BuffDef buffDef)
        {
            if (buffDef)
                ChangeBuffCount(buffDef.buffIndex, -1);
        }

        // A stackable buff gains a stack with its own timer; another is refreshed if it is on already.
        public void AddTimedBuff(BuffDef buffDef, float duration)
        {
            if (!buffDef || buffDef.buffIndex == BuffIndex.None || timedBuffs == null)
                return;
            if (!buffDef.canStack)
            {
                TimedBuff on = timedBuffs.Find(t => t.buffIndex == buffDef.buffIndex);
                if (on != null)
                {
                    on.timer = Mathf.Max(on.timer, duration);
                    return;
                }
            }
            timedBuffs.Add(new TimedBuff { buffIndex = buffDef.buffIndex, timer = duration });
            AddBuff(buffDef);
        }

        // At most maxStacks timed stacks: past that the stack nearest its end is refreshed instead.
        public void AddTimedBuff(BuffDef buffDef, float duration, int maxStacks)
        {
            if (!buffDef || buffDef.buffIndex == BuffIndex.None || timedBuffs == null)
                return;
            List<TimedBuff> stacks = timedBuffs.FindAll(t => t.buffIndex == buffDef.buffIndex);
            if (buffDef.canStack && stacks.Count >= maxStacks && stacks.Count > 0)
            {
                TimedBuff oldest = stacks.OrderBy(t => t.timer).First();
                oldest.timer = duration;
                return;
            }
            AddTimedBuff(buffDef, duration);
        }

        // Takes off the timed stacks of this buff.
        public void ClearTimedBuffs(BuffDef buffDef)
        {
            if (!buffDef || timedBuffs == null)
                return;
            foreach (TimedBuff timed in timedBuffs.FindAll(t => t.buffIndex == buffDef.buffIndex))
            {
                timedBuffs.Remove(timed);
                ChangeBuffCount(timed.buffIndex, -1);
            }
        }

        private void ChangeBuffCount(BuffIndex buffIndex, int change)
        {
            SetBuffCount(buffIndex, GetBuffCount(buffIndex) + change);
        }

        public void SetBuffCount(BuffIndex buffIndex, int count)
        {
            BuffDef buffDef = BuffCatalog.GetBuffDef(buffIndex);
            if (!buffDef || buffs == null)
                return;
            count = Mathf.Max(0, count);
            int i = (int)buffIndex;
            if (i >= buffs.Length)
                Array.Resize(ref buffs, BuffCatalog.buffCount);
            int old = buffs[i];
            if (old == count)
                return;
            buffs[i] = count;
            statsDirty = true;

            string change = count > old ? " +" + buffDef.name + " (" + count + ")" : count > 0 ? " -" + buffDef.name + " (" + count + ")" : " -" + buffDef.name;
            StandIn.Record.Add("buff", gameObject.name + change);

            if (old == 0)
                On.RoR2.CharacterBody.CallOnBuffFirstStackGained(this, buffDef, (body, def) => body.OnBuffFirstStackGained(def));
        }

        // The game does nothing of its own here; the hook is what matters.
        private void OnBuffFirstStackGained(BuffDef buffDef)
        {
        }

        // Adds the item's behaviour at a stack above zero (or updates its stack), and removes it at zero.
        public void AddItemBehavior<T>(int stack) where T : ItemBehavior
        {
            T behavior = GetComponent<T>();
            if (stack > 0)
            {
                if (!behavior)
                {
                    behavior = gameObject.AddComponent<T>();
                    behavior.body = this;
                }
                behavior.stack = stack;
            }
            else if (behavior)
            {
                Destroy(behavior);
            }
        }

        internal void OnInventoryChanged()
        {
            statsDirty = true;
            onBodyInventoryChangedGlobal?.Invoke(this);
        }

        internal void OnSkillActivatedServer(GenericSkill skill)
        {
            onSkillActivatedServer?.Invoke(skill);
        }

        // Dealing or taking damage keeps a body in combat.
        internal void OnCombat()
        {
            outOfCombatStopwatch = 0f;
        }
    }
}
