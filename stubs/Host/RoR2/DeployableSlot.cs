// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // The game's own slots aren't used: every slot here is one R2API's DeployableAPI registered.
    public enum DeployableSlot
    {
    }
}
