// Stand-in for the game (Risk of Rain 2): not the real code. The game's own projectile prefabs that the plug-in builds
// on: the Elder Lemurian fireball (its thrown balls) and the Wandering Vagrant's tracking bomb (the rival's clashing
// ball, a projectile with a body that can be struck). There is no art, but those prefabs must still be what they are,
// so the blank host objects of those names get the parts the plug-in reads and sets on them.

namespace RoR2.Projectile
{
    internal static class HostProjectileArt
    {
        /// <summary>Called by UnityEngine.Resources for each blank host GameObject it makes.</summary>
        internal static void Furnish(GameObject prefab)
        {
            if (prefab.name == "VagrantTrackingBomb")
            {
                FurnishBomb(prefab);
                return;
            }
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

        // The bomb is a projectile and a body: its health, its team, and a hurt box it is struck on.
        private static void FurnishBomb(GameObject prefab)
        {
            prefab.AddComponent<ProjectileController>();
            prefab.AddComponent<TeamFilter>();
            prefab.AddComponent<Rigidbody>();
            prefab.AddComponent<CharacterBody>().baseMaxHealth = 100f;
            prefab.AddComponent<HealthComponent>();
            prefab.AddComponent<TeamComponent>();
            var hurtBoxObject = new GameObject("Hurtbox");
            hurtBoxObject.layer = LayerIndex.entityPrecise.intVal;
            hurtBoxObject.transform.SetParent(prefab.transform, false);
            hurtBoxObject.AddComponent<SphereCollider>().radius = 1f;
            HurtBox hurtBox = hurtBoxObject.AddComponent<HurtBox>();
            hurtBox.healthComponent = prefab.GetComponent<HealthComponent>();
            hurtBox.isBullseye = true;
        }
    }
}
