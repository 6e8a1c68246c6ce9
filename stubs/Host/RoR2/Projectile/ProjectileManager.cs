// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls. Launches
// projectiles: the game makes one when the content is loaded.

namespace RoR2.Projectile
{
    public class ProjectileManager : MonoBehaviour
    {
        public static ProjectileManager instance { get; set; }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>A copy of the prefab at the given place, owned by `owner` and on its team, with the given damage.</summary>
        public void FireProjectile(FireProjectileInfo fireProjectileInfo)
        {
            if (!fireProjectileInfo.projectilePrefab)
            {
                return;
            }
            GameObject projectile = Instantiate(fireProjectileInfo.projectilePrefab, fireProjectileInfo.position, fireProjectileInfo.rotation);
            GameObject owner = fireProjectileInfo.owner;

            ProjectileController controller = projectile.GetComponent<ProjectileController>();
            if (controller)
            {
                controller.owner = owner;
            }
            TeamFilter teamFilter = projectile.GetComponent<TeamFilter>();
            TeamComponent ownerTeam = owner ? owner.GetComponent<TeamComponent>() : null;
            if (teamFilter)
            {
                teamFilter.teamIndex = ownerTeam ? ownerTeam.teamIndex : TeamIndex.None;
            }
            ProjectileDamage projectileDamage = projectile.GetComponent<ProjectileDamage>();
            if (projectileDamage)
            {
                projectileDamage.damage = fireProjectileInfo.damage;
                projectileDamage.force = fireProjectileInfo.force;
                projectileDamage.crit = fireProjectileInfo.crit;
                projectileDamage.damageColorIndex = fireProjectileInfo.damageColorIndex;
            }
            NetworkServer.Spawn(projectile);
        }
    }
}
