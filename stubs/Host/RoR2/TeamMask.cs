// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // A set of teams, one bit a team.
    public struct TeamMask
    {
        public int mask;

        public static TeamMask all => new TeamMask { mask = (1 << (int)TeamIndex.Count) - 1 };

        public bool HasTeam(TeamIndex team)
        {
            return team >= 0 && team < TeamIndex.Count && (mask & (1 << (int)team)) != 0;
        }

        public void RemoveTeam(TeamIndex team)
        {
            if (team >= 0 && team < TeamIndex.Count)
                mask &= ~(1 << (int)team);
        }

        // Every team but this one.
        public static TeamMask GetEnemyTeams(TeamIndex team)
        {
            TeamMask enemies = all;
            enemies.RemoveTeam(team);
            return enemies;
        }
    }
}
