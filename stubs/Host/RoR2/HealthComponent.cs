// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class HealthComponent : NetworkBehaviour
    {
        public bool alive { get; set; }
        public CharacterBody body { get; set; }
        public float fullHealth { get; set; }
        public float fullCombinedHealth { get; set; }
        public void TakeDamage(DamageInfo p0) { }
        public float health;
        public float combinedHealth { get; set; }
        public float Networkhealth;
        public void TakeDamageForce(Vector3 p0, bool p1, bool p2) { }
        public float Heal(float p0, ProcChainMask p1, bool p2) { return default; }
        public bool dontShowHealthbar;
        public float combinedHealthFraction { get; set; }
    }
}
