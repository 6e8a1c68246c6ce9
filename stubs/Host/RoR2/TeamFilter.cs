// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // The team of a projectile or another object without a body.
    public class TeamFilter : NetworkBehaviour
    {
        public TeamIndex teamIndex { get; set; } = TeamIndex.None;
    }
}
