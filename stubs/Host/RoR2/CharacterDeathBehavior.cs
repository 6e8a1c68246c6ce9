// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // When its body dies: the death machine ("Body" unless set) is interrupted into deathState at Death
    // priority, the other machines idle. The death state takes the body away (destroys it) when it is done.
    public class CharacterDeathBehavior : MonoBehaviour
    {
        public EntityStateMachine deathStateMachine;
        public EntityStateMachine[] idleStateMachine;
        public SerializableEntityStateType deathState;

        // False when there is no death state to enter.
        internal bool OnDeath()
        {
            EntityStateMachine machine = deathStateMachine ? deathStateMachine : EntityStateMachine.FindByCustomName(gameObject, "Body");
            Type type = deathState.stateType;
            if (!machine || type == null)
                return false;
            machine.SetInterruptState((EntityState)Activator.CreateInstance(type), InterruptPriority.Death);
            EntityStateMachine[] idle = idleStateMachine ?? GetComponents<EntityStateMachine>();
            foreach (EntityStateMachine other in idle)
            {
                if (other && other != machine)
                    other.SetNextState(new Idle());
            }
            return true;
        }
    }
}
