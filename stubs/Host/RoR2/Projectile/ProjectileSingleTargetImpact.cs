// Stand-in for the game (Risk of Rain 2): not the real code. A projectile that deals its damage to the first enemy it
// touches and is destroyed; touching world geometry destroys it too.

namespace RoR2.Projectile
{
    public class ProjectileSingleTargetImpact : MonoBehaviour, IProjectileImpactBehavior
    {
        private bool done;

        public void OnProjectileImpact(ProjectileImpactInfo impactInfo)
        {
            if (done)
            {
                return;
            }
            HurtBox hurtBox = impactInfo.collider ? impactInfo.collider.GetComponent<HurtBox>() : null;
            if (hurtBox)
            {
                HealthComponent health = hurtBox.healthComponent;
                TeamFilter teamFilter = GetComponent<TeamFilter>();
                if (!health || teamFilter && !FriendlyFireManager.ShouldDirectHitProceed(health, teamFilter.teamIndex))
                {
                    return;
                }
                Hit(hurtBox, impactInfo.estimatedPointOfImpact);
            }
            done = true;
            Destroy(gameObject);
        }

        private void Hit(HurtBox hurtBox, Vector3 position)
        {
            ProjectileController controller = GetComponent<ProjectileController>();
            ProjectileDamage projectileDamage = GetComponent<ProjectileDamage>();
            DamageInfo damageInfo = new DamageInfo
            {
                attacker = controller ? controller.owner : null,
                inflictor = gameObject,
                procCoefficient = controller ? controller.procCoefficient : 1f,
                position = position,
                inflictedHurtbox = hurtBox,
            };
            if (projectileDamage)
            {
                damageInfo.damage = projectileDamage.damage;
                damageInfo.crit = projectileDamage.crit;
                damageInfo.force = transform.forward * projectileDamage.force;
                damageInfo.damageType = projectileDamage.damageType;
                damageInfo.damageColorIndex = projectileDamage.damageColorIndex;
            }
            HealthComponent health = hurtBox.healthComponent;
            health.TakeDamage(damageInfo);
            if (GlobalEventManager.instance)
            {
                if (!damageInfo.rejected)
                {
                    GlobalEventManager.instance.OnHitEnemy(damageInfo, health.gameObject);
                }
                GlobalEventManager.instance.OnHitAll(damageInfo, health.gameObject);
            }
        }
    }
}
