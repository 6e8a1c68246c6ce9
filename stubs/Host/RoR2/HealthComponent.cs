// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // A body's health: hits (TakeDamage, through the On.RoR2.HealthComponent.TakeDamageProcess hook), healing,
    // regeneration, and death. There is no shield or barrier here: combined health is health.
    public class HealthComponent : NetworkBehaviour
    {
        public float health;
        public bool dontShowHealthbar;

        private CharacterBody _body;
        private bool died;

        public float Networkhealth
        {
            get => health;
            set => health = value;
        }

        public CharacterBody body
        {
            get
            {
                if (!_body)
                    _body = GetComponent<CharacterBody>();
                return _body;
            }
        }

        public bool alive => health > 0f;
        public float fullHealth => body ? body.maxHealth : 0f;
        public float fullCombinedHealth => fullHealth;
        public float combinedHealth => health;
        public float combinedHealthFraction => fullCombinedHealth > 0f ? combinedHealth / fullCombinedHealth : 0f;

        private void Awake()
        {
            died = false;
        }

        private void FixedUpdate()
        {
            if (NetworkServer.active && alive && body && body.regen > 0f && health < fullHealth)
                health = Mathf.Min(fullHealth, health + body.regen * Time.fixedDeltaTime);
        }

        // A raised max health raises health by as much (the first time it fills the body).
        internal void OnMaxHealthRaised(float gain)
        {
            if (!died && gain > 0f)
                health = Mathf.Min(fullHealth, health + gain);
        }

        public void TakeDamage(DamageInfo damageInfo)
        {
            if (!NetworkServer.active || damageInfo == null || !alive)
                return;
            On.RoR2.HealthComponent.CallTakeDamageProcess(this, damageInfo, (self, info) => self.TakeDamageProcess(info));
        }

        // The game's own processing, in order: rejections, the incoming-damage receivers, invincibility,
        // crit, armor, NonLethal; then the damage, the force, stuns, the take-damage receivers, the global
        // event, and death.
        private void TakeDamageProcess(DamageInfo damageInfo)
        {
            if (!alive || damageInfo.rejected)
                return;
            foreach (IOnIncomingDamageServerReceiver receiver in GetComponents<IOnIncomingDamageServerReceiver>())
                receiver.OnIncomingDamageServer(damageInfo);
            if (damageInfo.rejected)
                return;
            if (body && (body.HasBuff(RoR2Content.Buffs.HiddenInvincibility) || body.HasBuff(RoR2Content.Buffs.Immune)))
            {
                damageInfo.rejected = true;
                return;
            }

            DamageType type = damageInfo.damageType.damageType;
            float damage = damageInfo.damage;
            if (damageInfo.crit)
                damage *= 2f;
            if ((type & DamageType.BypassArmor) == 0 && body)
            {
                float armor = body.armor;
                damage *= armor >= 0f ? 100f / (100f + armor) : 2f - 100f / (100f - armor);
            }
            damage = Mathf.Max(0f, damage);
            if ((type & DamageType.NonLethal) != 0 && damage >= health)
                damage = Mathf.Max(0f, health - 1f);

            health = Mathf.Max(0f, health - damage);
            RecordDamage(damageInfo.attacker, damage);

            if (damageInfo.force != Vector3.zero)
                TakeDamageForce(damageInfo.force);

            SetStateOnHurt stun = GetComponent<SetStateOnHurt>();
            if (stun && alive)
            {
                if ((type & DamageType.Stun1s) != 0)
                    stun.SetStun(1f);
                if ((type & DamageType.Shock5s) != 0)
                    stun.SetStun(5f);
            }

            DamageReport report = new DamageReport(damageInfo, this, damage);
            if (body)
                body.OnCombat();
            if (report.attackerBody)
                report.attackerBody.OnCombat();
            foreach (IOnTakeDamageServerReceiver receiver in GetComponents<IOnTakeDamageServerReceiver>())
                receiver.OnTakeDamageServer(report);
            GlobalEventManager.ServerDamageDealt(report);

            if (!alive)
                Die(report);
        }

        private void RecordDamage(GameObject attacker, float damage)
        {
            string text = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} -> {1}: {2:0.0} ({3:0.0}/{4:0.0})",
                attacker ? attacker.name : "?", gameObject.name, damage, health, fullHealth);
            StandIn.Record.Add("damage", text);
        }

        // Death: the rewards, the death state (CharacterDeathBehavior) or, without one, the body goes after 2 s;
        // the global death event; the master loses the body.
        private void Die(DamageReport report)
        {
            if (died)
                return;
            died = true;
            GameObject killer = report.damageInfo.attacker;
            StandIn.Record.Add("death", gameObject.name + (killer ? " by " + killer.name : ""));
            DeathRewards rewards = GetComponent<DeathRewards>();
            if (rewards)
                rewards.OnKilledServer(report);

            CharacterDeathBehavior deathBehavior = GetComponent<CharacterDeathBehavior>();
            if (!deathBehavior || !deathBehavior.OnDeath())
                Destroy(gameObject, 2f);
            GlobalEventManager.ServerCharacterDeath(report);
            if (body && body.master)
                body.master.OnBodyDeath(body);
        }

        // Kills at once, whatever protects the body.
        public void Suicide(GameObject killerOverride = null, GameObject inflictorOverride = null, DamageTypeCombo damageType = default)
        {
            if (!NetworkServer.active || !alive)
                return;
            DamageInfo damageInfo = new DamageInfo
            {
                attacker = killerOverride,
                inflictor = inflictorOverride,
                damage = health,
                damageType = damageType,
                position = transform.position,
                procCoefficient = 0f,
            };
            float damage = health;
            health = 0f;
            RecordDamage(killerOverride, damage);
            Die(new DamageReport(damageInfo, this, damage));
        }

        // Returns how much was healed.
        public float Heal(float amount, ProcChainMask procChainMask, bool nonRegen = true)
        {
            if (!NetworkServer.active || !alive || amount <= 0f || health >= fullHealth)
                return 0f;
            float before = health;
            health = Mathf.Min(fullHealth, health + amount);
            return health - before;
        }

        // Pushes the body: through its motor, or its rigidbody's velocity changes by force / mass.
        public void TakeDamageForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            if (!body)
                return;
            if (body.characterMotor)
                body.characterMotor.ApplyForce(force, alwaysApply, disableAirControlUntilCollision);
            else if (body.rigidbody)
                body.rigidbody.velocity += force / Mathf.Max(1f, body.rigidbody.mass);
        }
    }
}
