// Replacement of the KizunaMod framework, written from its callers in this plug-in: a rival boss's
// health bars and phases. A bar that is not his last can't kill him: when it runs out he changes
// (his transition state runs, then PhaseTwo refills him into the next bar).

namespace KizunaMod
{
    public class KizunaRivalBoss : MonoBehaviour
    {
        /// <summary>The Body state he changes through, into his second bar and into his third.</summary>
        public SerializableEntityStateType transitionState;
        public SerializableEntityStateType transitionStateThree;
        public string phaseTwoNameToken;
        public string phaseTwoSubtitleToken;
        public string phaseThreeSubtitleToken;
        /// <summary>The share of full health each new bar starts with.</summary>
        public float phaseTwoHealth = 1f;
        /// <summary>The longest a change may take; then the next bar starts anyway.</summary>
        public float longestChange = 15f;
        public int phaseCount = 2;
        /// <summary>How much faster his pace runs (kept for the framework's fight pacing).</summary>
        public float paceBoost = 1f;

        /// <summary>The bar he is on, from 1.</summary>
        public int phase = 1;
        public bool changing;

        /// <summary>The guard meter on his bar: its fill (below 0 when hidden) and colour.</summary>
        public float guard = -1f;
        public Color guardColor;

        /// <summary>When a bar runs out, before the change starts: the settings may still be changed.</summary>
        public event Action<KizunaRivalBoss> onBeforeChange;
        public event Action<KizunaRivalBoss> onPhaseTwo;
        public event Action<KizunaRivalBoss> onPhaseThree;

        private float changedAt;
        private static bool hooked;

        private void Awake()
        {
            if (hooked) return;
            hooked = true;
            global::On.RoR2.HealthComponent.TakeDamageProcess += TakeDamageProcess;
        }

        private static void TakeDamageProcess(global::On.RoR2.HealthComponent.orig_TakeDamageProcess orig, HealthComponent self, DamageInfo damageInfo)
        {
            var rival = self && self.body ? self.body.GetComponent<KizunaRivalBoss>() : null;
            bool guarded = rival && damageInfo != null && (rival.changing || rival.phase < rival.phaseCount);
            if (guarded) damageInfo.damageType = damageInfo.damageType | DamageType.NonLethal;
            orig(self, damageInfo);
            if (guarded && NetworkServer.active && !rival.changing && self.alive && self.health <= 1f) rival.Change();
        }

        /// <summary>His bar ran out: the change starts.</summary>
        private void Change()
        {
            changing = true;
            changedAt = Time.fixedTime;
            onBeforeChange?.Invoke(this);
            var type = phase == 1 ? transitionState : transitionStateThree;
            var machine = EntityStateMachine.FindByCustomName(gameObject, "Body");
            if (type.stateType == null || !machine)
            {
                PhaseTwo();
                return;
            }
            machine.SetInterruptState((EntityState)Activator.CreateInstance(type.stateType), InterruptPriority.Death);
        }

        private void FixedUpdate()
        {
            if (changing && NetworkServer.active && Time.fixedTime - changedAt >= longestChange) PhaseTwo();
        }

        /// <summary>The change is over: the next bar, full, with its titles.</summary>
        public void PhaseTwo()
        {
            if (!changing) return;
            var body = GetComponent<CharacterBody>();
            var health = GetComponent<HealthComponent>();
            phase++;
            if (health && health.alive)
            {
                float refill = phaseTwoHealth * health.fullHealth - health.health;
                if (refill > 0f) health.Heal(refill, default, false);
            }
            if (body)
            {
                if (phase == 2 && !string.IsNullOrEmpty(phaseTwoNameToken)) body.baseNameToken = phaseTwoNameToken;
                string subtitle = phase == 2 ? phaseTwoSubtitleToken : phaseThreeSubtitleToken;
                if (!string.IsNullOrEmpty(subtitle)) body.subtitleNameToken = subtitle;
            }
            if (phase == 2) onPhaseTwo?.Invoke(this);
            else onPhaseThree?.Invoke(this);
            changing = false;
        }

        public void SetGuard(float fill, Color color)
        {
            guard = fill;
            guardColor = color;
        }

        /// <summary>What he drops when he dies.</summary>
        public void SetRewardTable(PickupDropTable table)
        {
            var rewards = GetComponent<DeathRewards>();
            if (rewards) rewards.bossDropTable = table;
        }

        private void OnDestroy()
        {
            if (KizunaArena.current != null && KizunaArena.current.rival == this) KizunaArena.current = null;
        }
    }
}
