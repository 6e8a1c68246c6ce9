// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class SetStateOnHurt : NetworkBehaviour
    {
        public EntityStateMachine targetStateMachine;
        public EntityStateMachine[] idleStateMachine;
        public bool canBeStunned;
        public void SetStun(float p0) { }
        public bool canBeHitStunned;
        public bool canBeFrozen;
    }
}
