// Stand-in for the game (Risk of Rain 2): not the real code. Runs one entity state at a time on an object:
// the initial state at Start, a next state applied at the start of the fixed frame, interrupts by priority.

namespace RoR2
{
    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType;
        public SerializableEntityStateType mainStateType;

        public EntityState state { get; private set; }

        // The state waiting for the next fixed frame; still set while the current state exits toward it.
        public EntityState nextState { get; private set; }

        // The priority the waiting state was set with.
        InterruptPriority nextStatePriority;

        // The object's components the states use, looked up once found. A copy of a prefab starts with its own,
        // empty: Instantiate leaves dictionaries to the new component's constructor.
        Dictionary<Type, Component> common = new Dictionary<Type, Component>();

        internal T Common<T>() where T : Component
        {
            if (common.TryGetValue(typeof(T), out Component found) && found)
            {
                return (T)found;
            }
            T component = GetComponent<T>();
            if (component)
            {
                common[typeof(T)] = component;
            }
            return component;
        }

        void Start()
        {
            if (state != null)
            {
                return;
            }
            if (nextState != null)
            {
                SetState(nextState);
                return;
            }
            Type type = initialStateType.stateType ?? mainStateType.stateType ?? typeof(Idle);
            SetState(EntityStateCatalog.InstantiateState(type));
        }

        void FixedUpdate()
        {
            if (nextState != null)
            {
                SetState(nextState);
            }
            state?.FixedUpdate();
        }

        void Update()
        {
            state?.Update();
        }

        void OnDestroy()
        {
            EntityState leaving = state;
            state = null;
            leaving?.OnExit();
        }

        public void SetNextState(EntityState newNextState)
        {
            SetNextState(newNextState, InterruptPriority.Any);
        }

        void SetNextState(EntityState newNextState, InterruptPriority priority)
        {
            newNextState.outer = this;
            nextState = newNextState;
            nextStatePriority = priority;
        }

        public void SetNextStateToMain()
        {
            SetNextState(EntityStateCatalog.InstantiateState(mainStateType.stateType ?? typeof(Idle)));
        }

        // The current state must allow it, and a waiting interrupt is only replaced by one at least as strong.
        public bool CanInterruptState(InterruptPriority interruptPriority)
        {
            if (nextState != null && interruptPriority < nextStatePriority)
            {
                return false;
            }
            return state == null || state.GetMinimumInterruptPriority() <= interruptPriority;
        }

        public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority)
        {
            if (!CanInterruptState(interruptPriority))
            {
                return false;
            }
            SetNextState(newNextState, interruptPriority);
            return true;
        }

        public void SetState(EntityState newState)
        {
            newState.outer = this;
            state?.OnExit();
            nextState = null;
            state = newState;
            string owner = gameObject.name;
            StandIn.Record.Add("state", owner + "/" + customName + ": " + newState.GetType().Name);
            newState.OnEnter();
        }

        public bool IsInMainState()
        {
            return state != null && state.GetType() == mainStateType.stateType;
        }

        public bool HasPendingState()
        {
            return nextState != null;
        }

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
        {
            foreach (EntityStateMachine machine in gameObject.GetComponents<EntityStateMachine>())
            {
                if (machine.customName == customName)
                {
                    return machine;
                }
            }
            return null;
        }
    }
}
