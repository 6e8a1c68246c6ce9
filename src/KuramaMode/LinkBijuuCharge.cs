/*
 * Charges a large ball held at the raised head's mouth, then fires it by switching to
 * LinkBijuuFire with the charge result, origin and direction. When LinkTracker reports the body as
 * Linkable, the charge fills in 0.3 s and fires by itself. Otherwise the player holds the fourth
 * skill key, and the release time decides whether the shot counts as charged. A guard buff lasts
 * through the charge and is cleared only if the state ends without firing.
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
    public class LinkBijuuCharge : BaseSkillState, IFormState
    {
        LinkHeadLook head;
        GameObject ball;
        bool linked;
        bool keyUp;
        bool fired;
        bool full;
        bool holding;

        /// <summary>
        /// A 0 to 1 fraction that drives ball size and the full-charge cue: it fills in 0.3 s when
        /// linked and over bijuuFullCharge otherwise.
        /// </summary>
        float Charge { get { return linked ? Mathf.Clamp01(age / 0.3f) : Mathf.Clamp01(age / LinkStaticValues.bijuuFullCharge); } }

        public override void OnEnter()
        {
            base.OnEnter();
            linked = LinkTracker.Get(characterBody).Linkable;
            head = LinkHeadLook.Get(characterBody);
            head.Raise(LinkHeadLook.Mode.Bijuu);
            head.jawTarget = 1f;
            ball = BossVfx.BijuuBall(null, LinkStaticValues.bijuuHeldRadius);
            if (ball) ball.transform.position = head.MouthPoint;
            PlayCrossfade("FullBody, Override", "LinkBallRaise", "Roll.playbackRate", 0.3f, 0.08f);
            Util.PlaySound(LinkSounds.bijuuForm, gameObject);
            StormVoice.Say(gameObject, NarutoVoiceLines.LinkBijuu, 1f, true);
            if (NetworkServer.active && LinkContent.bijuuGuardBuff)
                characterBody.AddTimedBuff(LinkContent.bijuuGuardBuff, 3.65f);
        }

        public override void Update()
        {
            base.Update();
            if (!holding && age >= 0.25f)
            {
                holding = true;
                PlayCrossfade("FullBody, Override", "LinkBallChannel", 0.12f);
            }
            if (ball && head)
            {
                ball.transform.position = head.MouthPoint;
                float size = Mathf.Lerp(LinkStaticValues.bijuuHeldRadius, LinkStaticValues.bijuuHeldFullRadius, Charge);
                // Scale is relative to the radius the ball was created with. For example, a held
                // radius of 1 and a full radius of 3 at Charge 0.5 give size 2 and scale 2.
                ball.transform.localScale = Vector3.one * (size / LinkStaticValues.bijuuHeldRadius);
            }
            if (!full && Charge >= 1f)
            {
                full = true;
                Util.PlaySound(LinkSounds.bijuuFull, gameObject);
                if (KuramaContent.flashEffect && ball)
                    EffectManager.SpawnEffect(KuramaContent.flashEffect, new EffectData { origin = ball.transform.position, scale = 2f }, false);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!isAuthority || fired) return;
            if (characterBody.isSprinting) characterBody.isSprinting = false;
            StartAimMode(0.3f, false);
            if (characterMotor && !characterMotor.isGrounded)
            {
                var velocity = characterMotor.velocity;
                velocity.y = Mathf.Max(velocity.y, -2f);
                characterMotor.velocity = velocity;
            }
            // keyUp latches: once the key is seen up, it stays true even if pressed again.
            if (inputBank && !inputBank.skill4.down) keyUp = true;
            if (linked)
            {
                if (fixedAge >= 0.3f) Fire(true);
                return;
            }
            // Holding until bijuuMaxHold forces a charged shot. Releasing after bijuuMinCharge
            // fires at once, and the shot counts as charged only if bijuuFullCharge was reached.
            if (fixedAge >= LinkStaticValues.bijuuMaxHold) Fire(true);
            else if (keyUp && fixedAge >= LinkStaticValues.bijuuMinCharge) Fire(fixedAge >= LinkStaticValues.bijuuFullCharge);
        }

        void Fire(bool charged)
        {
            fired = true;
            var origin = head ? head.MouthPoint : characterBody.corePosition + Vector3.up;
            var ray = GetAimRay();
            // Aims at whatever the crosshair ray hits beyond 3 units, or else at full range. That
            // point is then turned into a direction from the mouth, so the shot converges on the
            // crosshair.
            var aim = ray.origin + ray.direction * LinkStaticValues.bijuuRange;
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, LinkStaticValues.bijuuRange, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Ignore) && hit.distance > 3f)
                aim = hit.point;
            var direction = aim - origin;
            direction = direction.sqrMagnitude > 0.01f ? direction.normalized : ray.direction;
            outer.SetNextState(new LinkBijuuFire { charged = charged, linked = linked, origin = origin, direction = direction });
        }

        public override void OnExit()
        {
            if (ball) Destroy(ball);
            // Cleanup runs only when the state ends without firing; after Fire, the raised head
            // and the buff are left untouched here.
            if (!fired)
            {
                if (head) head.Lower();
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.2f);
                if (NetworkServer.active && isAuthority && LinkContent.bijuuGuardBuff) characterBody.ClearTimedBuffs(LinkContent.bijuuGuardBuff);
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.PrioritySkill; }
    }
}
