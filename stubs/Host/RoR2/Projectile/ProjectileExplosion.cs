// Stand-in for the game (Risk of Rain 2): not the real code. The base of exploding projectiles: the blast made from
// the projectile's damage, owner and team.

namespace RoR2.Projectile
{
    public class ProjectileExplosion : MonoBehaviour
    {
        public float blastRadius;
        /// <summary>The blast's damage and force, as a share of the projectile's.</summary>
        public float blastDamageCoefficient = 1f;
        public float blastProcCoefficient = 1f;
        public BlastAttack.FalloffModel falloffModel;
        /// <summary>Spawned where it explodes, sized by the blast radius.</summary>
        public GameObject explosionEffect;
        /// <summary>Spawned on each victim of the blast (it must be a registered effect).</summary>
        public GameObject blastImpactEffect;
        /// <summary>Kept, not acted on: the plug-in turns the child projectiles off.</summary>
        public bool fireChildren;
        public GameObject childrenProjectilePrefab;
        /// <summary>Kept, not acted on: the plug-in turns it off.</summary>
        public bool applyDot;

        protected void Detonate(Vector3 position)
        {
            ProjectileController controller = GetComponent<ProjectileController>();
            ProjectileDamage projectileDamage = GetComponent<ProjectileDamage>();
            TeamFilter teamFilter = GetComponent<TeamFilter>();
            if (explosionEffect)
            {
                EffectManager.SpawnEffect(explosionEffect, new EffectData { origin = position, scale = blastRadius }, true);
            }
            BlastAttack blast = new BlastAttack
            {
                attacker = controller ? controller.owner : null,
                inflictor = gameObject,
                teamIndex = teamFilter ? teamFilter.teamIndex : TeamIndex.None,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = position,
                radius = blastRadius,
                falloffModel = falloffModel,
                procCoefficient = (controller ? controller.procCoefficient : 1f) * blastProcCoefficient,
                impactEffect = EffectCatalog.FindEffectIndexFromPrefab(blastImpactEffect),
            };
            if (projectileDamage)
            {
                blast.baseDamage = projectileDamage.damage * blastDamageCoefficient;
                blast.baseForce = projectileDamage.force * blastDamageCoefficient;
                blast.crit = projectileDamage.crit;
                blast.damageType = projectileDamage.damageType;
                blast.damageColorIndex = projectileDamage.damageColorIndex;
            }
            blast.Fire();
        }
    }
}
