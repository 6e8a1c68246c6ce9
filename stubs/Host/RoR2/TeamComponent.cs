// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class TeamComponent : NetworkBehaviour
    {
        public TeamIndex teamIndex { get; set; }
        public static ReadOnlyCollection<TeamComponent> GetTeamMembers(TeamIndex p0) { return default; }
        public CharacterBody body { get; set; }
    }
}
