// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // One hit, handed to HealthComponent.TakeDamage.
    public class DamageInfo
    {
        public float damage;
        public bool crit;
        public GameObject attacker;
        public GameObject inflictor;
        public Vector3 position;
        public Vector3 force;
        public float procCoefficient = 1f;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
        // Set to turn the hit away (by a damage receiver or a TakeDamageProcess hook).
        public bool rejected;
        public HurtBox inflictedHurtbox;
        public ProcChainMask procChainMask;

        // R2API's modded damage types (DamageAPI), and the damage over time a tick comes from (DotController).
        internal readonly HashSet<R2API.DamageAPI.ModdedDamageType> moddedDamageTypes = new HashSet<R2API.DamageAPI.ModdedDamageType>();
        internal DotController.DotIndex dotIndex = DotController.DotIndex.None;
    }
}
