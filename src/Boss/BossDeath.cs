/*
 * Plays the boss's defeat as a timeline on fixedAge: at 0.9 seconds the active form's exit effects
 * play, at 1.7 the looks and server-side form flags are cleared and he kneels, at 3.3 he stands,
 * and from 3.7 he rises for 1.2 seconds. After that the server puffs him away and destroys the
 * body. Until he starts leaving, the authority pins him in place.
 */
using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    // The boss's defeat: he drops his form, kneels, speaks, gets up and leaves in a puff of smoke.
    public class BossDeath : BossState
    {
        private bool ended, kneeling, leaving, gone;
        /// <summary>
        /// Feet captured on entry; the final rise is measured from here.
        /// </summary>
        private Vector3 feet;

        public override void OnEnter()
        {
            base.OnEnter();
            feet = characterBody.footPosition;
            Play(Four ? "BossFourDown" : "BossKneelDown", 0.9f, 0.05f, "Land");
            Say(Four ? NarutoVoiceLines.FourDeath : NarutoVoiceLines.Death, true);
            if (NetworkServer.active)
            {
                // He goes solo to the end: the clones are dismissed
                NarutoBossClones.DismissAll(characterBody, false);
            }
            // The motor stays enabled only where this instance has authority.
            if (characterMotor) characterMotor.enabled = isAuthority;
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (isAuthority && characterMotor && !leaving)
            {
                characterMotor.moveDirection = Vector3.zero;
                // Horizontal motion is zeroed and only downward vertical speed is kept, so he can
                // settle but not drift: velocity (5, 3, -2) becomes zero, and (5, -4, 0) becomes
                // (0, -4, 0).
                characterMotor.velocity = new Vector3(0, Mathf.Min(0, characterMotor.velocity.y), 0);
            }
            if (!ended && fixedAge >= 0.9f)
            {
                ended = true;
                // Checks both the synced state and the look, so a form shown only by a ShowNow
                // override still gets its exit.
                if (NarutoBoss.IsFourTails(characterBody) || NarutoBossLook.Shown(gameObject))
                {
                    Play("FourExit", 0.8f, 0.05f, "BufferEmpty");
                    Util.PlaySound(FourTailsSounds.transformEnd, gameObject); // the Four-Tails exiting
                    if (FourTailsContent.steamEffect) EffectManager.SpawnEffect(FourTailsContent.steamEffect, new EffectData { origin = characterBody.corePosition }, false);
                }
                else if (NarutoBossKcm.Stage(characterBody) > 0 || NarutoBossKcmLook.Shown(gameObject) > 0)
                {
                    Util.PlaySound(FourTailsSounds.transformEnd, gameObject);
                    var link = characterBody.GetComponent<NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode.LinkHeadLook>();
                    if (link) link.Lower();
                }
                Say(NarutoVoiceLines.AwakenEnd, false);
            }
            if (ended && !kneeling && fixedAge >= 1.7f)
            {
                kneeling = true;
                // Hides the form here at once and holds it hidden for 1.5 seconds while the
                // server's cleared flag propagates.
                NarutoBossLook.ShowNow(gameObject, false);
                NarutoBossKcmLook.ShowNow(gameObject, 0);
                if (NetworkServer.active) { NarutoBoss.SetFourTails(characterBody, false); NarutoBossKcm.SetStage(characterBody, 0); }
                Play("BossKneel", 1f, 0.15f, "Land");
            }
            if (kneeling && !leaving && fixedAge >= 3.3000002f)
            {
                leaving = true;
                Play("BossKneelUp", 0.25f, 0.05f, "Land");
                Say(NarutoVoiceLines.BelieveIt, true);
            }
            // Getting up, he jumps and dissolves into smoke
            if (leaving && !gone)
            {
                // The rise runs from 3.7 to 4.9 seconds on a quadratic curve: at t = 0.5 the feet
                // are 11.25 units above the captured position, and at t = 1 they reach 45; before
                // 3.7, t is negative and he stays put.
                var t = (fixedAge - 3.7000003f) / 1.20f;
                if (t > 0)
                {
                    // The jump clip plays on the ticks within the first 0.06 seconds of the rise.
                    if (t < 0.05f) Play("BossJump", 0.5f, 0.05f, "CloneArrive");
                    PlaceFeet(feet + Vector3.up * 45 * t * t);
                }
                if (t >= 1f)
                {
                    gone = true;
                    // Only the server puffs and destroys the body; other instances just stop
                    // moving him.
                    if (NetworkServer.active)
                    {
                        ShadowClones.Puff(characterBody.corePosition, 4f);
                        Destroy(gameObject);
                    }
                }
            }
        }
        public override InterruptPriority GetMinimumInterruptPriority() => (InterruptPriority)9;
    }
}
