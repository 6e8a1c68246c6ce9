/*
 * Finishes a hook with a single blast on the enemy that was reached, followed by a short recovery.
 * The animation and sound play on every peer. The blast fires only on the authority, and only when
 * the target still has a live body. The state ends after 0.35 s, or after 0.1 s if a cancel is
 * requested, and anything can interrupt it from 0.1 s on.
 */
using EntityStates;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    //The end of the hook - a blast on the enemy he was flung at.
    public class ChakraHandSlam : BaseSkillState, IFormState
    {
        /// <summary>
        /// Length of the recovery before the state returns to main on its own.
        /// </summary>
        private const float duration = 0.35f;
        private const float minimumRecover = 0.10f;

        /// <summary>
        /// Set by ChakraHandHook, and null when the hook ended on a wall.
        /// </summary>
        public GameObject target;

        public override void OnEnter()
        {
            base.OnEnter();
            PlayCrossfade("FullBody, Override", "FourClaw3", "Roll.playbackRate", 0.7f, 0.04f);
            Util.PlaySound(FourTailsSounds.clawBigSwing, gameObject);

            CharacterBody body = target ? target.GetComponent<CharacterBody>() : null;
            if (!isAuthority || !body || !body.healthComponent || !body.healthComponent.alive)
            {
                return;
            }

            // Centred on the enemy's core, with no downward bonus force.
            Vector3 point = body.corePosition;
            new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = point,
                radius = FourTailsStaticValues.handSlamRadius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = FourTailsStaticValues.handDamageCoefficient * damageStat,
                baseForce = 600f,
                crit = RollCrit(),
                damageType = FourDamage.Burning(DamageTypeCombo.GenericSecondary),
                procCoefficient = 1f
            }.Fire();

            EffectManager.SpawnEffect(FourTailsContent.slamEffect, new EffectData
            {
                origin = point,
                scale = 3.5f
            }, true);
            EffectManager.SimpleSoundEffect(FourTailsContent.slamSound.index, point, true);
            ShakeEmitter.CreateSimpleShakeEmitter(point, new Wave
            {
                amplitude = 2.5f,
                frequency = 25f,
                cycleOffset = 0f
            }, 0.3f, 25f, true);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (isAuthority && (fixedAge >= duration || fixedAge >= minimumRecover && SkillCancel.Requested(skillLocator, inputBank, true)))
            {
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return fixedAge >= minimumRecover ? InterruptPriority.Any : InterruptPriority.PrioritySkill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(target);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            target = reader.ReadGameObject();
        }
    }
}
