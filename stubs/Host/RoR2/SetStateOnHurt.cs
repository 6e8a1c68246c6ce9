// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // Puts a hurt body's "Body" machine into a stun (SetStun, or a hit flagged Stun1s or Shock5s); its other
    // machines idle meanwhile.
    public class SetStateOnHurt : NetworkBehaviour
    {
        public bool canBeStunned = true;
        public bool canBeHitStunned = true;
        public bool canBeFrozen = true;
        public EntityStateMachine targetStateMachine;
        public EntityStateMachine[] idleStateMachine;

        public void SetStun(float duration)
        {
            HealthComponent health = GetComponent<HealthComponent>();
            if (!canBeStunned || duration <= 0f || (health && !health.alive))
                return;
            EntityStateMachine machine = targetStateMachine ? targetStateMachine : EntityStateMachine.FindByCustomName(gameObject, "Body");
            if (!machine)
                return;
            // A stun already on is stretched rather than started again.
            if (machine.state is StunState stun)
            {
                stun.duration = Mathf.Max(stun.duration, stun.fixedAge + duration);
                return;
            }
            if (!machine.SetInterruptState(new StunState { duration = duration }, InterruptPriority.PrioritySkill))
                return;
            foreach (EntityStateMachine other in idleStateMachine ?? GetComponents<EntityStateMachine>())
            {
                if (other != machine)
                    other.SetNextState(new Idle());
            }
        }

        // Stands still until the time is up, then back to the machine's main state.
        public class StunState : EntityState
        {
            public float duration;

            public override void OnEnter()
            {
                base.OnEnter();
                if (characterMotor)
                    characterMotor.moveDirection = Vector3.zero;
            }

            public override void FixedUpdate()
            {
                base.FixedUpdate();
                if (fixedAge >= duration)
                    outer.SetNextStateToMain();
            }

            public override InterruptPriority GetMinimumInterruptPriority()
            {
                return InterruptPriority.PrioritySkill;
            }
        }
    }
}
