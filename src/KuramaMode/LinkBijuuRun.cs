/*
 * Runs a server-side Bijuu Dama beam that sweeps a point forward from the cast origin, drags and
 * damages enemies near that point, then detonates at the far end. Launch measures the beam against
 * world geometry, sets up one component instance and tells clients to play the flight effect.
 * FixedUpdate then advances the tip each physics step and uses LinkBodies to find, move and hit
 * enemies. When the tip reaches the end, Burst fires the blast and removes the object. LinkBodies
 * reuses one shared list for every query, so each result is only valid until the next Enemies
 * call.
 */
using BepInEx.Configuration;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode
{
    // Beam of the "Bijuu Dama": sweeps forward, drags targets along it, then
    // bursts at the far end. Targets are found by team, not layer, so flying
    // enemies are picked up too. All non-boss targets are dragged.
    public class LinkBijuuRun : MonoBehaviour
    {
        // The beam sweeps from the cast point out to the first wall it meets.
        private const float TravelSpeed = 45f;
        private const float Range = 90f;
        private const float PullRadius = 7.2f;
        private const float DragSpeed = 45f;
        private const float PullStrength = 8f;
        private const float HitInterval = 0.25f;
        private const float DragProcCoefficient = 0.3f;
        private const float BurstRadius = 18f;
        private const float BurstDamageCoefficient = 25f;
        private const float BossSlowDuration = 0.3f;

        /// <summary>
        /// Everything below is set once by Launch; age and nextDrag advance in FixedUpdate.
        /// </summary>
        private CharacterBody owner;
        private TeamIndex team;
        private Vector3 origin;
        private Vector3 direction;
        private float length;
        private float damage;
        private float age;
        private float nextDrag;
        private bool crit;

        // Server only: aims the beam and spawns its flight effect.
        public static void Launch(CharacterBody owner, Vector3 origin, Vector3 direction, float damage, bool crit)
        {
            if (!NetworkServer.active || !owner)
                return;
            // A near-zero aim falls back to the owner's facing, so the beam always has a unit
            // direction.
            direction = direction.sqrMagnitude > 0.001f ? direction.normalized : owner.transform.forward;
            var length = Range;
            // A 0.8-radius sphere cast stops the beam at the first world surface. A wall 30 units
            // away gives a length of 30, or 1 if closer than 1; with no hit the length stays 90.
            if (Physics.SphereCast(origin, 0.8f, direction, out var hit, Range, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                length = Mathf.Max(1f, hit.distance);
            var runObject = new GameObject("LinkBijuuRun");
            runObject.transform.position = origin;
            var run = runObject.AddComponent<LinkBijuuRun>();
            run.owner = owner;
            // An owner without a team component is treated as the player team.
            run.team = owner.teamComponent ? owner.teamComponent.teamIndex : TeamIndex.Player;
            run.origin = origin;
            run.direction = direction;
            run.length = length;
            run.damage = damage;
            run.crit = crit;
            // genericFloat carries the flight time (length / 45, for example 2 s for a 90-unit
            // beam), which LinkBijuuFlightLook reads so the client ball reaches the end when the
            // server bursts.
            if (LinkContent.bijuuFlightEffect)
                EffectManager.SpawnEffect(
                    LinkContent.bijuuFlightEffect,
                    new EffectData { start = origin, origin = origin + direction * length, genericFloat = length / TravelSpeed, scale = 2.2f },
                    true);
        }

        /// <summary>
        /// Only Launch creates this component, and Launch returns early off the server, so this
        /// step runs on the server alone.
        /// </summary>
        private void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            // The tip moves at 45 units per second and is capped at the measured length.
            var reach = Mathf.Min(age * TravelSpeed, length);
            var tip = origin + direction * reach;
            transform.position = tip;
            // nextDrag starts at zero, so the first step hits at once and later hits come every
            // 0.25 s. Movement still happens every step.
            var hitTick = age >= nextDrag;
            if (hitTick)
                nextDrag = age + HitInterval;
            foreach (var target in LinkBodies.Enemies(team, tip, PullRadius))
            {
                if (target.isChampion || target.isBoss)
                {
                    // Slow only: a full freeze would stop any blow whose window
                    // lands while the target is held.
                    target.AddTimedBuff(RoR2Content.Buffs.Slow60, BossSlowDuration);
                }
                else
                {
                    // The pull aims 1.5 units ahead of the tip. A target 2 units behind the tip on
                    // the axis gets toTip = 3.5 forward, adding 28 to the 45 base speed, which
                    // lets lagging targets catch up.
                    var toTip = tip + direction * 1.5f - target.corePosition;
                    LinkBodies.Move(target, direction * DragSpeed + toTip * PullStrength);
                }
                if (hitTick)
                    LinkBodies.Hit(owner ? owner.gameObject : null, target, damage * LinkStaticValues.bijuuDragDamageCoefficient, crit, DragProcCoefficient, DamageTypeCombo.GenericSpecial, Vector3.zero);
            }
            // The last step still drags and hits before the burst.
            if (reach >= length)
                Burst(tip);
        }

        private void Burst(Vector3 at)
        {
            if (owner)
            {
                // The blast deals 25× the base damage with no falloff, so anything within 18 units
                // takes the full amount.
                new BlastAttack
                {
                    attacker = owner.gameObject,
                    inflictor = owner.gameObject,
                    teamIndex = team,
                    attackerFiltering = AttackerFiltering.NeverHitSelf,
                    position = at,
                    radius = BurstRadius,
                    falloffModel = BlastAttack.FalloffModel.None,
                    baseDamage = damage * BurstDamageCoefficient,
                    baseForce = 3000f,
                    bonusForce = Vector3.up * 800f,
                    crit = crit,
                    damageType = DamageTypeCombo.GenericSpecial,
                    procCoefficient = 1f
                }.Fire();
            }
            if (FourTailsContent.explosionEffect)
                EffectManager.SpawnEffect(FourTailsContent.explosionEffect, new EffectData { origin = at, scale = BurstRadius }, true);
            if (FourTailsContent.craterEffect)
                EffectManager.SpawnEffect(FourTailsContent.craterEffect, new EffectData { origin = at, scale = 14.4f }, true);
            ShakeEmitter.CreateSimpleShakeEmitter(at, new Wave { amplitude = 4f, frequency = 20f, cycleOffset = 0f }, 0.6f, 72f, true);
            // Destroy takes effect only at the end of the frame; disabling first stops another
            // FixedUpdate from bursting again.
            enabled = false;
            Destroy(gameObject);
        }
    }

    // Enemy team members around a point (within their own body radius plus reach),
    // and helpers to drag and damage one.
    internal static class LinkBodies
    {
        /// <summary>
        /// Bodies with neither a motor nor a rigidbody are left where they are.
        /// </summary>
        public static void Move(CharacterBody body, Vector3 velocity)
        {
            if (body.characterMotor)
            {
                // Go airborne first: grounded motors discard upward velocity the
                // instant they pull the body back to the ground.
                if (velocity.y > 0.5f || body.isFlying)
                    body.characterMotor.Motor.ForceUnground(0.1f);
                body.characterMotor.velocity = velocity;
            }
            else if (body.rigidbody)
            {
                body.rigidbody.velocity = velocity;
            }
        }

        public static void Hit(GameObject attacker, CharacterBody victim, float damage, bool crit, float proc, DamageTypeCombo type, Vector3 force)
        {
            var health = victim.healthComponent;
            var hurtBox = victim.mainHurtBox;
            // Dead or health-less victims are skipped, so a target killed mid-beam is not hit
            // again.
            if (!health || !health.alive)
                return;
            var info = new DamageInfo
            {
                attacker = attacker,
                inflictor = attacker,
                damage = damage,
                crit = crit,
                procCoefficient = proc,
                position = victim.corePosition,
                damageColorIndex = DamageColorIndex.Default,
                damageType = type,
                force = force,
                inflictedHurtbox = hurtBox
            };
            health.TakeDamage(info);
            // TakeDamage alone raises no on-hit events; raise them so items proc.
            GlobalEventManager.instance.OnHitEnemy(info, health.gameObject);
            GlobalEventManager.instance.OnHitAll(info, health.gameObject);
        }

        /// <summary>
        /// A shared buffer is cleared on every Enemies call. Callers must finish with the returned
        /// list before the next query.
        /// </summary>
        private static readonly System.Collections.Generic.List<CharacterBody> found =
            new System.Collections.Generic.List<CharacterBody>();

        public static System.Collections.Generic.List<CharacterBody> Enemies(TeamIndex team, Vector3 at, float radius)
        {
            found.Clear();
            var radiusSquared = radius * radius;
            // Every team from Neutral up to Count is checked. The caster's team and any team it is
            // not hostile to are skipped.
            for (var other = TeamIndex.Neutral; other < TeamIndex.Count; other++)
            {
                if (other == team || !TeamManager.IsTeamEnemy(team, other))
                    continue;
                foreach (var member in TeamComponent.GetTeamMembers(other))
                {
                    var body = member ? member.body : null;
                    if (!body || !body.healthComponent || !body.healthComponent.alive)
                        continue;
                    // Let the body's own size count, so large bodies are caught
                    // as well as small ones.
                    var threshold = radiusSquared + body.radius * body.radius + 2f * radius * body.radius;
                    if ((body.corePosition - at).sqrMagnitude <= threshold)
                        found.Add(body);
                }
            }
            return found;
        }
    }
}
