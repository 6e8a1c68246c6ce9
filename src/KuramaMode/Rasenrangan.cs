/*
 * Summons the form's orbs as a short gesture. It plays the orb animation, sound and a turn-based
 * voice line. The server equips the orbs on entry, and the authority returns to main after
 * orbsGestureDuration.
 */
using EntityStates;
using HG;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode
{
    public class Rasenrangan : BaseSkillState, IFormState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            base.PlayCrossfade("Gesture, Override", "KcmOrbs", "Roll.playbackRate", 0.39f, 0.05f);
            Util.PlaySound(ShippudenSounds.rasenganForm, base.gameObject);
            StormVoice.SayInTurn(base.gameObject, NarutoVoiceLines.KuramaRasengan, "rasengan", false);
            // Only the server equips the orbs; other copies play just the animation and sound.
            if (NetworkServer.active) KuramaOrbs.ServerEquip(base.characterBody);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The gesture's length is set by orbsGestureDuration, not by the 0.39 crossfade
            // duration.
            if (base.isAuthority && base.fixedAge >= KuramaStaticValues.orbsGestureDuration) outer.SetNextStateToMain();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;
    }
}
