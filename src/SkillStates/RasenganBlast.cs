/*
 * Static area-damage helpers for the rasengan skills, plus the contact test the dash uses to
 * decide when to burst. Fire, Experience and Drill each build one no-falloff BlastAttack at a
 * point, fire it and then spawn effects, sound or screen shake; only Fire returns how many targets
 * it hit.
 */
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates
{
    internal static class RasenganBlast
    {
        private const float drillEffectScale = 1.2f;
        /// <summary>
        /// Kyuubi residue multiplies damage by 1.5 and radius by 1.3, so a radius of 4 becomes 5.2.
        /// strength scales the outward force, the upward lift and the shake, while look scales only
        /// the effect size and shake amplitude. Returns the blast's hit count.
        /// </summary>
        public static int Fire(GameObject attacker, TeamIndex team, float damage, bool crit, Vector3 position, float radius, float strength, float lift, float look = 1f)
        {
            bool kyuubi = FourTails.KyuubiResidue.Active(attacker);
            if (kyuubi)
            {
                damage *= 1.5f;
                radius *= 1.3f;
            }
            DamageTypeCombo combo = DamageTypeCombo.GenericSecondary;
            // Adds a one-second stun on top of the secondary damage type.
            combo.damageType |= DamageType.Stun1s;
            var result = new BlastAttack
            {
                attacker = attacker,
                inflictor = attacker,
                teamIndex = team,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = position,
                radius = radius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = damage,
                baseForce = 900f * strength,
                bonusForce = Vector3.up * lift * strength,
                crit = crit,
                damageType = combo,
                procCoefficient = 1f
            }.Fire();
            EffectManager.SpawnEffect(kyuubi && ShippudenAssets.kyuubiRasenganBlastEffect ? ShippudenAssets.kyuubiRasenganBlastEffect : ShippudenAssets.rasenganBlastEffect, new EffectData { origin = position, scale = radius * look }, true);
            EffectManager.SimpleSoundEffect(ShippudenAssets.rasenganBlastSoundEvent.index, position, true);
            ShakeEmitter.CreateSimpleShakeEmitter(position, new Wave { amplitude = 2f * strength * look, frequency = 25f, cycleOffset = 0f }, 0.3f * strength, radius * 3f, true);
            return result.hitCount;
        }

        public static void Experience(GameObject attacker, TeamIndex team, float damageStat, bool crit, Vector3 position, int points)
        {
            // Radius and damage grow with points; 20 points gives a radius of 7.5 and 0.4 × 20 =
            // 8× the damage stat, and the radius caps at 10 from 45 points.
            float radius = Mathf.Min(10f, 5.5f + 0.1f * points);
            var attack = new BlastAttack
            {
                attacker = attacker,
                inflictor = attacker,
                teamIndex = team,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = position,
                radius = radius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = damageStat * 0.4f * points,
                baseForce = 0f,
                crit = crit,
                damageType = DamageTypeCombo.GenericSecondary,
                procCoefficient = 1f
            };
            R2API.DamageAPI.AddModdedDamageType(attack, Clones.Learned.burst);
            attack.Fire();
            EffectManager.SpawnEffect(FourTails.KyuubiResidue.Active(attacker) && ShippudenAssets.kyuubiRasenganBlastEffect ? ShippudenAssets.kyuubiRasenganBlastEffect : ShippudenAssets.rasenganBlastEffect, new EffectData { origin = position, scale = radius }, true);
            if (ShippudenAssets.experienceEffect)
            {
                EffectManager.SpawnEffect(ShippudenAssets.experienceEffect, new EffectData { origin = position, rootObject = attacker }, true);
            }
            ShakeEmitter.CreateSimpleShakeEmitter(position, new Wave { amplitude = Mathf.Min(4f, 2f + 0.05f * points), frequency = 22f, cycleOffset = 0f }, 0.35f, radius * 3f, true);
        }

        /// <summary>
        /// Small no-force hit with radius 2.5 × scale and half proc coefficient; the spark effect
        /// is offset by up to 0.4 units at random.
        /// </summary>
        public static void Drill(GameObject attacker, TeamIndex team, float damage, bool crit, Vector3 position, float scale, float look = 1f)
        {
            if (FourTails.KyuubiResidue.Active(attacker)) damage *= 1.5f;
            new BlastAttack
            {
                attacker = attacker,
                inflictor = attacker,
                teamIndex = team,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = position,
                radius = 2.5f * scale,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = damage,
                baseForce = 0f,
                crit = crit,
                damageType = DamageTypeCombo.GenericSecondary,
                procCoefficient = 0.5f
            }.Fire();
            if (ShippudenAssets.hitSparkEffect)
            {
                EffectManager.SpawnEffect(ShippudenAssets.hitSparkEffect, new EffectData { origin = position + UnityEngine.Random.insideUnitSphere * 0.4f, scale = drillEffectScale * scale * look }, true);
            }
            if (ShippudenAssets.comboHitSoundEvent)
            {
                EffectManager.SimpleSoundEffect(ShippudenAssets.comboHitSoundEvent.index, position, true);
            }
        }
        /// <summary>
        /// Overlaps precise entity hurtboxes, including triggers, and returns true at the first
        /// living target other than self that the friendly-fire check allows for this team; no
        /// overlaps gives false.
        /// </summary>
        public static bool TouchesEnemy(GameObject self, TeamIndex team, Vector3 point, float radius)
        {
            foreach (Collider hit in Physics.OverlapSphere(point, radius, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
            {
                HurtBox box = hit.GetComponent<HurtBox>();
                if (box && box.healthComponent && box.healthComponent.alive && box.healthComponent.gameObject != self && FriendlyFireManager.ShouldDirectHitProceed(box.healthComponent, team))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
