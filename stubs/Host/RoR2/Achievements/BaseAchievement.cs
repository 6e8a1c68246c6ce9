// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2.Achievements
{
    public class BaseAchievement
    {
        public void Grant() { }
        public virtual void OnBodyRequirementMet() { }
        public void SetServerTracked(bool p0) { }
        public virtual void OnBodyRequirementBroken() { }
        public virtual BodyIndex LookUpRequiredBodyIndex() { return default; }
    }
}
