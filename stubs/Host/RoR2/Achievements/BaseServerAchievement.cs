// Stand-in for the game (Risk of Rain 2): not the real code. The server's half of an achievement: it watches the
// game for its network user and grants the achievement.

namespace RoR2.Achievements
{
    public class BaseServerAchievement
    {
        public NetworkUser networkUser;
        internal BaseAchievement achievement;

        public virtual void OnInstall() { }

        public virtual void OnUninstall() { }

        public void Grant()
        {
            achievement.Grant();
        }
    }
}
