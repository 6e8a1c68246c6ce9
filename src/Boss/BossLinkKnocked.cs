/*
 * A boss stun state: the boss kneels with the exposed buff set on the server for knockedTime
 * seconds, then gets up, clears the buff and returns to main at 5.4 s.
 */
using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;
using RoR2;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    public class BossLinkKnocked : BossState
    {
        bool up;

        public override void OnEnter()
        {
            base.OnEnter();
            Play("BossKneelDown", 0.5f, 0.05f, "Land");
            Say(NarutoVoiceLines.Hurt, true);
            if (NetworkServer.active) NarutoBossKcm.Set(characterBody, NarutoBossKcm.exposedBuff, true);
            LinkHeadLook head = characterBody.GetComponent<LinkHeadLook>();
            if (head) head.Lower();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();
            // Each fixed tick whose age falls in the 0.5 to 0.6 s window replays the kneel loop,
            // so it may start more than once.
            if (fixedAge >= 0.5f && fixedAge < 0.6f) Play("BossKneel", 1f, 0.1f, "Land");
            if (!up && fixedAge >= NarutoBossKcmValues.knockedTime)
            {
                up = true;
                Play("BossKneelUp", 0.3f, 0.05f, "Land");
                if (NetworkServer.active) NarutoBossKcm.Set(characterBody, NarutoBossKcm.exposedBuff, false);
            }
            // If knockedTime is above 5.4, the exit happens on the same tick as the stand-up,
            // which cuts the rise animation short.
            if (up && isAuthority && fixedAge >= 5.4f) outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            // Clearing the buff again here covers an exit forced before the stand-up ran.
            if (NetworkServer.active) NarutoBossKcm.Set(characterBody, NarutoBossKcm.exposedBuff, false);
            Release(0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}
