// Stand-in for the game (Risk of Rain 2): not the real code. The achievements: the [RegisterAchievement] classes of
// the loaded assemblies, installed for the local user while a run lasts.

using System.Reflection;

namespace RoR2.Achievements
{
    internal sealed class AchievementDef
    {
        public string identifier;
        public string unlockableRewardIdentifier;
        public Type type;
        public Type serverTrackerType;
    }

    internal static class AchievementManager
    {
        internal static readonly List<AchievementDef> achievementDefs = new List<AchievementDef>();

        /// <summary>Finds the achievement classes in every loaded assembly.</summary>
        internal static void CollectAchievementDefs()
        {
            achievementDefs.Clear();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types)
                {
                    var attribute = type.GetCustomAttribute<RegisterAchievementAttribute>();
                    if (attribute == null || !typeof(BaseAchievement).IsAssignableFrom(type))
                        continue;
                    achievementDefs.Add(new AchievementDef
                    {
                        identifier = attribute.identifier,
                        unlockableRewardIdentifier = attribute.unlockableRewardIdentifier,
                        type = type,
                        serverTrackerType = attribute.serverTrackerType,
                    });
                }
            }
        }

        /// <summary>Installs for the user every achievement its profile has not earned yet.</summary>
        internal static void Install(LocalUser user)
        {
            foreach (AchievementDef def in achievementDefs)
            {
                if (user.userProfile.HasAchievement(def.identifier) || user.achievements.Any(a => a.achievementDef == def))
                    continue;
                var achievement = (BaseAchievement)Activator.CreateInstance(def.type, true);
                achievement.achievementDef = def;
                achievement.localUser = user;
                achievement.userProfile = user.userProfile;
                user.achievements.Add(achievement);
                achievement.OnInstall();
            }
        }

        internal static void Uninstall(LocalUser user)
        {
            foreach (BaseAchievement achievement in user.achievements.ToArray())
                Uninstall(achievement);
        }

        internal static void Uninstall(BaseAchievement achievement)
        {
            if (achievement.localUser.achievements.Remove(achievement))
                achievement.OnUninstall();
        }
    }
}
