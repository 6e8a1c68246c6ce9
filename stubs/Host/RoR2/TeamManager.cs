// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class TeamManager : MonoBehaviour
    {
        public static bool IsTeamEnemy(TeamIndex p0, TeamIndex p1) { return default; }
    }
}
