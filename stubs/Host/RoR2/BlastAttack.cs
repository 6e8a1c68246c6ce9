// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls. An area
// hit: every hurt box within `radius` of `position` that passes the filters, once per HealthComponent.

namespace RoR2
{
    public class BlastAttack
    {
        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex;
        public AttackerFiltering attackerFiltering;
        public Vector3 position;
        public float radius;
        // None is the only model the plug-in uses: every victim takes the full damage and force.
        public FalloffModel falloffModel;
        public float baseDamage;
        /// <summary>Force pushing each victim straight away from `position`.</summary>
        public float baseForce;
        /// <summary>Force added to every victim as it is.</summary>
        public Vector3 bonusForce;
        public bool crit;
        public float procCoefficient = 1f;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
        /// <summary>An effect spawned on each victim.</summary>
        public EffectIndex impactEffect = EffectIndex.Invalid;
        /// <summary>R2API's modded damage types (DamageAPI.AddModdedDamageType), copied into each DamageInfo dealt.</summary>
        internal readonly HashSet<R2API.DamageAPI.ModdedDamageType> moddedDamageTypes = new HashSet<R2API.DamageAPI.ModdedDamageType>();

        public BlastAttack() { }

        public enum FalloffModel
        {
            /// <summary>Full damage and force across the whole radius.</summary>
            None,
        }

        public struct Result
        {
            public int hitCount;
        }

        public Result Fire()
        {
            // The nearest hurt box of each HealthComponent in reach.
            Dictionary<HealthComponent, HurtBox> nearest = new Dictionary<HealthComponent, HurtBox>();
            foreach (Collider collider in Physics.OverlapSphere(position, radius, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
            {
                HurtBox hurtBox = collider.GetComponent<HurtBox>();
                HealthComponent health = hurtBox ? hurtBox.healthComponent : null;
                if (!health || !health.alive || !Passes(health))
                {
                    continue;
                }
                if (!nearest.TryGetValue(health, out HurtBox known) || DistanceTo(hurtBox) < DistanceTo(known))
                {
                    nearest[health] = hurtBox;
                }
            }
            foreach (HurtBox hurtBox in nearest.Values)
            {
                Hit(hurtBox);
            }
            return new Result { hitCount = nearest.Count };
        }

        // The filtering is about the attacker alone: AlwaysHit hits it too, NeverHitSelf spares it; others go by team.
        private bool Passes(HealthComponent health)
        {
            if (health.gameObject == attacker)
            {
                return attackerFiltering == AttackerFiltering.AlwaysHit;
            }
            return FriendlyFireManager.ShouldSplashHitProceed(health, teamIndex);
        }

        private float DistanceTo(HurtBox hurtBox)
        {
            return (hurtBox.transform.position - position).sqrMagnitude;
        }

        private void Hit(HurtBox hurtBox)
        {
            HealthComponent health = hurtBox.healthComponent;
            Vector3 hitPosition = hurtBox.transform.position;
            Vector3 away = hitPosition - position;
            DamageInfo damageInfo = new DamageInfo
            {
                attacker = attacker,
                inflictor = inflictor,
                damage = baseDamage,
                crit = crit,
                procCoefficient = procCoefficient,
                damageType = damageType,
                damageColorIndex = damageColorIndex,
                position = hitPosition,
                force = away.normalized * baseForce + bonusForce,
                inflictedHurtbox = hurtBox,
            };
            damageInfo.moddedDamageTypes.UnionWith(moddedDamageTypes);
            health.TakeDamage(damageInfo);
            if (GlobalEventManager.instance)
            {
                // OnHitEnemy passes over a rejected hit itself.
                GlobalEventManager.instance.OnHitEnemy(damageInfo, health.gameObject);
                GlobalEventManager.instance.OnHitAll(damageInfo, health.gameObject);
            }
            GameObject effectPrefab = EffectCatalog.GetEffectPrefab(impactEffect);
            if (effectPrefab)
            {
                EffectManager.SpawnEffect(effectPrefab, new EffectData { origin = hitPosition, rotation = Util.QuaternionSafeLookRotation(away) }, true);
            }
        }
    }
}
