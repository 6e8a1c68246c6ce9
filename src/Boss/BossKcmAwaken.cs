/*
 * Runs the boss's later-phase states: two takedown transitions, a multi-blow combo base with two
 * branches, a repeated flash dash and an orb gesture. Each state steps forward on fixedAge
 * thresholds, with one-shot flags or an enum so that each step fires once. Visuals, sound and
 * animation run on every peer. Damage, buffs, throws and networked effects are gated on
 * NetworkServer.active, and state changes are gated on isAuthority. Both takedowns end by calling
 * PhaseTwo on the server before the authority returns to the main state. BossKcmMoves holds the
 * arena relocation shared by the KCM takedown.
 */
using System.Collections.Generic;
using EntityStates;
using KizunaMod;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    /// <summary>
    /// Takedown into Kurama Chakra Mode. He kneels while the tailed residue bubbles around his chest,
    /// flares into the new look, bursts, and, when the arena has a clearing, flashes there to go on.
    /// </summary>
    public class BossKcmAwaken : BossState
    {
        /// <summary>
        /// One-shot flags for the takedown's steps, set in order: flared, burst, then either done
        /// directly or flashing, down and done.
        /// </summary>
        private bool flared;
        private bool burst;
        private bool flashing;
        private bool down;
        private bool done;
        /// <summary>
        /// fixedAge stamps for each step, so that later thresholds are measured from when that step
        /// began rather than from OnEnter.
        /// </summary>
        private float flareAt, burstAt, flashAt, downAt;
        /// <summary>
        /// Aura instance parented to the chest. Flare hands it off to a delayed destroy and nulls
        /// it, and OnExit destroys it only if Flare never ran.
        /// </summary>
        private GameObject bubbles;
        /// <summary>
        /// True only when an arena exists and has at least one clearing. It selects the
        /// flash-to-clearing branch over the in-place burst.
        /// </summary>
        private bool moving;
        /// <summary>
        /// Grounded target point built from the arena's first clearing; any other clearings are
        /// ignored.
        /// </summary>
        private Vector3 clearing;
        /// <summary>
        /// Foot position when the flash starts, used as the start of the arc.
        /// </summary>
        private Vector3 flashFrom;

        public override void OnEnter()
        {
            base.OnEnter();
            KizunaArena arena = KizunaArena.current;
            // The short-circuit keeps clearings from being read when there is no arena.
            moving = arena != null && arena.clearings.Length > 0;
            if (moving)
                clearing = BossVfx.Ground(arena.clearings[0], 10f, 30f);

            // Clones are dismissed only on the server.
            if (NetworkServer.active)
                NarutoBossClones.DismissAll(characterBody, true);

            // Kneel first, then the Kurama enter.
            Play("BossKneelDown", 0.6f, 0.08f, "Land");
            Say(NarutoVoiceLines.Hurt, true);

            Transform chest = Child("Chest");
            // The aura is spawned only when the prefab is loaded and a "Chest" child exists;
            // otherwise bubbles stays null and Flare skips the fade.
            if (FourTailsContent.residueAuraPrefab && chest != null)
            {
                bubbles = UnityEngine.Object.Instantiate(FourTailsContent.residueAuraPrefab, chest);
                bubbles.transform.localPosition = Vector3.zero;
                bubbles.transform.localScale = Vector3.one * 1.5f;
            }

            // The cinematic is given 3.6 seconds, but Burst stops it explicitly and OnExit stops
            // it again if the state ends early.
            KizunaArena.current?.Tremble(2.8f);
            Util.PlaySound(FourTailsSounds.roarStart, gameObject);
            KizunaBossCinematic.Play(characterBody, KizunaBossCinematic.Kind.Burst, 2.8f + 0.8f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!flashing) Hold();   // the flash drives his own motion

            // Press the crouch over Kneel Down, not after it.
            if (!flared && fixedAge >= 0.6f && fixedAge < 0.7f)
                Play("BossKneel", 1f, 0.1f, "Land");

            // The window above spans several fixed steps, so "BossKneel" can be replayed on each
            // of them until 0.7. Flare then fires once when fixedAge reaches kcmKneel, and the
            // flared flag keeps it from repeating.
            if (!flared && fixedAge >= NarutoBossKcmValues.kcmKneel) Flare();
            // Burst is timed from flareAt, so it lands kcmKneel + kcmFlare after entry.
            if (flared && !burst && fixedAge - flareAt >= NarutoBossKcmValues.kcmFlare) Burst();

            // done stops Finish from running again on later ticks while the state machine
            // switches.
            if (burst && !done)
            {
                // With no clearing, the state finishes 0.6 seconds after the burst, and the return
                // skips the flash logic entirely.
                if (!moving)
                {
                    if (fixedAge - burstAt >= 0.6f)
                    {
                        Finish();
                    }
                    return;
                }

                // A beat after the burst, he flashes to the clearing.
                if (!flashing && !down && fixedAge - burstAt >= NarutoBossKcmValues.kcmFlashDelay)
                    Flash();
                // Once started, the flash is tracked every tick from flashAt.
                if (flashing)
                {
                    // t runs from 0 to 1 over kcmFlashTime and is clamped so the arc never
                    // overshoots.
                    float t = Mathf.Clamp01((fixedAge - flashAt) / NarutoBossKcmValues.kcmFlashTime);
                    // The arc rises by sin(t·π)·6, which is 0 at both ends and 6 at the midpoint.
                    // For example, going from (0,0,0) to (20,0,0) at t = 0.5 places the feet at
                    // (10,6,0).
                    PlaceFeet(Vector3.Lerp(flashFrom, clearing, t) + Vector3.up * Mathf.Sin(t * Mathf.PI) * 6f);
                    // When t reaches 1, Down snaps him onto the clearing and starts the landing
                    // timer.
                    if (t >= 1f) Down();
                }
                else if (down && fixedAge - downAt >= NarutoBossKcmValues.kcmLanded)
                {
                    // Finish runs kcmLanded seconds after landing.
                    Finish();
                }
            }
        }

        private void Flare()
        {
            flared = true;
            flareAt = fixedAge;

            // Stopping emission lets the existing particles live out their life, and the 1-second
            // destroy removes the object afterward.
            if (bubbles)
            {
                // The bubbles stop emitting and fade out.
                ParticleSystem[] systems = bubbles.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < systems.Length; i++)
                    systems[i].Stop(true, ParticleSystemStopBehavior.StopEmitting);
                UnityEngine.Object.Destroy(bubbles, 1f);
                // Nulling the field keeps OnExit from destroying the aura instantly and cutting
                // the fade short.
                bubbles = null;
            }

            // The new look is shown on every peer; the stage and the guard relight are changed
            // only on the server.
            NarutoBossKcmLook.ShowNow(gameObject, 1);
            if (NetworkServer.active)
            {
                NarutoBossKcm.SetStage(characterBody, 1);
                NarutoBossGuard guard = GetComponent<NarutoBossGuard>();
                if (guard) guard.Relight();
            }

            Play("KcmEnter", 1.9f, 0.06f, "Land");
            Util.PlaySound(KuramaSounds.transform, gameObject);
            Say(NarutoVoiceLines.KuramaAwaken, true);
        }

        private void Burst()
        {
            burst = true;
            burstAt = fixedAge;
            // The cinematic ends at the burst rather than running its full length.
            KizunaBossCinematic.Stop(characterBody);
            Util.PlaySound(FourTailsSounds.burst, gameObject);

            // Everything below needs the server: damage, the player throw and the networked
            // effects.
            if (!NetworkServer.active) return;

            // The foot position is captured once, so the hit circle and the effects all center on
            // where he stood at the burst.
            Vector3 foot = characterBody.footPosition;
            if (moving)
            {
                // The wave throws the players to the clearing, where the fight goes on.
                BossKcmMoves.ThrowAll(characterBody, clearing, "the KCM");
            }
            else
            {
                // With no clearing, bodies inside kcmBurstRadius of the foot are hit and pushed
                // away from it.
                BossStrike.Hit(characterBody,
                    body => BossStrike.InCircle(foot, NarutoBossKcmValues.kcmBurstRadius, body, 10f, 6f),
                    3f, BossStrike.Away(foot, 3200f, 700f),
                    DamageTypeCombo.Generic, 1f, null, null);
            }

            // Kurama's Enter Burst, widened, with the roar ring.
            if (KuramaContent.enterBurstEffect)
                EffectManager.SpawnEffect(KuramaContent.enterBurstEffect,
                    new EffectData { origin = foot, scale = 14f }, true);
            // Both effects are spawned at the same foot point with the same scale of 14.
            if (FourTailsContent.roarRingEffect)
                EffectManager.SpawnEffect(FourTailsContent.roarRingEffect,
                    new EffectData { origin = foot, scale = 14f }, true);
            // The camera shake is centered on the burst spot.
            BossStrike.Shake(foot, 4f, 0.8f, 120f);
        }
        private void Flash()
        {
            flashing = true;
            flashAt = fixedAge;
            // flashFrom is fixed here, so the lerp in FixedUpdate starts from where he stood when
            // the flash began.
            flashFrom = characterBody.footPosition;
            // Face the clearing, then the flash.
            Face(clearing);
            Play("KcmFlash", 0.45f, 0.03f, "BossFall");
            Util.PlaySound(KuramaSounds.flash, gameObject);
            KuramaFlashStreak.Draw(characterBody.corePosition, clearing + Vector3.up * 2f, 0.45f);
            // Only the authority, which drives the motor, ungrounds him, for 0.2 seconds as the
            // arc begins.
            if (isAuthority && characterMotor)
                characterMotor.Motor.ForceUnground(0.2f);
        }

        private void Down()
        {
            flashing = false;
            down = true;
            downAt = fixedAge;
            // Placing the feet exactly on the clearing keeps the landing point independent of the
            // last lerp step.
            PlaceFeet(clearing);
            Face(clearing + BossKcmMoves.Away(clearing));   // land facing away from the nearest head
            Play("KcmFlashEnd", 1.1f, 0.03f, "Land");
            Util.PlaySound(KuramaSounds.flashEnd, gameObject);
            // The flash effect is spawned only on the server and only if it is loaded.
            if (NetworkServer.active && KuramaContent.flashEffect)
                EffectManager.SpawnEffect(KuramaContent.flashEffect,
                    new EffectData { origin = clearing + Vector3.up, scale = 6f }, true);
        }

        private void Finish()
        {
            done = true;
            // PhaseTwo runs only on the server and only if the body has a KizunaRivalBoss.
            if (NetworkServer.active)
            {
                KizunaRivalBoss rival = GetComponent<KizunaRivalBoss>();
                if (rival) rival.PhaseTwo();
            }
            // Only the authority leaves the state; other peers follow through the state machine.
            if (isAuthority) outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            // This cleanup covers an early exit: the cinematic is stopped again, and the aura is
            // destroyed if Flare never ran.
            KizunaBossCinematic.Stop(characterBody);
            if (bubbles) UnityEngine.Object.Destroy(bubbles);
            Release(0.2f);
            base.OnExit();
        }

        /// <summary>
        /// The minimum interrupt priority is two steps above Death, so only an interrupt at that
        /// level or higher can replace the takedown.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death + 2;
    }

    /// <summary>What the reveal moments have in common, for both branches.</summary>
    internal static class BossKcmMoves
    {
        /// <summary>
        /// Returns a unit vector pointing from the nearest arena head toward the clearing. Heads
        /// within 1 unit (sqrMagnitude ≤ 1) are ignored. With clearing (10,0,0) and heads at
        /// (0,0,0) and (10,0,30), the squared distances are 100 and 900, so the result is (1,0,0).
        /// It falls back to Vector3.forward when there is no arena, no head, or only heads that are
        /// too close.
        /// </summary>
        internal static Vector3 Away(Vector3 clearing)
        {
            KizunaArena arena = KizunaArena.current;
            Vector3 away = Vector3.forward;
            float nearest = float.PositiveInfinity;
            // With no arena the loop runs over an empty array, so the fallback is returned.
            foreach (Vector3 head in arena != null ? arena.heads : new Vector3[0])
            {
                Vector3 d = BossStrike.Flat(clearing - head);
                if (d.sqrMagnitude < nearest && d.sqrMagnitude > 1f)
                {
                    nearest = d.sqrMagnitude;
                    away = d.normalized;
                }
            }
            return away;
        }

        /// <summary>
        /// Throws every player, and every minion a player owns, to the clearing, fanned out in a row.
        /// </summary>
        internal static void ThrowAll(CharacterBody boss, Vector3 clearing, string what)
        {
            // With no arena nothing is thrown, the duel is not moved and nothing is logged.
            KizunaArena arena = KizunaArena.current;
            if (arena == null) return;

            Vector3 away = Away(clearing);
            // Without a team component, the boss is treated as being on the Monster team.
            TeamIndex team = boss.teamComponent ? boss.teamComponent.teamIndex : TeamIndex.Monster;
            List<CharacterBody> thrown = new List<CharacterBody>();
            // The candidates are foes of the boss's team that are either player-controlled or
            // minions whose owner master has a player controller.
            foreach (CharacterBody other in CharacterBody.readOnlyInstancesList)
            {
                if (!BossStrike.Foe(other, team)) continue;
                CharacterMaster m = other.master;
                CharacterMaster owner = m && m.minionOwnership ? m.minionOwnership.ownerMaster : null;
                if (other.isPlayerControlled || (owner && owner.playerCharacterMasterController))
                    thrown.Add(other);
            }

            for (int i = 0; i < thrown.Count; i++)
            {
                // Spreads the bodies evenly across −35° to +35° around the away direction. Three
                // bodies get −35, 0 and 35; a single body gets 0, which avoids dividing by zero.
                float slot = thrown.Count > 1 ? Mathf.Lerp(-35f, 35f, i / (float)(thrown.Count - 1)) : 0f;
                // Each landing point lies 16 units from the clearing along its rotated direction,
                // then is grounded.
                Vector3 to = BossVfx.Ground(clearing + Quaternion.AngleAxis(slot, Vector3.up) * away * 16f, 15f, 30f);
                // Bodies with a motor are thrown through the arena; those without one are
                // teleported.
                if (thrown[i].characterMotor) arena.Throw(thrown[i], to);
                else TeleportHelper.TeleportBody(thrown[i], to);
            }

            // The duel moves with them.
            arena.MoveDuel(clearing);

            // The log reports how many bodies were moved and to which clearing.
            Log.Info($"the Naruto rival's {what}: {thrown.Count} thrown to the clearing at {clearing}");
        }
    }

    /// <summary>
    /// Link Mode takedown: the head rises on guard, he links into the new look, then bursts.
    /// </summary>
    public class BossLinkAwaken : BossState
    {
        /// <summary>
        /// One-shot flags: linked, then burst, then done.
        /// </summary>
        private bool linked;
        private bool burst;
        private bool done;
        /// <summary>
        /// Head look fetched on entry. Burst and OnExit both null-check it before lowering it.
        /// </summary>
        private LinkHeadLook head;

        public override void OnEnter()
        {
            base.OnEnter();
            // On the server, entry dismisses clones, zeroes the orbs buff if it exists and clears
            // the exposed buff.
            if (NetworkServer.active)
            {
                NarutoBossClones.DismissAll(characterBody, true);
                if (NarutoBossKcm.orbsBuff)
                    characterBody.SetBuffCount(NarutoBossKcm.orbsBuff.buffIndex, 0);
                NarutoBossKcm.Set(characterBody, NarutoBossKcm.exposedBuff, false);
            }

            Play("LinkEnter", 2.4f, 0.08f, "BossGather");
            Util.PlaySound(KuramaSounds.transform, gameObject);
            Say(NarutoVoiceLines.LinkAwaken, true);

            // The head rises on guard with its jaw half open.
            head = LinkHeadLook.Get(characterBody);
            head.size = NarutoBossKcmValues.headSize;
            head.Raise(LinkHeadLook.Mode.Guard);
            head.jawTarget = 0.4f;
            KizunaArena.current?.Tremble(2.4f);
            KizunaBossCinematic.Play(characterBody, KizunaBossCinematic.Kind.Burst, 2.4f + 0.4f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();

            // The link look and stage 2 arrive at 1.6 × 0.6 = 0.96 seconds.
            if (!linked && fixedAge >= 1.6f * 0.6f)
            {
                linked = true;
                NarutoBossKcmLook.ShowNow(gameObject, 2);
                if (NetworkServer.active)
                    NarutoBossKcm.SetStage(characterBody, 2);
                Util.PlaySound(LinkSounds.headRoar, gameObject);
            }

            // Both thresholds use absolute fixedAge. The burst fires at linkGather, and the finish
            // comes linkAfter seconds after that.
            if (!burst && fixedAge >= NarutoBossKcmValues.linkGather) Burst();
            if (burst && !done && fixedAge >= NarutoBossKcmValues.linkGather + NarutoBossKcmValues.linkAfter)
            {
                done = true;
                if (NetworkServer.active)
                {
                    // As in the KCM takedown, PhaseTwo runs on the server and the authority
                    // returns to main.
                    KizunaRivalBoss rival = GetComponent<KizunaRivalBoss>();
                    if (rival) rival.PhaseTwo();
                }
                if (isAuthority) outer.SetNextStateToMain();
            }
        }

        private void Burst()
        {
            burst = true;
            KizunaBossCinematic.Stop(characterBody);
            // The head is lowered at the burst, and the channel clip is stretched over linkAfter
            // so it lasts until the finish.
            if (head) head.Lower();
            Play("LinkBallChannel", NarutoBossKcmValues.linkAfter, 0.05f, "BossGather");
            Util.PlaySound(FourTailsSounds.burst, gameObject);
            Say(NarutoVoiceLines.LinkHead, true);

            // Damage and networked effects come only from the server.
            if (!NetworkServer.active) return;
            Vector3 foot = characterBody.footPosition;
            // Bodies within linkBurstRadius of the foot are hit and pushed away using the link
            // force and lift values.
            BossStrike.Hit(characterBody,
                body => BossStrike.InCircle(foot, NarutoBossKcmValues.linkBurstRadius, body, 10f, 6f),
                NarutoBossKcmValues.linkBurstDamage, BossStrike.Away(foot, NarutoBossKcmValues.linkBurstForce, NarutoBossKcmValues.linkBurstLift),
                DamageTypeCombo.Generic, 1f, null, null);

            // The Kurama burst shell plus the tailed burst.
            if (KuramaContent.enterBurstEffect)
                EffectManager.SpawnEffect(KuramaContent.enterBurstEffect,
                    new EffectData { origin = foot, scale = 12f }, true);
            // The tailed burst is centered on the core position, while the Kurama shell is at the
            // feet.
            if (FourTailsContent.burstEffect)
                EffectManager.SpawnEffect(FourTailsContent.burstEffect,
                    new EffectData { origin = characterBody.corePosition, scale = 12f }, true);
            // The camera shake is centered on the burst spot.
            BossStrike.Shake(foot, 4f, 0.7f, 100f);
        }

        public override void OnExit()
        {
            KizunaBossCinematic.Stop(characterBody);
            // Lowering the head again covers an exit before Burst.
            if (head) head.Lower();
            Release(0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death + 2;
    }

    /// <summary>
    /// A combo of blows read from the branch's state lists. Durations and hit fractions are
    /// measured off the clip, so the hit lands at the end of the windup.
    /// </summary>
    public abstract class BossBranchCombo : BossState
    {
        /// <summary>
        /// These per-blow arrays are indexed by blow. States sets the number of blows, so the other
        /// arrays must be at least that long.
        /// </summary>
        protected abstract string[] States { get; }
        protected abstract float[] Durations { get; }
        protected abstract float[] Hits { get; }
        protected abstract float[] Damages { get; }
        protected abstract float Windup(bool last);
        protected abstract float Reach { get; }
        protected abstract float HalfAngle(bool last);
        protected virtual DamageTypeCombo Type(bool last) => DamageTypeCombo.GenericPrimary;
        protected abstract Vector3 Push(bool last, Vector3 forward);
        protected abstract string[] FinisherLine { get; }

        /// <summary>
        /// blow starts at −1, so the first Next call moves it to 0.
        /// </summary>
        private int blow = -1;
        /// <summary>
        /// Per-blow timing: blowStart is when the blow began, hitAt is when it strikes, duration is
        /// when it ends, and clip is the rate value saved for rescaling at the hit marker.
        /// </summary>
        private float blowStart, hitAt, duration, clip;
        /// <summary>
        /// struck and paced fire once per blow; recovering marks the pause after the finisher.
        /// </summary>
        private bool struck, paced, recovering;
        /// <summary>
        /// Total ground closed during the windup, spread across the fixed steps before hitAt.
        /// </summary>
        private Vector3 lunge;

        public override void OnEnter()
        {
            base.OnEnter();
            Next();
        }

        /// <summary>
        /// True on the finisher, which is the last entry in States.
        /// </summary>
        private bool Last => blow == States.Length - 1;

        private void Next()
        {
            blow++;
            blowStart = fixedAge;
            struck = paced = false;

            CharacterBody target = TargetBody;
            // Turn is given 180 on the first blow and 30 on the later ones.
            if (target) Turn(target.footPosition, blow == 0 ? 180f : 30f);

            float windup = Windup(Last);
            // The hit fraction is clamped to 0.05–0.95 so neither playTime nor the remaining tail
            // can blow up.
            float hit = Mathf.Clamp(Hits[blow], 0.05f, 0.95f);
            hitAt = windup;
            // Speed the clip up so its hit marker lands at the end of the windup.
            duration = windup + Durations[blow] * (1f - hit);
            float playTime = windup / hit;

            Play(States[blow], playTime, 0.08f, "BufferEmpty");
            Animator animator = GetModelAnimator();
            // This holds the rate parameter Play left on the animator, scaled by playTime, for the
            // rescale at the hit marker. With no animator it falls back to the blow's own
            // duration.
            clip = animator ? animator.GetFloat("Roll.playbackRate") * playTime : Durations[blow];

            // Close the ground to Reach - 2 during the windup, capped per blow.
            lunge = Vector3.zero;
            // Example with Reach 6: a target 10 units away gives gap 6, capped to a lunge of 4; at
            // 5 units the lunge is 1; at 4.3 units the gap of 0.3 is too small, so there is no
            // lunge. The lunge follows Forward, not the direction to the target.
            if (target)
            {
                Vector3 toward = BossStrike.Flat(target.footPosition - characterBody.footPosition);
                float gap = toward.magnitude - (Reach - 2f);
                if (gap > 0.5f) lunge = Forward * Mathf.Min(gap, 4f);
            }

            // The finisher gets a line, the other blows a grunt.
            if (Last) Say(FinisherLine, false);
            else Modules.StormVoice.Say(gameObject, NarutoVoiceLines.Grunt, 0.35f, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            float age = fixedAge - blowStart;

            if (recovering)
            {
                Hold();
                if (isAuthority && age >= 0.9f) outer.SetNextStateToMain();
                return;
            }

            // The authority stops horizontal motion and keeps only downward vertical velocity, so
            // he can fall but not rise or drift.
            if (isAuthority && characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                characterMotor.velocity = new Vector3(0f, Mathf.Min(0f, characterMotor.velocity.y), 0f);
                // Each step adds lunge × dt / hitAt, so the lunge is fully applied by the hit. The
                // 0.05 floor guards against a tiny windup.
                if (lunge != Vector3.zero && age < hitAt)
                    characterMotor.rootMotion += lunge * (Time.fixedDeltaTime / Mathf.Max(0.05f, hitAt));
            }

            // At the hit marker the clip runs at its own rate for the rest of its length.
            if (!paced && age >= hitAt)
            {
                paced = true;
                Animator animator = GetModelAnimator();
                if (animator) animator.SetFloat("Roll.playbackRate", clip / Mathf.Max(0.05f, Durations[blow]));
                Util.PlaySound(Last ? FourTailsSounds.clawBigSwing : ShippudenSounds.comboSwing, gameObject);
            }

            // The strike is separate from pacing but fires on the same tick, and it is applied
            // once per blow.
            if (!struck && age >= hitAt)
            {
                struck = true;
                Strike();
            }

            // When a blow ends, the next one starts; after the finisher, blowStart is reset so the
            // 0.9-second recovery counts from that point.
            if (age >= duration)
            {
                if (!Last) Next();
                else { recovering = true; blowStart = fixedAge; }  // the recovery is charged after the finisher lands
            }
        }

        /// <summary>
        /// Hits are resolved only on the server.
        /// </summary>
        private void Strike()
        {
            if (!NetworkServer.active) return;
            bool last = Last;
            // The sector starts a little behind the body.
            Vector3 apex = characterBody.corePosition - Forward * 1.5f;
            Vector3 forward = Forward;
            float half = HalfAngle(last);

            // The radius is Reach + 1.5, which makes up for the apex being set 1.5 back. Each hit
            // body gets the same push from the captured forward direction.
            int hits = BossStrike.Hit(characterBody,
                body => BossStrike.InSector(apex, forward, Reach + 1.5f, half, body, 6f),
                Damages[blow], body => Push(last, forward), Type(last), 1f, null, ShippudenAssets.hitSparkEffect);
            // When nothing is hit, there is no hit sound and no shake.
            if (hits <= 0) return;

            EffectManager.SimpleSoundEffect(
                (last ? ShippudenAssets.comboFinisherHitSoundEvent
                      : ShippudenAssets.comboHitSoundEvent).index,
                characterBody.corePosition, true);

            // Only the finisher shakes the camera.
            if (last) BossStrike.Shake(characterBody.corePosition, 2f, 0.3f, 30f);
        }

        public override void OnExit()
        {
            Release(0.15f);
            base.OnExit();
        }

        /// <summary>
        /// The combo yields to interrupts at PrioritySkill or above.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }

    /// <summary>
    /// KCM branch: every blow uses the same windup, and only the finisher's push adds lift.
    /// </summary>
    public class BossKcmCombo : BossBranchCombo
    {
        protected override string[] States => NarutoBossKcmValues.comboStates;
        protected override float[] Durations => NarutoBossKcmValues.comboDurations;
        protected override float[] Hits => NarutoBossKcmValues.comboHits;
        protected override float[] Damages => NarutoBossKcmValues.comboDamages;
        protected override float Windup(bool last) => NarutoBossKcmValues.comboWindup;
        protected override float Reach => NarutoBossKcmValues.comboReach;
        protected override float HalfAngle(bool last) => last ? NarutoBossKcmValues.comboLastHalfAngle : NarutoBossKcmValues.comboHalfAngle;

        protected override Vector3 Push(bool last, Vector3 forward) =>
            last
                ? forward * NarutoBossKcmValues.comboLastForce + Vector3.up * NarutoBossKcmValues.comboLastLift
                : forward * NarutoBossKcmValues.comboForce;

        protected override string[] FinisherLine => NarutoVoiceLines.KuramaFinisher;
    }

    /// <summary>
    /// Link branch: it reads the link value set, and its finisher also stuns.
    /// </summary>
    public class BossLinkCombo : BossBranchCombo
    {
        protected override string[] States => NarutoBossKcmValues.linkStates;
        protected override float[] Durations => NarutoBossKcmValues.linkDurations;
        protected override float[] Hits => NarutoBossKcmValues.linkHits;
        protected override float[] Damages => NarutoBossKcmValues.linkDamages;

        // The finisher winds up longer than the first blow.
        protected override float Windup(bool last) => last ? NarutoBossKcmValues.linkLastWindup : NarutoBossKcmValues.linkWindup;
        protected override float Reach => NarutoBossKcmValues.linkReach;
        protected override float HalfAngle(bool last) => last ? NarutoBossKcmValues.linkLastHalfAngle : NarutoBossKcmValues.linkHalfAngle;

        protected override Vector3 Push(bool last, Vector3 forward) =>
            last
                ? forward * NarutoBossKcmValues.linkLastForce + Vector3.up * NarutoBossKcmValues.linkLastLift
                : forward * NarutoBossKcmValues.linkForce;

        protected override string[] FinisherLine => NarutoVoiceLines.LinkFinisher;

        protected override DamageTypeCombo Type(bool last)
        {
            DamageTypeCombo combo = DamageTypeCombo.GenericPrimary;
            // The finisher stuns.
            if (last) combo.damageType |= DamageType.Stun1s;
            // The local copy adds Stun1s on top of GenericPrimary only for the last blow.
            return combo;
        }
    }

    /// <summary>
    /// A telegraphed flash dash past the target, repeated once more below half health.
    /// Each pass hits along its path and pushes bodies to the side.
    /// </summary>
    public class BossKcmFlash : BossState
    {
        /// <summary>
        /// Steps cycle Warn, then Dash, repeating Warn and Dash until count passes are done, then
        /// Rest.
        /// </summary>
        private enum Step { Warn, Dash, Rest }

        private Step step;
        /// <summary>
        /// count is the number of passes chosen on entry; done counts the passes completed.
        /// </summary>
        private int count;
        private int done;
        private float stepAt;
        /// <summary>
        /// Length of the current warning. The first pass uses flashWarning, and each later pass
        /// uses flashNextWarning.
        /// </summary>
        private float warning;
        private Vector3 from, to;

        public override void OnEnter()
        {
            base.OnEnter();
            HealthComponent health = characterBody.healthComponent;
            // With no health component or zero full health, the fraction defaults to 1, so the
            // normal count is used.
            float fraction = health && health.fullHealth > 0f ? health.health / health.fullHealth : 1f;
            // Below half health he dashes three times.
            count = fraction <= NarutoBossKcmValues.flashLowBelow
                ? NarutoBossKcmValues.flashCountLow
                : NarutoBossKcmValues.flashCount;
            Warn(NarutoBossKcmValues.flashWarning);
        }

        private void Warn(float time)
        {
            step = Step.Warn;
            stepAt = fixedAge;
            warning = time;

            CharacterBody target = TargetBody;
            from = characterBody.footPosition;
            // With no target, or a target within 0.5 units (sqrMagnitude ≤ 0.25), the dash runs
            // along Forward.
            Vector3 toward = target ? BossStrike.Flat(target.footPosition - from) : Forward;
            Vector3 dir = toward.sqrMagnitude > 0.25f ? toward.normalized : Forward;

            // The run is the target distance plus flashPast, clamped between flashMinRun and
            // flashMaxRun.
            float wanted = Mathf.Clamp(toward.magnitude + NarutoBossKcmValues.flashPast,
                NarutoBossKcmValues.flashMinRun, NarutoBossKcmValues.flashMaxRun);
            // Never end past a wall.
            float reach = Mathf.Max(6f, BossStrike.Reach(from, dir, wanted));
            to = BossVfx.Ground(from + dir * reach, 4f, 10f);

            Face(to);
            // The warning clip is given 1.6 times the warning length.
            Play("Land", time * 1.6f, 0.06f, "BufferEmpty");
            Util.PlaySound(KuramaSounds.flash, gameObject);
            if (NetworkServer.active && KuramaContent.flashEffect)
                EffectManager.SpawnEffect(KuramaContent.flashEffect,
                    new EffectData { origin = characterBody.corePosition, scale = 4f }, true);
        }

        private void Dash()
        {
            step = Step.Dash;
            stepAt = fixedAge;

            Play("KcmFlash", 0.6f, 0.02f, "BossFall");
            // The streak is drawn on every peer for the full dash.
            KuramaFlashStreak.Draw(from + Vector3.up * 2f, to + Vector3.up * 2f, NarutoBossKcmValues.flashTime);
            if (isAuthority && characterMotor)
                characterMotor.Motor.ForceUnground();

            // The damage is resolved once, at the start of the dash, over the whole path strip.
            if (!NetworkServer.active) return;

            // A near-zero path falls back to Forward, so there is no division by zero.
            Vector3 path = BossStrike.Flat(to - from);
            float length = path.magnitude;
            Vector3 travel = length > 0.01f ? path / length : Forward;
            // Bodies are pushed to whichever side of the path they stand on.
            Vector3 across = Vector3.Cross(Vector3.up, travel);
            // Example: traveling along +x gives across = (0,0,−1). A body at z = +2 from the start
            // has a negative dot product, so it is pushed toward +z, away from the path.
            Vector3 start = from;

            BossStrike.Hit(characterBody,
                body => BossStrike.InStrip(start, travel, length, NarutoBossKcmValues.flashHalfWidth, body, 8f),
                NarutoBossKcmValues.flashDamage,
                body => (Vector3.Dot(body.corePosition - start, across) >= 0f ? across : -across)
                        * NarutoBossKcmValues.flashForce + Vector3.up * NarutoBossKcmValues.flashLift,
                DamageTypeCombo.Generic, 1f, null, KuramaContent.flashEffect);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            float age = fixedAge - stepAt;

            switch (step)
            {
                case Step.Warn:
                    Hold();
                    if (age >= warning) Dash();
                    break;

                case Step.Dash:
                    // Slide along the path.
                    PlaceFeet(Vector3.Lerp(from, to, Mathf.Clamp01(age / NarutoBossKcmValues.flashTime)));
                    if (age >= NarutoBossKcmValues.flashTime)
                    {
                        // Snapping to the end point removes any lerp shortfall from the last tick.
                        PlaceFeet(to);
                        done++;
                        // Warn re-reads the foot position and target, so the next pass starts from
                        // where this one ended.
                        if (done < count)
                        {
                            // The echo: a quicker beat before the next pass, telegraphed the same way.
                            Warn(NarutoBossKcmValues.flashNextWarning);
                        }
                        else
                        {
                            // The rest clip and timer share the same flashRest length.
                            step = Step.Rest;
                            stepAt = fixedAge;
                            Play("KcmFlashEnd", NarutoBossKcmValues.flashRest, 0.03f, "Land");
                            Util.PlaySound(KuramaSounds.flashEnd, gameObject);
                        }
                    }
                    break;

                case Step.Rest:
                    Hold();
                    // Only the authority leaves, once the rest has run out.
                    if (isAuthority && age >= NarutoBossKcmValues.flashRest)
                        outer.SetNextStateToMain();
                    break;
            }
        }

        public override void OnExit()
        {
            Release(0.15f);
            base.OnExit();
        }

        /// <summary>
        /// Only Death-level interrupts or higher can break the dash.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }

    /// <summary>
    /// A short hold while the orbs form in front of the chest; the orbs are equipped on the server.
    /// No movement and no damage.
    /// </summary>
    public class BossKcmRasenrangan : BossState
    {
        public override void OnEnter()
        {
            base.OnEnter();

            // The gesture is played on the override layer for 1.17 seconds.
            PlayCrossfade("Gesture, Override", "KcmOrbs", "Roll.playbackRate", 1.17f, 0.05f);
            Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);
            Say(NarutoVoiceLines.KuramaRasengan, false);

            // Equip the orbs.
            if (NetworkServer.active)
            {
                // The orbs are equipped only on the server and only if the body has a KcmOrbRun.
                KcmOrbRun orbs = GetComponent<KcmOrbRun>();
                if (orbs) orbs.Equip();
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();
            // The authority returns to main after orbsGesture seconds, regardless of the clip
            // length.
            if (isAuthority && fixedAge >= NarutoBossKcmValues.orbsGesture)
                outer.SetNextStateToMain();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }
}
