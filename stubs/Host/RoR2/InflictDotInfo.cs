// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public struct InflictDotInfo
    {
        public GameObject attackerObject;
        public GameObject victimObject;
        public float? totalDamage { get; set; }
        public DotController.DotIndex dotIndex;
        public float damageMultiplier;
    }
}
