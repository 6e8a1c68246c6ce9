using EntityStates;
using KizunaMod;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    // Chakra Mode's golden cloak: while the rival is in the Chakra Mode, hits go to
    // a cloak worth 30% of his health, shown as a golden guard bar, which knits back
    // when he is left alone for a while. When it breaks, Kurama withdraws.
    // In the Link Mode his head turns away blows from the front, and while exposed
    // he takes half again as much damage.
    public class NarutoBossGuard : MonoBehaviour, IOnIncomingDamageServerReceiver
    {
        private CharacterBody body;
        private HealthComponent health;
        private KizunaRivalBoss rival;

        private bool broken;
        private bool cloakShown;
        /// <summary>
        /// -1 means the cloak was never lit. It is filled the first time it is needed.
        /// </summary>
        private float cloak = -1f;
        /// <summary>
        /// Both timers start in the past, so the first spark shows and the first regrowth isn't
        /// held back.
        /// </summary>
        private float lastSpark = -10f;

        private float Full
        {
            get
            {
                if (!health) return 1f;
                // The cloak is 30% of full health, at least 1: 3000 for 10000 health. The floor
                // keeps cloak / Full from dividing by zero.
                return Mathf.Max(1f, health.fullHealth * NarutoBossKcmValues.cloakShare);
            }
        }

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
            health = GetComponent<HealthComponent>();
            rival = GetComponent<KizunaRivalBoss>();

        }

        // the cloak lit again, full
        public void Relight()
        {
            cloak = Full;
            broken = false;
        }

        private float lastHit = -10f;

        private void FixedUpdate()
        {
            if (!NetworkServer.active || !body || !rival) return;

            int stage = NarutoBossKcm.Stage(body);
            // Exposure in either mode, or being down, speeds his pace 2.5×.
            rival.paceBoost = (stage > 0 && NarutoBossKcm.Exposed(body)) || NarutoBossMechanics.Down(body) ? NarutoBossKcmValues.windowPace : 1f;

            if (stage != 1 || rival.changing)
            {
                if (cloakShown)
                {
                    cloakShown = false;
                    // Hides the guard bar once when he leaves the Chakra Mode or starts changing.
                    rival.SetGuard(-1f, NarutoBossKcm.gold);
                }

                return;
            }

            // the KCM from any other way: the cloak, full, when none was there yet
            if (cloak < 0f) Relight();
            // Caps the cloak if his full health shrank.
            cloak = Mathf.Min(cloak, Full);

            // the cloak knits back after three quiet seconds, in a second and a half
            if (!broken && Time.fixedTime - lastHit >= NarutoBossKcmValues.cloakRegenDelay && cloak < Full)
                cloak = Mathf.Min(Full, cloak + Full * Time.fixedDeltaTime / NarutoBossKcmValues.cloakRegenTime);

            rival.SetGuard(broken ? 0f : cloak / Full, NarutoBossKcm.gold);
            cloakShown = true;
        }

        public void OnIncomingDamageServer(DamageInfo info)
        {
            if (info == null || info.rejected || !body || !rival) return;

            int stage = NarutoBossKcm.Stage(body);
            // No cloak, head guard or exposure effect in the base stage or while he is changing.
            if (stage == 0 || rival.changing) return;

            // the Link Mode's head: a blow from the front is turned away
            if (stage == 2 && NarutoBossKcm.headBuff && body.HasBuff(NarutoBossKcm.headBuff)
                && FromFront(info))
            {
                // The head guard is checked before exposure, so a front blow is turned away even
                // when he is exposed.
                info.rejected = true;
                Spark(info.position, 1.4f);
                return;
            }

            // exposed: half again as much
            if (NarutoBossKcm.Exposed(body))
            {
                info.damage *= 1.5f;
                // Exposed hits skip the cloak and go straight to his health at 1.5×.
                return;
            }

            // the Chakra Mode, hit: the cloak takes it
            if (stage != 1 || broken) return;

            if (cloak < 0f) Relight();
            lastHit = Time.fixedTime;
            // The whole hit is rejected even when it is larger than what the cloak has left. The
            // excess never reaches his health.
            cloak -= info.damage;
            info.rejected = true;
            Spark(info.position, 1f);

            if (cloak > 0f) return;

            cloak = 0f;
            broken = true;
            rival.SetGuard(0f, NarutoBossKcm.gold);

            // the cloak is gone: Kurama withdraws
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(gameObject, "Body");
            // Death priority lets the withdrawal cut into any state he is in.
            if (machine) machine.SetInterruptState(new BossKcmWithdrawn(), InterruptPriority.Death);
            Log.Info("the Naruto rival's cloak is broken: Kurama withdraws");
        }

        // From the front: the attacker within 75 degrees of where the rival faces.
        // A blow with no direction counts as from the front.
        private bool FromFront(DamageInfo info)
        {
            Vector3 toAttacker = BossStrike.Flat((info.attacker ? info.attacker.transform.position : info.position) - body.corePosition);
            Vector3 facing = BossStrike.Flat(body.characterDirection ? body.characterDirection.forward : body.transform.forward);
            // An attacker within half a unit, or with no direction, counts as in front. The 75°
            // limit applies on each side, so the front spans 150°.
            return toAttacker.sqrMagnitude < 0.25f || Vector3.Angle(facing, toAttacker) <= NarutoBossKcmValues.guardHalfAngle;
        }

        private void Spark(Vector3 at, float scale)
        {
            // At most one spark every 0.12 seconds, so rapid hits don't flood effects.
            if (Time.fixedTime - lastSpark < NarutoBossKcmValues.sparkEvery) return;
            lastSpark = Time.fixedTime;
            GameObject effect = KuramaMode.KuramaContent.flashEffect ? KuramaMode.KuramaContent.flashEffect : ShippudenAssets.hitSparkEffect;
            if (effect) EffectManager.SpawnEffect(effect, new EffectData { origin = at, scale = scale }, true);
        }
    }
}
