// Stand-in for the game (Risk of Rain 2): not the real code. The state a body enters when it dies: it stops
// moving, can't be interrupted, and takes the body away after a while.

namespace EntityStates
{
    public class GenericCharacterDeath : BaseState
    {
        const float bodyPreservationDuration = 2f;

        bool destroyed;

        public override void OnEnter()
        {
            base.OnEnter();
            if (hasCharacterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (hasCharacterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
            }
            if (!destroyed && fixedAge >= bodyPreservationDuration)
            {
                destroyed = true;
                Destroy(gameObject);
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }
    }
}
