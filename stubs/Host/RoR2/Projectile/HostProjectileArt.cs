// Stand-in for the game (Risk of Rain 2): not the real code. The game's own projectile prefab that the plug-in builds
// its thrown balls on (the Elder Lemurian fireball). There is no art, but that prefab must still be a projectile, so
// the blank host object of that name gets the parts the plug-in reads and sets on it.

namespace RoR2.Projectile
{
    internal static class HostProjectileArt
    {
        /// <summary>Called by UnityEngine.Resources for each blank host GameObject it makes.</summary>
        internal static void Furnish(GameObject prefab)
        {
            if (prefab.name != "LemurianBigFireball")
            {
                return;
            }
            prefab.AddComponent<ProjectileController>();
            prefab.AddComponent<TeamFilter>();
            prefab.AddComponent<ProjectileDamage>();
            ProjectileSimple simple = prefab.AddComponent<ProjectileSimple>();
            simple.desiredForwardSpeed = 60f;
            prefab.AddComponent<SphereCollider>().radius = 1f;
            ProjectileImpactExplosion explosion = prefab.AddComponent<ProjectileImpactExplosion>();
            explosion.blastRadius = 3f;
            explosion.destroyOnEnemy = true;
            explosion.destroyOnWorld = true;
            explosion.impactOnWorld = true;
            explosion.lifetime = 5f;
        }
    }
}
