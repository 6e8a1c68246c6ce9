// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // The master a minion (a summoned master) belongs to.
    public class MinionOwnership : NetworkBehaviour
    {
        public CharacterMaster ownerMaster;
    }
}
