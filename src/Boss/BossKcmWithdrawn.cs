/*
 * Exposed phase after the cloak breaks. On entry the server sets the exposed buff and kills every
 * golden clone, and a brief smoke aura attaches to the chest. The boss kneels. At 4 seconds the
 * cloak look, animation and voice return, and at withdrawnTime Relight clears the exposed flag and
 * knocks foes back around him. Once relit, the authority leaves at 5.5 seconds. OnExit clears the
 * flag again, so it is removed however the state ends.
 */
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    // Knocked out of the cloak: every clone is dismissed and he kneels exposed, then relights with a burst.
    public class BossKcmWithdrawn : BossState
    {
        /// <summary>
        /// Latched at 4 seconds. It also stops the kneel animation from being replayed.
        /// </summary>
        private bool glowing;
        private bool relit;
        /// <summary>
        /// Destroyed after 2.5 seconds, or earlier in OnExit.
        /// </summary>
        private GameObject smoke;

        public override void OnEnter()
        {
            base.OnEnter();
            Play("BossKneelDown", 0.6f, 0.06f, "Land");
            Say(NarutoVoiceLines.KuramaAwakenEnd, true);
            Util.PlaySound(FourTailsSounds.transformEnd, gameObject);

            Transform chest = Child("Chest");
            if (FourTailsContent.residueAuraPrefab && chest)
            {
                smoke = Object.Instantiate(FourTailsContent.residueAuraPrefab, chest);
                smoke.transform.localPosition = Vector3.zero;
                smoke.transform.localScale = Vector3.one * 1.2f;
                Object.Destroy(smoke, 2.5f);
            }
            // Clients only play the visuals. The exposed flag and clone removal are server-only.
            if (!NetworkServer.active) return;
            NarutoBossKcm.Set(characterBody, NarutoBossKcm.exposedBuff, true);
            foreach (CharacterBody clone in NarutoBossKcm.GoldenClones(characterBody))
            {
                ShadowClones.Puff(clone.corePosition, 1.2f);
                if (clone.master) clone.master.TrueKill();
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();
            // Switches from the kneel-down to the kneel animation during the 0.6–0.7 second
            // window.
            if (this.fixedAge >= 0.6f && this.fixedAge < 0.7f && !glowing)
                Play("BossKneel", 1f, 0.1f, "Land");
            if (!glowing && this.fixedAge >= 4f)
            {
                glowing = true;
                NarutoBossKcmLook.ShowNow(gameObject, 1);
                Play("KcmEnter", 1.5f, 0.08f, "Land");
                Util.PlaySound(KuramaSounds.transform, gameObject);
                Say(NarutoVoiceLines.KuramaAwaken, false);
            }
            // Relight runs once, when withdrawnTime is reached.
            if (!relit && this.fixedAge >= NarutoBossKcmValues.withdrawnTime) Relight();
            // Leaving requires both the relight and 5.5 seconds, so a withdrawnTime past 5.5 makes
            // the state exit on the tick after the relight.
            if (relit && isAuthority && this.fixedAge >= 5.5f) outer.SetNextStateToMain();
        }

        // Ends the exposed window with a knockback burst around him.
        private void Relight()
        {
            // Latched before the server check so clients do not retry every tick.
            relit = true;
            if (!NetworkServer.active) return;
            NarutoBossKcm.Set(characterBody, NarutoBossKcm.exposedBuff, false);
            NarutoBossGuard guard = GetComponent<NarutoBossGuard>();
            if (guard) guard.Relight();
            Vector3 at = characterBody.footPosition;
            BossStrike.Hit(characterBody, delegate(CharacterBody body)
            {
                return BossStrike.InCircle(at, NarutoBossKcmValues.relightRadius, body,
                    8f, 5f);
            }, NarutoBossKcmValues.relightDamage, BossStrike.Away(at, NarutoBossKcmValues.relightForce, NarutoBossKcmValues.relightLift),
            DamageTypeCombo.Generic, 1f);
            if (KuramaContent.enterBurstEffect)
                EffectManager.SpawnEffect(KuramaContent.enterBurstEffect,
                    new EffectData { origin = at, scale = NarutoBossKcmValues.relightRadius }, true);
            BossStrike.Shake(at, 2.5f, 0.4f, 60f);
        }

        public override void OnExit()
        {
            if (smoke) Object.Destroy(smoke);
            // Clearing here covers an exit before Relight had a chance to run.
            if (NetworkServer.active) NarutoBossKcm.Set(characterBody, NarutoBossKcm.exposedBuff, false);
            Release(0.2f);
            base.OnExit();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            // Death priority means only a Death-level interrupt can cut the exposed window short.
            return EntityStates.InterruptPriority.Death;
        }
    }
}
