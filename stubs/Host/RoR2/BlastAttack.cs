// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class BlastAttack
    {
        public Result Fire() { return default; }
        public float baseForce;
        public Vector3 position;
        public float radius;
        public float baseDamage;
        public float procCoefficient;
        public BlastAttack() { }
        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex;
        public AttackerFiltering attackerFiltering;
        public FalloffModel falloffModel;
        public bool crit;
        public DamageTypeCombo damageType;
        public Vector3 bonusForce;
        public DamageColorIndex damageColorIndex;
        public EffectIndex impactEffect;
        public enum FalloffModel
        {
            None,
        }
        public struct Result
        {
            public int hitCount;
        }
    }
}
