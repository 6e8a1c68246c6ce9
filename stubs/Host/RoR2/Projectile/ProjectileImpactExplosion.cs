// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2.Projectile
{
    public class ProjectileImpactExplosion : ProjectileExplosion
    {
        public float blastRadius;
        public float blastDamageCoefficient;
        public float blastProcCoefficient;
        public BlastAttack.FalloffModel falloffModel;
        public bool destroyOnEnemy;
        public bool destroyOnWorld;
        public bool impactOnWorld;
        public bool timerAfterImpact;
        public float lifetime;
        public bool fireChildren;
        public object childrenProjectilePrefab;
        public bool applyDot;
        public GameObject explosionEffect;
        public object impactEffect;
        public GameObject blastImpactEffect;
        public string explosionSoundString;
    }
}
