// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class CharacterBody : NetworkBehaviour
    {
        public Texture portraitIcon;
        public Color bodyColor;
        public GameObject defaultCrosshairPrefab;
        public Transform aimOriginTransform;
        public float baseAttackSpeed;
        public float baseCrit;
        public float baseAcceleration;
        public float baseJumpPower;
        public Vector3 corePosition { get; set; }
        public HealthComponent healthComponent { get; set; }
        public Vector3 footPosition { get; set; }
        public CharacterMaster master { get; set; }
        public TeamComponent teamComponent { get; set; }
        public bool HasBuff(BuffDef p0) { return default; }
        public float radius { get; set; }
        public ModelLocator modelLocator { get; set; }
        public void AddTimedBuff(BuffDef p0, float p1) { }
        public int GetBuffCount(BuffDef p0) { return default; }
        public static ReadOnlyCollection<CharacterBody> readOnlyInstancesList { get; set; }
        public CharacterMotor characterMotor { get; set; }
        public void SetBuffCount(BuffIndex p0, int p1) { }
        public float damage { get; set; }
        public Rigidbody rigidbody;
        public void ClearTimedBuffs(BuffDef p0) { }
        public BodyIndex bodyIndex;
        public void AddBuff(BuffDef p0) { }
        public void RemoveBuff(BuffDef p0) { }
        public CharacterDirection characterDirection { get; set; }
        public bool isPlayerControlled { get; set; }
        public bool isChampion { get; set; }
        public bool isBoss { get; set; }
        public HurtBox mainHurtBox { get; set; }
        public bool isSprinting { get; set; }
        public Inventory inventory { get; set; }
        public BodyFlags bodyFlags;
        public float maxHealth { get; set; }
        public bool RollCrit() { return default; }
        public string subtitleNameToken;
        public InputBankTest inputBank { get; set; }
        public bool hasEffectiveAuthority { get; set; }
        public string baseNameToken;
        public event Action<GenericSkill> onSkillActivatedServer;
        public SkillLocator skillLocator { get; set; }
        public bool isFlying { get; set; }
        public int skinIndex;
        public SerializableEntityStateType preferredInitialStateType;
        public void MarkAllStatsDirty() { }
        public void AddItemBehavior<T>(object p0) { }
        public float crit { get; set; }
        public Transform coreTransform;
        public float baseMaxHealth;
        public float levelMaxHealth;
        public float baseArmor;
        public string GetDisplayName() { return default; }
        public void AddTimedBuff(BuffDef p0, float p1, int p2) { }
        public bool isElite { get; set; }
        public bool shouldAim;
        public float moveSpeed { get; set; }
        public float baseRegen;
        public float levelRegen;
        public float levelArmor;
        public float baseDamage;
        public float levelDamage;
        public float baseMoveSpeed;
        public float levelMoveSpeed;
        public int baseJumpCount;
        public HullClassification hullClassification;
        public GameObject preferredPodPrefab;
        public float level { get; set; }
        public static event Action<CharacterBody> onBodyStartGlobal;
        public static event Action<CharacterBody> onBodyInventoryChangedGlobal;
        public float armor { get; set; }
        public float attackSpeed { get; set; }
        public bool outOfCombat { get; set; }
        public float sprintingSpeedMultiplier;
        public class ItemBehavior : MonoBehaviour
        {
            public CharacterBody body;
            public int stack;
            public GameObject gameObject;
            public GameObject Instantiate(GameObject p0, Transform p1) { return default; }
            public void Destroy(GameObject p0, float p1) { }
            public void Destroy(GameObject p0) { }
        }
        public enum BodyFlags
        {
            IgnoreFallDamage,
            ImmuneToExecutes,
        }
    }
}
