// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class DamageInfo
    {
        public float damage;
        public DamageTypeCombo damageType;
        public float procCoefficient;
        public GameObject attacker;
        public Vector3 position;
        public GameObject inflictor;
        public DamageInfo() { }
        public bool crit;
        public Vector3 force;
        public DamageColorIndex damageColorIndex;
        public bool rejected;
        public HurtBox inflictedHurtbox;
        public ProcChainMask procChainMask;
    }
}
