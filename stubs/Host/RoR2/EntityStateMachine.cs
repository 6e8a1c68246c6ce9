// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public void SetNextStateToMain() { }
        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName) { return default; }
        public void SetNextState(EntityState newNextState) { }
        public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority) { return default; }
        public bool IsInMainState() { return default; }
        public EntityState state { get; set; }
        public SerializableEntityStateType initialStateType;
        public SerializableEntityStateType mainStateType;
        public bool HasPendingState() { return default; }
        public object nextState;
        public void SetState(EntityState newState) { }
    }
}
