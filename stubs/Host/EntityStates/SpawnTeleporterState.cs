// Stand-in for the game (Risk of Rain 2): not the real code. A body arriving on the stage: it holds still
// for a moment, then goes to its main state.

namespace EntityStates
{
    public class SpawnTeleporterState : BaseState
    {
        const float duration = 1f;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (hasCharacterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
            }
            if (fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }
    }
}
