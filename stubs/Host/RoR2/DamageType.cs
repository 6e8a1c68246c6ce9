// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public enum DamageType
    {
        Stun1s,
        BypassArmor,
        BypassBlock,
        IgniteOnHit,
        DoT,
        NonLethal,
        BypassOneShotProtection,
        Silent,
        Shock5s,
    }
}
