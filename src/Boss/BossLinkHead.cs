/*
 * Beast-head attack. The head is raised in guard mode with the jaw slightly open. Until 3.4
 * seconds the boss turns toward his target and walks forward, and the server shoves foes in a
 * circle ahead of him every headTick. At 3.4 seconds the jaw opens and horizontal motion stops. At
 * headDuration, Bite snaps the jaw shut and the server deals a stunning cone hit. The authority
 * returns to main at 4.5 seconds. A timed buff is added on entry and cleared on exit.
 */
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using NarutoShippudenMod.Survivors.NarutoShippuden;
using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    // He raises the beast head and tracks his target, shoving whoever stands in front,
    // then snaps the jaw shut in a cone ahead of him.
    public class BossLinkHead : BossState
    {
        private LinkHeadLook head;
        /// <summary>
        /// The first shove is at 0.6 seconds. Later shoves advance by headTick from the previous
        /// schedule, not from the current time.
        /// </summary>
        private float nextShove;
        private bool opened;
        private bool bitten;

        public override void OnEnter()
        {
            base.OnEnter();
            head = LinkHeadLook.Get(characterBody);
            // Size must be set before Raise for the head to use it.
            head.size = NarutoBossKcmValues.headSize;
            head.Raise(LinkHeadLook.Mode.Guard);
            // Jaw target runs from 0 (shut) to 1 (wide open) in this state.
            head.jawTarget = 0.25f;
            Play("LinkHeadPose", NarutoBossKcmValues.headDuration, 0.12f, "BufferEmpty");
            Util.PlaySound(LinkSounds.headRoar, gameObject);
            Say(NarutoVoiceLines.LinkHead, false);
            nextShove = 0.6f;
            if (NetworkServer.active && NarutoBossKcm.headBuff)
                characterBody.AddTimedBuff(NarutoBossKcm.headBuff, 4.1f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            CharacterBody target = TargetBody;
            // Still turning while it gathers its breath; it bites where it was aiming.
            if (target && this.fixedAge < 3.4f)
                Turn(target.footPosition, 70f * Time.fixedDeltaTime);
            // It drags itself forward while tracking, then stops dead for the bite.
            if (isAuthority && characterMotor)
            {
                bool turning = this.fixedAge < 3.4f;
                characterMotor.moveDirection = turning ? Forward * NarutoBossKcmValues.headWalk : Vector3.zero;
                if (!turning)
                    characterMotor.velocity = new Vector3(0f, Mathf.Min(0f, characterMotor.velocity.y), 0f);
            }
            if (!opened && this.fixedAge >= 3.4f)
            {
                opened = true;
                if (head) head.jawTarget = 1f;
                Say(NarutoVoiceLines.LinkBite, true);
            }
            if (NetworkServer.active && this.fixedAge >= nextShove
                && this.fixedAge < 3.4f)
            {
                // Adding to the schedule keeps shoves evenly spaced, for example 0.6, 0.6+headTick
                // and so on.
                nextShove += NarutoBossKcmValues.headTick;
                Vector3 forward = Forward;
                Vector3 snout = characterBody.footPosition + forward * NarutoBossKcmValues.headShoveAhead;
                BossStrike.Hit(characterBody, delegate(CharacterBody body)
                {
                    return BossStrike.InCircle(snout, NarutoBossKcmValues.headShoveRadius, body,
                        8f, 4f);
                }, NarutoBossKcmValues.headShoveDamage, delegate(CharacterBody body)
                {
                    // Knockback is the same for every target: along the facing direction, plus 400
                    // upward.
                    return forward * NarutoBossKcmValues.headShove + Vector3.up * 400f;
                }, DamageTypeCombo.Generic, 0.5f);
            }
            // Bite runs once at headDuration.
            if (!bitten && this.fixedAge >= NarutoBossKcmValues.headDuration) Bite();
            if (bitten && isAuthority && this.fixedAge >= 4.5f) outer.SetNextStateToMain();
        }

        private void Bite()
        {
            bitten = true;
            if (head) head.jawTarget = 0f;
            if (!NetworkServer.active) return;
            Vector3 forward = Forward;
            // The cone's apex sits 1.5 behind the body's core, so foes pressed against him are
            // still inside the 9.5 range.
            Vector3 apex = characterBody.corePosition - forward * 1.5f;
            DamageTypeCombo combo = DamageTypeCombo.Generic;
            // Adds a one-second stun to the otherwise generic damage.
            combo.damageType |= DamageType.Stun1s;
            BossStrike.Hit(characterBody, delegate(CharacterBody body)
            {
                return BossStrike.InSector(apex, forward, 9.5f,
                    NarutoBossKcmValues.biteHalfAngle, body, 6f);
            }, NarutoBossKcmValues.biteDamage, delegate(CharacterBody body)
            {
                return forward * NarutoBossKcmValues.biteForce + Vector3.up * 600f;
            }, combo, 1f, null, ShippudenAssets.hitSparkEffect);
            // Falls back to a point 5 ahead of the core when there is no head.
            Vector3 mouth = head ? head.MouthPoint : characterBody.corePosition + forward * 5f;
            // Uses the link bite sound when present, otherwise the combo finisher hit sound.
            EffectManager.SimpleSoundEffect(LinkContent.biteSound ? LinkContent.biteSound.index
                : ShippudenAssets.comboFinisherHitSoundEvent.index, mouth, true);
            BossStrike.Shake(mouth, 2.5f, 0.3f, 40f);
        }

        public override void OnExit()
        {
            if (head) head.Lower();
            if (NetworkServer.active && NarutoBossKcm.headBuff)
                characterBody.ClearTimedBuffs(NarutoBossKcm.headBuff);
            Release(0.2f);
            base.OnExit();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.PrioritySkill;
        }
    }
}
