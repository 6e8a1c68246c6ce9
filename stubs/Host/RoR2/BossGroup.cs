// Stand-in for the game (Risk of Rain 2): not the real code. The bosses of an event, as one combat squad.

namespace RoR2
{
    public class BossGroup : MonoBehaviour
    {
        public CombatSquad combatSquad;
    }
}
