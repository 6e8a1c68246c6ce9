/*
 * A boss attack that grows a ball at the Link head's mouth and then launches a rolling ball toward
 * the target. OnEnter raises the head and spawns the held effect. Update keeps that effect on the
 * mouth and grows it each frame. FixedUpdate turns the boss until the charge time ends, then calls
 * Fire once, which swaps the effect for the ball launched on the server. The launched ball's
 * reference then decides when the state ends.
 */
using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    public class BossLinkBijuu : BossState
    {
        LinkHeadLook head;
        GameObject held;
        GameObject rolling;
        bool fired, channel;
        float firedAt;

        public override void OnEnter()
        {
            base.OnEnter();
            head = LinkHeadLook.Get(characterBody);
            head.size = NarutoBossKcmValues.headSize;
            head.Raise(LinkHeadLook.Mode.Bijuu);
            head.jawTarget = 1f;
            held = BossVfx.BijuuBall(null, 0.96f);
            Play("LinkBallRaise", 0.35f, 0.08f, "BossGather");
            Util.PlaySound(LinkSounds.bijuuForm, gameObject);
            Say(NarutoVoiceLines.LinkBijuu, true);
            CharacterBody aim = TargetBody;
            if (aim) Face(aim.footPosition);
        }

        public override void Update()
        {
            base.Update();
            if (!channel && age >= 0.35f)
            {
                channel = true;
                Play("LinkBallChannel", 1f, 0.12f, "BossGather");
            }
            if (held && head)
            {
                held.transform.position = head.MouthPoint;
                // age runs from 0 to bijuuCharge, so the scale goes from 1 to 3.33; at half the
                // charge (1.5 s of 3) it is 1 + 0.5 × 2.33 ≈ 2.17.
                float gathering = Mathf.Clamp01(age / NarutoBossKcmValues.bijuuCharge);
                held.transform.localScale = Vector3.one * Mathf.Lerp(1f, 3.3333333f, gathering);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();
            CharacterBody aim = TargetBody;
            if (!fired)
            {
                // Scaling the step by the tick length keeps the turn at 60 per second, whatever
                // the tick rate.
                if (aim) Turn(aim.footPosition, 60f * Time.fixedDeltaTime);
                if (fixedAge >= NarutoBossKcmValues.bijuuCharge) Fire(aim);
                return;
            }
            // rolling is only assigned on the server, so the early exit once the ball is gone
            // (after 0.8 s) needs NetworkServer.active; on other peers only the 8 s limit ends the
            // state.
            if (isAuthority && fixedAge - firedAt > 8f) outer.SetNextStateToMain();
            else if (isAuthority && fixedAge - firedAt > 0.8f && !rolling && NetworkServer.active) outer.SetNextStateToMain();
        }

        void Fire(CharacterBody aim)
        {
            fired = true;
            firedAt = fixedAge;
            Vector3 mouth = head ? head.MouthPoint : characterBody.corePosition + Forward * 4f;
            if (held) Destroy(held);
            held = null;
            if (head) head.Lower();
            Util.PlaySound(LinkSounds.bijuuCry, gameObject);
            Say(NarutoVoiceLines.LinkBijuuFire, false);
            if (NetworkServer.active)
            {
                // The direction is not normalised; one shorter than 0.5 (squared length 0.25) is
                // replaced by Forward.
                Vector3 dir = aim ? BossStrike.Flat(aim.footPosition - characterBody.footPosition) : Forward;
                rolling = BossClashBall.Launch(characterBody, mouth, dir.sqrMagnitude > 0.25f ? dir : Forward);
            }
        }

        public override void OnExit()
        {
            if (held) Destroy(held);
            if (head) head.Lower();
            Release(0.25f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }
}
