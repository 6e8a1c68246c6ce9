/*
 * Raises the giant head as a short guard. The caster is invincible and buffed for 1.6 s; small
 * pushing blasts go off ahead at a fixed interval until 1.25 s, and then one stunning bite hits at
 * the mouth. The state ends at headDuration. Move input switches between a full-body pose and an
 * arms-only pose that lets the legs walk. LinkTracker hears HeadOut on entry and HeadGone on exit,
 * and whenever the state ends the head is lowered and the buffs are cleared.
 */
using EntityStates;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Boss;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode
{
    public class LinkHeadGuard : BaseSkillState, IFormState
    {
        LinkHeadLook head;
        float nextTick;
        bool bitten;
        bool snarled;
        bool posed;
        bool walkingPose;

        public override void OnEnter()
        {
            base.OnEnter();
            StartAimMode(1.8f, true);
            head = LinkHeadLook.Get(characterBody);
            head.Raise(LinkHeadLook.Mode.Guard);
            head.jawTarget = 1f;
            Pose(false);
            Util.PlaySound(LinkSounds.headRoar, gameObject);
            StormVoice.Say(gameObject, NarutoVoiceLines.LinkHead, 1f, false);
            LinkTracker.Get(characterBody).HeadOut();
            if (NetworkServer.active)
            {
                characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, 1.6f);
                if (LinkContent.headGuardBuff) characterBody.AddTimedBuff(LinkContent.headGuardBuff, 1.6f);
            }
            // The first shove comes at 0.2 s, and later ones follow every headTickInterval.
            nextTick = 0.2f;
        }

        void Pose(bool walking)
        {
            // Animations are replayed only when the walking choice changes. Because posed starts
            // false, the first call always plays.
            if (posed && walking == walkingPose) return;
            posed = true;
            walkingPose = walking;
            // Walking moves the pose to the gesture layer and empties the full-body layer, so the
            // legs keep their locomotion.
            if (walking)
            {
                PlayCrossfade("Gesture, Override", "LinkHeadArms", 0.12f);
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.12f);
            }
            else
            {
                PlayCrossfade("FullBody, Override", "LinkHeadPose", 0.12f);
                PlayCrossfade("Gesture, Override", "BufferEmpty", 0.12f);
            }
        }

        public override void Update()
        {
            base.Update();
            // Move input above 0.2 in magnitude (0.04 squared) counts as walking.
            Pose(inputBank && inputBank.moveVector.sqrMagnitude > 0.04f);
            // The jaw stays open through the shove phase and closes at the 1.25 s bite.
            if (head) head.jawTarget = age < 1.25f ? 1f : 0f;
            if (!snarled && age >= 1.25f)
            {
                snarled = true;
                StormVoice.Say(gameObject, NarutoVoiceLines.LinkBite, 1f, true);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!isAuthority) return;
            if (characterBody.isSprinting) characterBody.isSprinting = false;
            StartAimMode(0.3f, false);
            if (characterMotor && !characterMotor.isGrounded)
            {
                var velocity = characterMotor.velocity;
                velocity.y = Mathf.Max(velocity.y, -2f);
                characterMotor.velocity = velocity;
            }
            // At most one shove per tick. For example, with a headTickInterval of 0.25, shoves
            // land at 0.2, 0.45, 0.7, 0.95 and 1.2 s, five in all.
            if (fixedAge >= nextTick && fixedAge < 1.25f)
            {
                nextTick += LinkStaticValues.headTickInterval;
                Shove();
            }
            if (!bitten && fixedAge >= 1.25f)
            {
                bitten = true;
                Bite();
            }
            if (fixedAge >= LinkStaticValues.headDuration) outer.SetNextStateToMain();
        }

        Vector3 Forward()
        {
            var forward = characterDirection ? characterDirection.forward : transform.forward;
            forward.y = 0f;
            // Falls back to world forward when the facing has no horizontal part.
            return forward.sqrMagnitude > 0.001f ? forward.normalized : Vector3.forward;
        }

        void Shove()
        {
            var forward = Forward();
            // Centred headShoveAhead in front of the feet and 1.5 units up. With no falloff, every
            // target in the radius takes full damage and the same push forward plus 300 upward.
            var center = characterBody.footPosition + forward * LinkStaticValues.headShoveAhead + Vector3.up * 1.5f;
            new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = center,
                radius = LinkStaticValues.headShoveRadius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = LinkStaticValues.headTickDamageCoefficient * damageStat,
                baseForce = 0f,
                bonusForce = forward * LinkStaticValues.headShove + Vector3.up * 300f,
                crit = RollCrit(),
                damageType = DamageTypeCombo.GenericUtility,
                procCoefficient = 0.5f
            }.Fire();
        }

        void Bite()
        {
            var forward = Forward();
            // Without a head, the bite is centred 2.85 units ahead of the feet and 1 unit up.
            var center = head ? head.MouthPoint : characterBody.footPosition + forward * 2.85f + Vector3.up;
            var damageType = DamageTypeCombo.GenericUtility;
            // Adds a one-second stun on top of the generic utility damage type.
            damageType.damageType |= DamageType.Stun1s;
            new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = center,
                radius = LinkStaticValues.biteRadius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = LinkStaticValues.biteDamageCoefficient * damageStat,
                baseForce = 800f,
                crit = RollCrit(),
                damageType = damageType,
                procCoefficient = 1f
            }.Fire();
            // Falls back to the combo finisher sound when biteSound is not set.
            EffectManager.SimpleSoundEffect((LinkContent.biteSound ? LinkContent.biteSound : ShippudenAssets.comboFinisherHitSoundEvent).index, center, true);
            if (ShippudenAssets.hitSparkEffect) EffectManager.SpawnEffect(ShippudenAssets.hitSparkEffect, new EffectData { origin = center, scale = 3f }, true);
        }

        public override void OnExit()
        {
            LinkTracker.Get(characterBody).HeadGone();
            if (head) head.Lower();
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.2f);
            PlayCrossfade("Gesture, Override", "BufferEmpty", 0.2f);
            // Clears both buffs in case the state ends before their 1.6 s run out.
            if (NetworkServer.active)
            {
                characterBody.ClearTimedBuffs(RoR2Content.Buffs.HiddenInvincibility);
                if (LinkContent.headGuardBuff) characterBody.ClearTimedBuffs(LinkContent.headGuardBuff);
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.PrioritySkill; }
    }
}
