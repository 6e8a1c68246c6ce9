// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // The teams' levels (all start at 1; nothing here gains experience). StandIn.Game makes the instance.
    public class TeamManager : MonoBehaviour
    {
        public static TeamManager instance { get; private set; }

        private readonly uint[] levels = new uint[(int)TeamIndex.Count];

        private void Awake()
        {
            instance = this;
            for (int i = 0; i < levels.Length; i++)
                levels[i] = 1;
        }

        private void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        public uint GetTeamLevel(TeamIndex team)
        {
            return team >= 0 && team < TeamIndex.Count ? levels[(int)team] : 1;
        }

        public static bool IsTeamEnemy(TeamIndex a, TeamIndex b)
        {
            return a != b;
        }
    }
}
