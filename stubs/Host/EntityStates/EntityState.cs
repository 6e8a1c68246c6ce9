// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace EntityStates
{
    public class EntityState
    {
        public CharacterBody characterBody { get; set; }
        public GameObject gameObject { get; set; }
        public CharacterMotor characterMotor { get; set; }
        public float fixedAge { get; set; }
        public bool isAuthority { get; set; }
        public virtual void OnEnter() { }
        public virtual void FixedUpdate() { }
        public virtual void OnExit() { }
        public CharacterDirection characterDirection { get; set; }
        public EntityStateMachine outer;
        public virtual InterruptPriority GetMinimumInterruptPriority() { return default; }
        public virtual void PlayCrossfade(string p0, string p1, string p2, float p3, float p4) { }
        public virtual void OnSerialize(NetworkWriter writer) { }
        public virtual void OnDeserialize(NetworkReader reader) { }
        public virtual void Update() { }
        public virtual void PlayCrossfade(string p0, string p1, float p2) { }
        public virtual TeamIndex GetTeam() { return default; }
        public float age { get; set; }
        public InputBankTest inputBank { get; set; }
        public Transform transform { get; set; }
        public virtual Transform GetModelTransform() { return default; }
        public static void Destroy(GameObject p0) { }
        public virtual Transform FindModelChild(string p0) { return default; }
        public ModelLocator modelLocator { get; set; }
        public SkillLocator skillLocator { get; set; }
        public HealthComponent healthComponent { get; set; }
        public T GetComponent<T>() { return default; }
        public virtual Animator GetModelAnimator() { return default; }
        public CameraTargetParams cameraTargetParams { get; set; }
        public bool hasCharacterMotor { get; set; }
        public bool hasInputBank { get; set; }
        public bool hasCharacterDirection { get; set; }
        public GameObject Instantiate(GameObject p0, Transform p1) { return default; }
        public void PlayAnimation(string p0, string p1) { }
        public ChildLocator GetModelChildLocator() { return default; }
        public static void Destroy(GameObject p0, float p1) { }
        public AimAnimator GetAimAnimator() { return default; }
    }
}
