// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // A damage over time to start on a victim (DotController.InflictDot).
    public struct InflictDotInfo
    {
        public GameObject attackerObject;
        public GameObject victimObject;
        public DotController.DotIndex dotIndex;
        // The whole damage it deals over its duration; without it, half the attacker's damage a second.
        public float? totalDamage { get; set; }
        public float damageMultiplier;
    }
}
