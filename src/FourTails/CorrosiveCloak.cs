/*
 * On the server, drains the holder's health toward a floor fraction of its full health on every
 * physics step and fires a blast around it on a fixed interval. Begin attaches or reuses one
 * component per body and resets its timer. End removes the component, and FixedUpdate does all the
 * work.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    // Four Tails' cloak. While it lasts, the holder's health drains by 1.5% of its
    // maximum per second down to a tenth of it, and every half second it burns
    // everything around the holder.
    //
    // Server-only.
    public class CorrosiveCloak : MonoBehaviour
    {
        private CharacterBody body;
        private float tickTimer;

        public static void Begin(CharacterBody body)
        {
            if (!NetworkServer.active || !body)
            {
                return;
            }
            // Reuses an existing cloak, so a second Begin does not stack a second drain; it only
            // restarts the blast timer.
            CorrosiveCloak cloak = body.GetComponent<CorrosiveCloak>();
            if (!cloak)
            {
                cloak = body.gameObject.AddComponent<CorrosiveCloak>();
            }
            cloak.body = body;
            // The first blast waits a full interval instead of firing at once.
            cloak.tickTimer = FourTailsStaticValues.cloakTickInterval;
        }

        public static void End(CharacterBody body)
        {
            // End has no server check, and it does nothing when the body is null or carries no
            // cloak.
            CorrosiveCloak cloak = body ? body.GetComponent<CorrosiveCloak>() : null;
            if (cloak)
            {
                Destroy(cloak);
            }
        }

        private void FixedUpdate()
        {
            if (!NetworkServer.active || !body || !body.healthComponent || !body.healthComponent.alive)
            {
                return;
            }
            HealthComponent health = body.healthComponent;
            // The drain is scaled by full health and the step length, so it is a per-second rate.
            // Mathf.Max stops it exactly at the floor, and health already at or below the floor is
            // left untouched.
            float floor = health.fullHealth * FourTailsStaticValues.cloakBurnFloor;
            if (health.health > floor)
            {
                health.Networkhealth = Mathf.Max(floor, health.health - FourTailsStaticValues.cloakSelfBurn * health.fullHealth * Time.fixedDeltaTime);
            }

            tickTimer -= Time.fixedDeltaTime;
            if (tickTimer > 0f)
            {
                return;
            }
            // Adding the interval, rather than resetting the timer, keeps a steady cadence when a
            // step overshoots: with a 0.5 s interval and 0.02 s steps, the blast fires every 25
            // steps.
            tickTimer += FourTailsStaticValues.cloakTickInterval;
            new BlastAttack
            {
                // NeverHitSelf keeps the holder out of its own blast. A body without a team
                // component passes TeamIndex.None.
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = body.corePosition,
                radius = FourTailsStaticValues.cloakRadius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = FourTailsStaticValues.cloakDamageCoefficient * body.damage,
                baseForce = 0f,
                crit = body.RollCrit(),
                damageType = DamageType.IgniteOnHit,
                procCoefficient = FourTailsStaticValues.cloakProcCoefficient,
                damageColorIndex = DamageColorIndex.Default
            }.Fire();
        }
    }
}
