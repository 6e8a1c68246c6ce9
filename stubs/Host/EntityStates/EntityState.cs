// Stand-in for the game (Risk of Rain 2): not the real code. The base of every entity state: what a state
// machine runs, with the body's common components at hand and its own age.

namespace EntityStates
{
    /// <summary>
    /// A state's base: it reaches the body's components through the state machine that runs it,
    /// counts its own age, and passes animation requests to the model's animator.
    /// </summary>
    public class EntityState
    {
        public EntityStateMachine outer;

        public float fixedAge { get; protected set; }
        public float age { get; protected set; }

        // There is one process here, host and client at once, so every state has authority.
        public bool isAuthority => true;

        public GameObject gameObject => outer ? outer.gameObject : null;
        public Transform transform => outer ? outer.transform : null;

        public CharacterBody characterBody => Common<CharacterBody>();
        public CharacterMotor characterMotor => Common<CharacterMotor>();
        public CharacterDirection characterDirection => Common<CharacterDirection>();
        public InputBankTest inputBank => Common<InputBankTest>();
        public SkillLocator skillLocator => Common<SkillLocator>();
        public HealthComponent healthComponent => Common<HealthComponent>();
        public ModelLocator modelLocator => Common<ModelLocator>();
        public CameraTargetParams cameraTargetParams => Common<CameraTargetParams>();

        public bool hasCharacterMotor => characterMotor;
        public bool hasCharacterDirection => characterDirection;
        public bool hasInputBank => inputBank;

        T Common<T>() where T : Component
        {
            return outer ? outer.Common<T>() : null;
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void FixedUpdate()
        {
            fixedAge += Time.fixedDeltaTime;
        }

        public virtual void Update()
        {
            age += Time.deltaTime;
        }

        public virtual InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Any;
        }

        public virtual void OnSerialize(NetworkWriter writer)
        {
        }

        public virtual void OnDeserialize(NetworkReader reader)
        {
        }

        public T GetComponent<T>() where T : Component
        {
            return outer ? outer.GetComponent<T>() : null;
        }

        public virtual TeamIndex GetTeam()
        {
            TeamComponent team = GetComponent<TeamComponent>();
            return team ? team.teamIndex : TeamIndex.None;
        }

        public virtual Transform GetModelTransform()
        {
            ModelLocator locator = modelLocator;
            return locator ? locator.modelTransform : null;
        }

        public virtual Animator GetModelAnimator()
        {
            Transform model = GetModelTransform();
            return model ? model.GetComponent<Animator>() : null;
        }

        public ChildLocator GetModelChildLocator()
        {
            Transform model = GetModelTransform();
            return model ? model.GetComponent<ChildLocator>() : null;
        }

        public virtual Transform FindModelChild(string childName)
        {
            ChildLocator locator = GetModelChildLocator();
            return locator ? locator.FindChild(childName) : null;
        }

        public AimAnimator GetAimAnimator()
        {
            Transform model = GetModelTransform();
            return model ? model.GetComponent<AimAnimator>() : null;
        }

        // The animator is an inert holder here; these only pass the request on to it when there is one.
        public void PlayAnimation(string layerName, string animationStateName)
        {
            Animator animator = GetModelAnimator();
            if (!animator)
            {
                return;
            }
            animator.Play(animationStateName, animator.GetLayerIndex(layerName), 0f);
        }

        public virtual void PlayCrossfade(string layerName, string animationStateName, float crossfadeDuration)
        {
            Animator animator = GetModelAnimator();
            if (!animator)
            {
                return;
            }
            animator.CrossFadeInFixedTime(animationStateName, crossfadeDuration, animator.GetLayerIndex(layerName));
        }

        /// <summary>
        /// In this stub the duration argument is ignored and the rate parameter stays at 1. In the
        /// game, the rate is set so that the clip lasts that duration.
        /// </summary>
        public virtual void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration)
        {
            Animator animator = GetModelAnimator();
            if (!animator)
            {
                return;
            }
            animator.SetFloat(playbackRateParam, 1f);
            animator.CrossFadeInFixedTime(animationStateName, crossfadeDuration, animator.GetLayerIndex(layerName));
        }

        public GameObject Instantiate(GameObject original, Transform parent)
        {
            return Object.Instantiate(original, parent);
        }

        public static void Destroy(GameObject obj)
        {
            Object.Destroy(obj);
        }

        public static void Destroy(GameObject obj, float delay)
        {
            Object.Destroy(obj, delay);
        }
    }
}
