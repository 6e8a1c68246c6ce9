// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2.Achievements
{
    public class BaseServerAchievement
    {
        public virtual void OnInstall() { }
        public virtual void OnUninstall() { }
        public NetworkUser networkUser;
        public void Grant() { }
    }
}
