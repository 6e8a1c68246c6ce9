// Stand-in for the game (Risk of Rain 2): not the real code. A player's profile: the unlockables it has and the
// achievements it has earned.

namespace RoR2
{
    public class UserProfile
    {
        private readonly HashSet<string> unlockables = new HashSet<string>();
        private readonly HashSet<string> achievements = new HashSet<string>();

        /// <summary>Nothing to unlock (null) counts as had.</summary>
        public bool HasUnlockable(UnlockableDef unlockableDef)
        {
            return !unlockableDef || unlockables.Contains(unlockableDef.cachedName);
        }

        /// <summary>Unlocks it (recorded, kind "unlock", by name) unless it already was.</summary>
        public void GrantUnlockable(string unlockableName)
        {
            if (unlockableName != null && unlockables.Add(unlockableName))
                StandIn.Record.Add("unlock", unlockableName);
        }

        public bool HasAchievement(string achievementName)
        {
            return achievements.Contains(achievementName);
        }

        internal void AddAchievement(string achievementName)
        {
            achievements.Add(achievementName);
        }
    }
}
