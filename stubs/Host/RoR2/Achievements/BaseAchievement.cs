// Stand-in for the game (Risk of Rain 2): not the real code. An achievement of the local user: with a required
// body, it hears when the user starts and stops playing that body; it may run a server tracker; a grant unlocks
// its reward in the profile.

namespace RoR2.Achievements
{
    public class BaseAchievement
    {
        public LocalUser localUser;
        public UserProfile userProfile;
        internal AchievementDef achievementDef;

        private BodyIndex requiredBodyIndex = BodyIndex.None;
        private bool meetsBodyRequirement;

        private BaseServerAchievement serverTracker;

        public virtual void OnInstall()
        {
            requiredBodyIndex = LookUpRequiredBodyIndex();
            if (requiredBodyIndex != BodyIndex.None)
            {
                localUser.onBodyChanged += UpdateBodyRequirement;
                UpdateBodyRequirement();
            }
        }

        public virtual void OnUninstall()
        {
            if (requiredBodyIndex != BodyIndex.None)
            {
                localUser.onBodyChanged -= UpdateBodyRequirement;
                if (meetsBodyRequirement)
                {
                    meetsBodyRequirement = false;
                    OnBodyRequirementBroken();
                }
            }
            SetServerTracked(false);
        }

        /// <summary>The body the user must play for the achievement to count; None for any.</summary>
        public virtual BodyIndex LookUpRequiredBodyIndex() { return BodyIndex.None; }

        public virtual void OnBodyRequirementMet() { }

        public virtual void OnBodyRequirementBroken() { }

        /// <summary>Starts or stops the achievement's server tracker (its serverTrackerType).</summary>
        public void SetServerTracked(bool p0)
        {
            if (p0 && serverTracker == null && achievementDef.serverTrackerType != null)
            {
                serverTracker = (BaseServerAchievement)Activator.CreateInstance(achievementDef.serverTrackerType, true);
                serverTracker.achievement = this;
                serverTracker.networkUser = localUser.currentNetworkUser;
                serverTracker.OnInstall();
            }
            else if (!p0 && serverTracker != null)
            {
                BaseServerAchievement tracker = serverTracker;
                serverTracker = null;
                tracker.OnUninstall();
            }
        }

        /// <summary>Earns the achievement: its reward is unlocked in the profile and it is uninstalled.</summary>
        public void Grant()
        {
            if (userProfile.HasAchievement(achievementDef.identifier))
                return;
            userProfile.AddAchievement(achievementDef.identifier);
            userProfile.GrantUnlockable(achievementDef.unlockableRewardIdentifier);
            AchievementManager.Uninstall(this);
        }

        private void UpdateBodyRequirement()
        {
            CharacterBody body = localUser.cachedBody;
            bool meets = body && body.bodyIndex == requiredBodyIndex;
            if (meets == meetsBodyRequirement)
                return;
            meetsBodyRequirement = meets;
            if (meets)
                OnBodyRequirementMet();
            else
                OnBodyRequirementBroken();
        }
    }
}
