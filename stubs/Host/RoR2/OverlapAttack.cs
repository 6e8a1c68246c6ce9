// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls. A melee
// hit: every enemy hurt box inside the boxes of `hitBoxGroup` is hit, once per HealthComponent for the life of the
// attack (until ResetIgnoredHealthComponents).

namespace RoR2
{
    public class OverlapAttack
    {
        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex;
        public float damage;
        public bool isCrit;
        public float procCoefficient = 1f;
        public DamageTypeCombo damageType;
        public Vector3 forceVector;
        /// <summary>Force pushing each victim straight away from the attacker.</summary>
        public float pushAwayForce;
        public HitBoxGroup hitBoxGroup;
        public GameObject hitEffectPrefab;
        public NetworkSoundEventIndex impactSound = NetworkSoundEventIndex.Invalid;
        /// <summary>R2API's modded damage types (DamageAPI.AddModdedDamageType), copied into each DamageInfo dealt.</summary>
        internal readonly HashSet<R2API.DamageAPI.ModdedDamageType> moddedDamageTypes = new HashSet<R2API.DamageAPI.ModdedDamageType>();

        private readonly List<HealthComponent> ignoredHealthComponents = new List<HealthComponent>();

        public OverlapAttack() { }

        public void ResetIgnoredHealthComponents()
        {
            ignoredHealthComponents.Clear();
        }

        public bool Fire()
        {
            return Fire(null);
        }

        /// <summary>Hits what is in the boxes now; the hurt boxes hit are added to `hitResults`. True if anything was hit.</summary>
        public bool Fire(List<HurtBox> hitResults)
        {
            List<HurtBox> hits = CollectHits();
            foreach (HurtBox hurtBox in hits)
            {
                ignoredHealthComponents.Add(hurtBox.healthComponent);
                hitResults?.Add(hurtBox);
                Hit(hurtBox);
            }
            return hits.Count > 0;
        }

        private List<HurtBox> CollectHits()
        {
            List<HurtBox> hits = new List<HurtBox>();
            if (!hitBoxGroup || hitBoxGroup.hitBoxes == null)
            {
                return hits;
            }
            HashSet<HealthComponent> found = new HashSet<HealthComponent>();
            foreach (HitBox hitBox in hitBoxGroup.hitBoxes)
            {
                if (!hitBox || !hitBox.enabled || !hitBox.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Transform box = hitBox.transform;
                Collider[] colliders = Physics.OverlapBox(box.position, box.lossyScale * 0.5f, box.rotation, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide);
                foreach (Collider collider in colliders)
                {
                    HurtBox hurtBox = collider.GetComponent<HurtBox>();
                    HealthComponent health = hurtBox ? hurtBox.healthComponent : null;
                    if (!health || !health.alive || found.Contains(health) || ignoredHealthComponents.Contains(health))
                    {
                        continue;
                    }
                    if (health.gameObject == attacker || !FriendlyFireManager.ShouldDirectHitProceed(health, teamIndex))
                    {
                        continue;
                    }
                    found.Add(health);
                    hits.Add(hurtBox);
                }
            }
            return hits;
        }

        private void Hit(HurtBox hurtBox)
        {
            HealthComponent health = hurtBox.healthComponent;
            Vector3 position = hurtBox.transform.position;
            Vector3 force = forceVector;
            if (pushAwayForce != 0f && attacker)
            {
                force += (position - attacker.transform.position).normalized * pushAwayForce;
            }
            DamageInfo damageInfo = new DamageInfo
            {
                attacker = attacker,
                inflictor = inflictor,
                damage = damage,
                crit = isCrit,
                procCoefficient = procCoefficient,
                damageType = damageType,
                position = position,
                force = force,
                inflictedHurtbox = hurtBox,
            };
            damageInfo.moddedDamageTypes.UnionWith(moddedDamageTypes);
            // Damage is dealt right here, on whichever side fires, with no server check and no hit
            // report, unlike the game, whose OverlapAttack sends a client's hits to the server to
            // be dealt there.
            health.TakeDamage(damageInfo);
            if (GlobalEventManager.instance)
            {
                // OnHitEnemy passes over a rejected hit itself.
                GlobalEventManager.instance.OnHitEnemy(damageInfo, health.gameObject);
                GlobalEventManager.instance.OnHitAll(damageInfo, health.gameObject);
            }
            if (hitEffectPrefab)
            {
                EffectManager.SpawnEffect(hitEffectPrefab, new EffectData { origin = position }, true);
            }
            EffectManager.SimpleSoundEffect(impactSound, position, true);
        }
    }
}
