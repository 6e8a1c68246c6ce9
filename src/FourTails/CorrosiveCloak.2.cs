using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    /// <summary>
    /// Corrosive chakra coat: drains the wearer's health down to a floor of 10% of full and pulses a
    /// short-range burn around the body. Runs on the server (health authority).
    /// </summary>
    public class CorrosiveCloak : MonoBehaviour
    {
        CharacterBody body;
        float tickTimer;

        /// <summary>
        /// Server only; reuses an existing cloak instead of stacking a second one, and restarts the
        /// burn timer at 0.5s.
        /// </summary>
        public static void Begin(CharacterBody body)
        {
            if (!NetworkServer.active || !body) return;
            var existing = body.GetComponent<CorrosiveCloak>();
            if (!existing) existing = body.gameObject.AddComponent<CorrosiveCloak>();
            existing.body = body;
            existing.tickTimer = 0.5f;
        }

        public static void End(CharacterBody body)
        {
            var existing = body ? body.GetComponent<CorrosiveCloak>() : null;
            if (existing) Destroy(existing);
        }

        //server only: Networkhealth is the authority-assigned sync path
        void FixedUpdate()
        {
            if (!NetworkServer.active || !body || !body.healthComponent || !body.healthComponent.alive) return;
            var h = body.healthComponent;

            //10% floor: the drain can't carry health below this
            float floor = h.fullHealth * 0.1f;
            // Drains 1.5% of full health per second, e.g. 1000 max drains 15 per second, stopping
            // at 100 without ever raising health that is already below that.
            if (h.health > floor) h.Networkhealth = Mathf.Max(floor, h.health - 0.015f * h.fullHealth * Time.fixedDeltaTime);

            tickTimer -= Time.fixedDeltaTime;
            if (tickTimer > 0) return;
            // Adding rather than resetting keeps the 0.5s cadence steady even when a tick
            // overshoots.
            tickTimer += 0.5f;

            new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = body.corePosition,
                radius = 4f,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = 0.6f * body.damage,
                baseForce = 0f,
                crit = body.RollCrit(),
                damageType = (DamageType)128,
                procCoefficient = 0.25f,
                damageColorIndex = DamageColorIndex.Default
            }.Fire();
        }
    }
}
