/*
 * Runs the boss's awakening as a timed sequence driven from FixedUpdate: Kneel at entry, Rise
 * after NarutoBossValues.awakenKneel, Burst after awakenRise, then either a short pause or a leap
 * to the arena's first clearing before Finish hands control back to the main state. Each stage is
 * gated by a bool flag and a timestamp taken from fixedAge, so each step fires once and in order.
 * Damage, throws, the form flag, the crater and the spawned effects run only on the server.
 * Animation, sound and voice play on every instance, and only the authority switches the state.
 * OnExit tears down the cinematic, aura and cocoon however the state ends.
 */
using EntityStates;
using KizunaMod;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    // The boss's awakening: he kneels, rises into the Four-Tails form and bursts out of the cocoon.
    // Where the arena has a clearing, he bounds there and throws the players after him.
    public class BossAwaken : BossState
    {
        /// <summary>
        /// Stage flags; each is set once by its stage method and never cleared, so the FixedUpdate
        /// checks only step forward.
        /// </summary>
        private bool kneeling, rising, burst, done;
        /// <summary>
        /// fixedAge values recorded as each stage starts; the next stage's delay is measured from
        /// them.
        /// </summary>
        private float kneelAt, riseAt, burstAt;
        private FourCocoon cocoon;
        private GameObject bubbles; // the residue aura while he kneels
        // The clearing duel: he bounds to the clearing and lands in it
        private bool moving, bounding, down;
        private Vector3 clearing;
        private float boundAt, downAt;
        /// <summary>
        /// Leap plan made in Bound; FixedUpdate reads its Duration and At(t) on every tick while
        /// bounding.
        /// </summary>
        private KizunaLeap bound;

        public override void OnEnter()
        {
            base.OnEnter();
            Kneel();
            var arena = KizunaArena.current;
            // Only the first clearing is used; with no arena or an empty clearings array, the
            // burst hits in place instead of moving the duel.
            moving = arena is object && arena.clearings.Length > 0;
            if (moving) clearing = BossVfx.Ground(arena.clearings[0], 10, 30);
            if (NetworkServer.active)
            {
                // He goes completely solo for the awakening
                NarutoBossClones.DismissAll(characterBody, true);
            }
            KizunaBossCinematic.Play(characterBody, KizunaBossCinematic.Kind.Awakening, 5.2000003f);
        }
        private void Kneel()
        {
            kneeling = true; kneelAt = fixedAge;
            Play("BossKneelDown", 0.6f, 0.08f, "Land");
            Say(NarutoVoiceLines.Hurt, true);

            var chest = Child("Chest");
            if (FourTailsContent.residueAuraPrefab && chest)
            {
                bubbles = Object.Instantiate(FourTailsContent.residueAuraPrefab, chest);
                bubbles.transform.localPosition = Vector3.zero;
                bubbles.transform.localScale = Vector3.one * 1.5f;
            }
            KizunaArena.current?.Tremble(3.7f);
            Util.PlaySound(FourTailsSounds.roarStart, gameObject);
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!bounding) Hold();
            // Every fixed tick that falls between 0.6 and 0.7 seconds after kneeling plays the
            // held kneel pose, chaining on from the kneel-down clip.
            if (kneeling && !rising && fixedAge - kneelAt >= 0.6f && fixedAge - kneelAt < 0.7f)
                Play("BossKneel", 1f, 0.1f, "Land");
            if (kneeling && !rising && fixedAge - kneelAt >= NarutoBossValues.awakenKneel) Rise();
            if (rising && !burst && fixedAge - riseAt >= NarutoBossValues.awakenRise) Burst();
            // Nothing below runs before the burst or after Finish; done keeps Finish from being
            // called again on later ticks before the state change lands.
            if (!burst || done) return;
            if (!moving) // no clearing: answer in place and end the sequence
            {
                if (fixedAge - burstAt >= 0.6f) Finish();
                return;
            }
            // The clearing duel: bound to the clearing
            if (!bounding && !down && fixedAge - burstAt >= NarutoBossValues.awakenLeapDelay) Bound();
            if (bounding)
            {
                // Progress is clamped so a late tick still ends at t = 1; if Duration is 1.1 and
                // 0.55 seconds have passed, t = 0.5 and the feet go to bound.At(0.5).
                var t = Mathf.Clamp01((fixedAge - boundAt) / bound.Duration);
                PlaceFeet(bound.At(t));
                // Reaching t = 1 hands over to Down, which clears bounding so Hold runs again.
                if (t >= 1f) Down();
            }
            else if (down && fixedAge - downAt >= NarutoBossValues.awakenLanded) Finish();
        }
        private void Finish()
        {
            done = true;
            if (NetworkServer.active)
            {
                // Phase two is started on the server only; the authority then leaves for the main
                // state.
                var rival = GetComponent<KizunaRivalBoss>();
                if (rival) rival.PhaseTwo();
            }
            if (isAuthority) outer.SetNextStateToMain();
        }
        private void Bound()
        {
            bounding = true; boundAt = fixedAge;
            // The plan starts from his current feet, so the leap begins wherever the burst left
            // him.
            bound = KizunaLeap.Plan(characterBody.footPosition, clearing, 90, 1.1f, NarutoBossValues.awakenLeapLongest, 24);
            Face(clearing);
            Play("BossFourLeap", bound.Duration, 0.05f, "FourLeapStart");
            Say(NarutoVoiceLines.FourLeap, false);
            Util.PlaySound("Play_acrid_shift_jump", gameObject);
            // Keeps the motor from snapping back to the ground as the leap begins.
            if (isAuthority && characterMotor) characterMotor.Motor.ForceUnground(0.2f);
        }
        private void Down()
        {
            bounding = false; down = true; downAt = fixedAge;
            // The landing is set to the clearing itself rather than to the leap's last sample.
            PlaceFeet(clearing);
            // He faces away from the nearest arena head, the same direction Move throws the
            // players.
            Face(clearing + Away());
            Play("FourRoar", 1.2f, 0.05f, "BufferEmpty");
            Say(NarutoVoiceLines.FourRoar, true);
            Util.PlaySound(FourTailsSounds.craterLand, gameObject);
            if (!NetworkServer.active) return;
            if (FourTailsContent.craterEffect) EffectManager.SpawnEffect(FourTailsContent.craterEffect, new EffectData { origin = clearing, scale = 8.4f }, true);
            BossStrike.Shake(clearing, 3.5f, 0.6f, 120);
        }
        private Vector3 Away()
        {
            // Away from the closest arena head; forward where there is none
            var arena = KizunaArena.current;
            var away = Vector3.forward; var closest = float.PositiveInfinity;
            foreach (var head in arena is object ? arena.heads : new Vector3[0])
            {
                var to = BossStrike.Flat(clearing - head);
                // The closest head wins; heads whose offset has a squared length of 1 or less are
                // skipped, and with none left the result stays Vector3.forward.
                if (to.sqrMagnitude < closest && to.sqrMagnitude > 1) { closest = to.sqrMagnitude; away = to.normalized; }
            }
            return away;
        }
        private void Move()
        {
            // The players and their minions are thrown into the clearing; the duel moves there
            var arena = KizunaArena.current;
            var away = Away();
            var team = GetTeam();
            // Only player bodies, and minions whose owner master is a player's, are gathered;
            // other foes stay where they are.
            var foes = new System.Collections.Generic.List<CharacterBody>();
            foreach (var body in CharacterBody.readOnlyInstancesList)
                if (BossStrike.Foe(body, team))
                {
                    var master = body.master;
                    var ownerMaster = master && master.minionOwnership ? master.minionOwnership.ownerMaster : null;
                    if (body.isPlayerControlled || (ownerMaster && ownerMaster.playerCharacterMasterController))
                        foes.Add(body);
                }

            for (int i = 0; i < foes.Count; i++)
            {
                // Landings fan out evenly across plus and minus awakenSpreadAngle around the away
                // direction: with three foes and a spread angle of 30 they land at -30, 0 and +30
                // degrees, and a single foe goes straight out at 0.
                var angle = foes.Count > 1 ? Mathf.Lerp(-NarutoBossValues.awakenSpreadAngle, NarutoBossValues.awakenSpreadAngle, i / (float)(foes.Count - 1)) : 0f;
                // Each point lies awakenSpread units from the clearing before BossVfx.Ground
                // places it.
                var landing = BossVfx.Ground(clearing + Quaternion.AngleAxis(angle, Vector3.up) * away * NarutoBossValues.awakenSpread, 15, 30);
                // Bodies with a motor are thrown through the arena; those without one are
                // teleported straight to the landing.
                if (foes[i].characterMotor) arena.Throw(foes[i], landing);
                else TeleportHelper.TeleportBody(foes[i], landing);
            }
            // Move is only reached when moving is set, which needed an arena at OnEnter; the
            // duel's centre then shifts to the clearing.
            arena.MoveDuel(clearing);
            Log.Info($"the Naruto rival's Four-Tails: {foes.Count} thrown to the clearing at {clearing}");
        }
        private void Rise()
        {
            rising = true; riseAt = fixedAge;
            cocoon = FourCocoon.Create(characterBody, 6.25f, -1);
            Util.PlaySound(FourTailsSounds.burst, gameObject);
            Say(NarutoVoiceLines.Awaken, true);
            // The residue aura goes off as the form takes over
            if (bubbles)
            {
                foreach (var particles in bubbles.GetComponentsInChildren<ParticleSystem>()) particles.Stop(true);
                // Stopping the emitters and destroying after one second lets the residue fade;
                // clearing the field keeps OnExit from destroying it at once.
                Object.Destroy(bubbles, 1);
                bubbles = null;
            }
            if (NetworkServer.active) NarutoBoss.SetFourTails(characterBody, true);
            // Shows the form on this instance straight away and holds it for up to 1.5 seconds
            // until the Four-Tails flag the server just set reaches it.
            NarutoBossLook.ShowNow(gameObject, true);
            Play("BossFourRise", 3.1999998f, 0.05f, "FourEnter");
        }
        private void Burst()
        {
            burst = true; burstAt = fixedAge;
            if (cocoon) cocoon.Burst();
            KizunaBossCinematic.Stop(characterBody);
            Say(NarutoVoiceLines.FourRoar, true);
            Util.PlaySound(FourTailsSounds.roar, gameObject);
            if (!NetworkServer.active) return;
            var at = characterBody.footPosition;
            // With a clearing, the players are thrown there instead of being hit; without one,
            // bodies within awakenRadius of his feet take awakenDamage and are pushed away from
            // that point.
            if (moving) Move();
            else BossStrike.Hit(characterBody, body => BossStrike.InCircle(at, NarutoBossValues.awakenRadius, body, 10, 6), NarutoBossValues.awakenDamage, BossStrike.Away(at, NarutoBossValues.awakenForce, 700), DamageTypeCombo.Generic);
            if (FourTailsContent.burstEffect) EffectManager.SpawnEffect(FourTailsContent.burstEffect, new EffectData { origin = characterBody.corePosition, scale = 15 }, true);
            if (FourTailsContent.roarRingEffect) EffectManager.SpawnEffect(FourTailsContent.roarRingEffect, new EffectData { origin = at, scale = 15 }, true);
            BossStrike.Shake(at, 4f, 0.8f, 120);
        }
        public override void OnExit()
        {
            KizunaBossCinematic.Stop(characterBody); // the sequence is never left holding the screen
            // The residue aura is still attached if the state ends before Rise.
            if (bubbles) Destroy(bubbles);
            // Bursts the cocoon if the state ends early, so it is not left standing.
            if (cocoon) cocoon.Burst();
            Release(0.2f);
            base.OnExit();
        }
        public override InterruptPriority GetMinimumInterruptPriority() => (InterruptPriority)9;
    }
}
