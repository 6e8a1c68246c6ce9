// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // Flags: the plug-in combines them with | and tests them with & and HasFlag.
    [Flags]
    public enum DamageType
    {
        Generic = 0,
        Stun1s = 1 << 0,
        BypassArmor = 1 << 1,
        BypassBlock = 1 << 2,
        IgniteOnHit = 1 << 3,
        DoT = 1 << 4,
        NonLethal = 1 << 5,
        BypassOneShotProtection = 1 << 6,
        Silent = 1 << 7,
        Shock5s = 1 << 8,
    }
}
