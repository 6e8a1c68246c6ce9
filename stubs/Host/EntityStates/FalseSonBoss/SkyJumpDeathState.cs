// Stand-in for the game (Risk of Rain 2): not the real code. The False Son's death, which tells the world
// he was beaten.

namespace EntityStates.FalseSonBoss
{
    public class SkyJumpDeathState : GenericCharacterDeath
    {
        public static event Action falseSonDeathEvent;

        public override void OnEnter()
        {
            base.OnEnter();
            RaiseFalseSonDeathEvent();
        }

        // For the host driver, which has no False Son to kill.
        internal static void RaiseFalseSonDeathEvent()
        {
            falseSonDeathEvent?.Invoke();
        }
    }
}
