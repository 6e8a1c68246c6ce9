// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // A component beside a HealthComponent that is told of each hit that landed.
    public interface IOnTakeDamageServerReceiver
    {
        void OnTakeDamageServer(DamageReport damageReport);
    }
}
