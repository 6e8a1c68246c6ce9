// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls. What
// ProjectileManager.FireProjectile launches, from where, for whom.

namespace RoR2.Projectile
{
    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject owner;
        public float damage;
        public float force;
        public bool crit;
        public DamageColorIndex damageColorIndex;
    }
}
