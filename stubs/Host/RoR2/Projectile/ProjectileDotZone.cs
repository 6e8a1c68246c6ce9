// Stand-in for the game (Risk of Rain 2): not the real code. A lingering zone (a projectile left lying) that hurts the
// enemies inside its HitBoxGroup, a tick every 1 / `resetFrequency` seconds.

namespace RoR2.Projectile
{
    public class ProjectileDotZone : MonoBehaviour
    {
        /// <summary>Each tick's damage, as a share of the projectile's.</summary>
        public float damageCoefficient = 1f;
        /// <summary>Ticks a second.</summary>
        public float resetFrequency = 1f;
        private float untilTick;

        private void FixedUpdate()
        {
            untilTick -= Time.fixedDeltaTime;
            if (untilTick > 0f)
            {
                return;
            }
            untilTick = 1f / resetFrequency;
            ProjectileController controller = GetComponent<ProjectileController>();
            ProjectileDamage projectileDamage = GetComponent<ProjectileDamage>();
            TeamFilter teamFilter = GetComponent<TeamFilter>();
            new OverlapAttack
            {
                attacker = controller ? controller.owner : null,
                inflictor = gameObject,
                teamIndex = teamFilter ? teamFilter.teamIndex : TeamIndex.None,
                procCoefficient = controller ? controller.procCoefficient : 1f,
                damage = projectileDamage ? projectileDamage.damage * damageCoefficient : 0f,
                isCrit = projectileDamage && projectileDamage.crit,
                damageType = projectileDamage ? projectileDamage.damageType : default,
                hitBoxGroup = GetComponent<HitBoxGroup>(),
            }.Fire();
        }
    }
}
