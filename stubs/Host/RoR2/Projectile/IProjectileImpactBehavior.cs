// Stand-in for the game (Risk of Rain 2): not the real code. A projectile's component that is told when the
// projectile touches a collider.

namespace RoR2.Projectile
{
    public interface IProjectileImpactBehavior
    {
        void OnProjectileImpact(ProjectileImpactInfo impactInfo);
    }
}
