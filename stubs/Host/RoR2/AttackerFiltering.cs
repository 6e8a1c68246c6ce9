// Stand-in for the game (Risk of Rain 2): not the real code. Whether an attack may hit its own attacker.

namespace RoR2
{
    public enum AttackerFiltering
    {
        /// <summary>The attacker is never hit; others pass the team filter.</summary>
        NeverHitSelf,
        /// <summary>Every hurt box in reach is hit, the attacker and its team included.</summary>
        AlwaysHit,
    }
}
