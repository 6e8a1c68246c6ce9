// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // A component beside a HealthComponent that sees each hit before it lands and may change or reject it.
    public interface IOnIncomingDamageServerReceiver
    {
        void OnIncomingDamageServer(DamageInfo damageInfo);
    }
}
