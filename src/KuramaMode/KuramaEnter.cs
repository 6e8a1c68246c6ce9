/*
 * Plays the transformation into the form. Every copy shows the form and plays the entry animation,
 * sound, voice and burst; the Link variants are used when LinkContent.Stage is 1. Only the server
 * enters the form, grants timed HiddenInvincibility and tops up shadow clones. The authority
 * cancels the combo, holds the character still and returns to the main state after enterDuration.
 * It asks for InterruptPriority.Death while running.
 */
using EntityStates;
using HG;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Modules.BaseStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;
using System;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode
{
    public class KuramaEnter : BaseState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            FormController.ShowNow(base.gameObject, true);
            base.PlayCrossfade("FullBody, Override", LinkContent.Stage(base.characterBody) == 1 ? "LinkEnter" : "KcmEnter", "Roll.playbackRate", 1.08f, 0.05f);
            Util.PlaySound(KuramaSounds.transform, base.gameObject);
            StormVoice.Say(base.gameObject, LinkContent.Stage(base.characterBody) == 1 ? NarutoVoiceLines.LinkAwaken : NarutoVoiceLines.KuramaAwaken, 1f, true);
            // Falls back to the rasengan blast effect when no enter burst effect is assigned.
            EffectManager.SpawnEffect(KuramaContent.enterBurstEffect != null ? KuramaContent.enterBurstEffect : ShippudenAssets.rasenganBlastEffect, new EffectData
            {
                origin = base.characterBody.footPosition,
                scale = 6f
            }, false);
            if (NetworkServer.active)
            {
                FormController.ServerEnter(base.characterBody);
                base.characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, KuramaStaticValues.enterInvulnerability);
                CallClones();
            }

            if (base.isAuthority) SkillCancel.CancelCombo(base.gameObject);
        }

        private void CallClones()
        {
            // Only clones with a master that are not escorting count toward the target. If enough
            // already exist, toSummon is zero or negative and the loop does not run.
            int existing = ShadowClones.CloneBodiesOf(base.characterBody)
                .Count(clone => clone.master && !ShadowClones.Escorting(clone.master));
            int toSummon = KuramaStaticValues.clonesOnEnter - existing;
            Vector3 forward = base.characterDirection ? base.characterDirection.forward : base.transform.forward;
            forward.y = 0f;
            // A near-vertical facing would normalize badly, so it falls back to world forward.
            forward = forward.sqrMagnitude > 0.001f ? forward.normalized : Vector3.forward;
            for (int i = 0; i < toSummon; i++)
            {
                // Spreads clones 55 degrees apart in a fan centred behind the character, 2.6 units
                // out. For example, with 3 clones the angles are 125, 180 and 235 degrees.
                Vector3 offset = Quaternion.AngleAxis((i - (toSummon - 1) / 2f) * 55f + 180f, Vector3.up) * forward * 2.6f;
                Vector3 where = ShadowClones.OnGround(base.characterBody.footPosition + offset, 2f, 8f);
                ShadowClones.Summon(base.characterBody, where, Quaternion.LookRotation(forward), true);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.isAuthority && base.characterMotor)
            {
                base.characterMotor.moveDirection = Vector3.zero;
                Vector3 v = base.characterMotor.velocity;
                // Halves horizontal velocity every tick and clears move input, so the character
                // slides to a stop while keeping vertical speed.
                base.characterMotor.velocity = new Vector3(v.x * 0.5f, v.y, v.z * 0.5f);
            }
            if (base.isAuthority && base.fixedAge >= KuramaStaticValues.enterDuration)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            // When left early, crossfades to BufferEmpty so the entry animation does not keep
            // playing.
            if (base.fixedAge < KuramaStaticValues.enterDuration) base.PlayCrossfade("FullBody, Override", "BufferEmpty", 0.15f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }
    }
}
