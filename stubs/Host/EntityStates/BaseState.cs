// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace EntityStates
{
    public class BaseState : EntityState
    {
        protected void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax) { }
        public float damageStat;
        public virtual bool RollCrit() { return default; }
        public virtual Ray GetAimRay() { return default; }
        public bool isGrounded { get; set; }
        public virtual void StartAimMode(float p0, bool p1) { }
        public float attackSpeedStat;
        public HitBoxGroup FindHitBoxGroup(string p0) { return default; }
        public void StartAimMode(float p0) { }
        public float moveSpeedStat;
    }
}
