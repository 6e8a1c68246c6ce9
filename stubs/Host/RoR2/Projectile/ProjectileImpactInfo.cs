// Stand-in for the game (Risk of Rain 2): not the real code. What a projectile touched, and where.

namespace RoR2.Projectile
{
    public struct ProjectileImpactInfo
    {
        public Collider collider;
        public Vector3 estimatedPointOfImpact;
    }
}
