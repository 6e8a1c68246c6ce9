/*
 * Leaves the form. Every copy hides the form and plays the landing animation, end sound and voice,
 * with the Link variant when the stage is 1. Only the server exits the form. The authority returns
 * to main after exitDuration, or sooner on a skill-cancel request once minimumAge has passed.
 */
using EntityStates;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode
{
    public class KuramaRevert : BaseState
    {
        private const float minimumAge = 0.15f;

        public override void OnEnter()
        {
            base.OnEnter();
            FormController.ShowNow(base.gameObject, false);
            if (NetworkServer.active) FormController.ServerExit(base.characterBody);
            base.PlayCrossfade("FullBody, Override", "Land", "Roll.playbackRate", 0.7f, 0.05f);
            Util.PlaySound(FourTailsSounds.transformEnd, base.gameObject);
            StormVoice.Say(base.gameObject, LinkContent.Stage(base.characterBody) == 1 ? NarutoVoiceLines.LinkAwakenEnd : NarutoVoiceLines.KuramaAwakenEnd, 1f, true);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!base.isAuthority) return;
            // A cancel request is honoured only after 0.15 s, so the first frames of the revert
            // always play.
            if (base.fixedAge >= KuramaStaticValues.exitDuration || base.fixedAge >= minimumAge && SkillCancel.Requested(base.skillLocator, base.inputBank, true))
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            // Cuts the revert animation to BufferEmpty when the state ends before exitDuration.
            if (base.fixedAge < KuramaStaticValues.exitDuration) base.PlayCrossfade("FullBody, Override", "BufferEmpty", 0.15f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Below minimumAge only PrioritySkill or higher can interrupt; after that anything
            // can.
            return base.fixedAge < minimumAge ? InterruptPriority.PrioritySkill : InterruptPriority.Any;
        }
    }
}
