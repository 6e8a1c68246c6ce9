// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls. Explodes
// its projectile on an impact (an enemy's hurt box, or world geometry), or when its timer runs out, then destroys it.

namespace RoR2.Projectile
{
    public class ProjectileImpactExplosion : ProjectileExplosion, IProjectileImpactBehavior
    {
        /// <summary>Explodes on touching an enemy.</summary>
        public bool destroyOnEnemy;
        /// <summary>Explodes on touching world geometry.</summary>
        public bool destroyOnWorld;
        /// <summary>Touching world geometry counts as an impact (it starts the timer when `timerAfterImpact`).</summary>
        public bool impactOnWorld;
        /// <summary>The timer runs from the first impact rather than from the launch.</summary>
        public bool timerAfterImpact;
        /// <summary>Seconds until it explodes by itself.</summary>
        public float lifetime;
        /// <summary>Spawned where it first touches something.</summary>
        public GameObject impactEffect;
        public string explosionSoundString;

        private float stopwatch;
        private bool impacted;
        private bool exploded;

        private void FixedUpdate()
        {
            if (timerAfterImpact && !impacted)
            {
                return;
            }
            stopwatch += Time.fixedDeltaTime;
            if (stopwatch >= lifetime)
            {
                Explode(transform.position);
            }
        }

        public void OnProjectileImpact(ProjectileImpactInfo impactInfo)
        {
            if (exploded)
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
                Impact(impactInfo);
                if (destroyOnEnemy)
                {
                    Explode(impactInfo.estimatedPointOfImpact);
                }
                return;
            }
            if (impactOnWorld)
            {
                Impact(impactInfo);
            }
            if (destroyOnWorld)
            {
                Explode(impactInfo.estimatedPointOfImpact);
            }
        }

        private void Impact(ProjectileImpactInfo impactInfo)
        {
            if (!impacted && impactEffect)
            {
                EffectManager.SpawnEffect(impactEffect, new EffectData { origin = impactInfo.estimatedPointOfImpact }, true);
            }
            impacted = true;
        }

        private void Explode(Vector3 position)
        {
            if (exploded)
            {
                return;
            }
            exploded = true;
            transform.position = position;
            Util.PlaySound(explosionSoundString, gameObject);
            Detonate(position);
            Destroy(gameObject);
        }
    }
}
