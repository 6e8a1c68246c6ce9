/*
 * An entity state that plays a scripted intro: on entry the character is hidden, held in place,
 * given hidden invincibility on the server and handed to an IntroCamera built from a fixed list of
 * shots. FixedUpdate waits for IntroCamera.ScreenClear or for maxWait, then runs a timeline read
 * from showTime, where each beat fires once behind a bool or a counter. The beats are the landing,
 * the side clones, the seal, the fan, the flare, the dismissal and the experience effects. Only
 * the authority ends the state, either at duration or on player input after skippableAfter. OnExit
 * undoes the hiding, the clones, the aim animator, the camera and the buff, even when the show
 * never started.
 */
using EntityStates;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using RoR2;
using RoR2.Audio;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates
{
    // The opening: the player stands still while shadow clones arrive around
    // him — two dropping in at his sides, six more fanned out in an arc behind —
    // once the match screen has cleared. He is hidden until the show begins,
    // makes the seal, and the clones vanish before he is let go.
    public class NarutoIntro : BaseState
    {
        /// <summary>
        /// Seconds of fixedAge since entering after which the show starts even if the screen never
        /// reports clear.
        /// </summary>
        private const float maxWait = 6f;
        /// <summary>
        /// Used as the playback duration of the CloneArrive crossfade in Arrive.
        /// </summary>
        private const float arriveDuration = 0.6333333f;
        /// <summary>
        /// Delay after each arrival before its landing effect: the player lands at showTime 0.2,
        /// and the first side clone lands at 0.30 + 0.2 = 0.50.
        /// </summary>
        private const float landTime = 0.2f;
        /// <summary>
        /// Side clones sit 1.6 units to each side of the feet and 0.5 units behind them.
        /// </summary>
        private const float cloneSide = 1.6f;
        private const float cloneBack = 0.5f;
        private const float sealAt = 0.75f;
        private const float sealBlend = 0.12f;
        /// <summary>
        /// The fan starts at 1 s and adds one clone every 0.07 s, so the sixth appears at 1 + 5 ×
        /// 0.07 = 1.35 s.
        /// </summary>
        private const float fanAt = 1f;
        private const float fanInterval = 0.07f;
        private const int fanCount = 6;
        private const float fanRadius = 3.2f;
        /// <summary>
        /// Fan angles are degrees around the up axis measured from forward, so 115 to 245 spans the
        /// arc behind, with 180 straight back.
        /// </summary>
        private const float fanFrom = 115f;
        private const float fanTo = 245f;
        private const float flareAt = 1.5f;
        private const float goneAt = 2.5f;
        /// <summary>
        /// The three flow effects fire at 2.6, 2.7 and 2.8 s of show time.
        /// </summary>
        private const float flowAt = 2.6f;
        private const int flowCount = 3;
        private const float flowInterval = 0.1f;
        /// <summary>
        /// Total show length in seconds; it is also the time value of the last camera shot.
        /// </summary>
        private const float duration = 3.5f;
        /// <summary>
        /// From this show time on, input can end the state and the interrupt priority drops to
        /// Skill.
        /// </summary>
        private const float skippableAfter = 1.3f;

        private Transform model;
        private CharacterModel characterModel;
        private AimAnimator aimAnimator;
        private IntroCamera introCamera;
        private Vector3 feet;
        private Vector3 forward;
        /// <summary>
        /// True while this state holds one invisibilityCount increment, so that Reveal gives back
        /// exactly one.
        /// </summary>
        private bool hidden;
        private bool showing;
        /// <summary>
        /// Fixed age at which the show began; showTime is measured from here.
        /// </summary>
        private float showStart;
        /// <summary>
        /// These counters record how many of each repeated beat have fired, so the while loops can
        /// catch up when one tick passes several beat times.
        /// </summary>
        private int sideDropped;
        private int sideLanded;
        private int fanned;
        private int flowed;
        private bool landed;
        private bool sealMade;
        private bool flared;
        private bool clonesGone;
        /// <summary>
        /// Side clones are added before any fan clone, because the last drop is at 0.42 s and the
        /// fan starts at 1 s, so the side-landing loop reads them by index.
        /// </summary>
        private readonly System.Collections.Generic.List<ScenicClone> clones = new System.Collections.Generic.List<ScenicClone>();
        /// <summary>
        /// Show times of the two side drops; index 0 drops on the left (side −1) and index 1 on the
        /// right.
        /// </summary>
        private static readonly float[] sideDrops = { 0.30f, 0.42f };

        /// <summary>
        /// Fixed-step show time that drives the timeline; Update gives the camera age − showStart
        /// instead, which advances every frame.
        /// </summary>
        private float showTime { get { return fixedAge - showStart; } }

        public override void OnEnter()
        {
            base.OnEnter();
            model = GetModelTransform();
            // Feet and forward are captured once, so clone placement and the camera stay anchored
            // even if the body moves or turns later.
            feet = characterBody.footPosition;
            forward = characterDirection ? characterDirection.forward : transform.forward;
            forward.y = 0f;
            // Forward is flattened to the horizontal plane; if almost nothing is left, because the
            // facing was near vertical, world forward is used.
            forward = forward.sqrMagnitude > 0.001f ? forward.normalized : Vector3.forward;
            characterModel = model ? model.GetComponent<CharacterModel>() : null;
            if (characterModel)
            {
                // Hides the model until Arrive; Reveal undoes it.
                characterModel.invisibilityCount++;
                hidden = true;
            }
            aimAnimator = GetAimAnimator();
            if (aimAnimator)
            {
                // Turned off for the whole intro and turned back on in OnExit.
                aimAnimator.enabled = false;
            }
            // The shots' first values rise from 0 to duration, in step with the show time that
            // Update passes in.
            introCamera = new IntroCamera(gameObject, feet, forward, new IntroCamera.Shot[]
            {
                new IntroCamera.Shot(0f, 18f, 7.50f, 0.80f, 3.0f, 60f),
                new IntroCamera.Shot(0.25f, 18f, 7.50f, 1.00f, 1.0f, 58f),
                new IntroCamera.Shot(0.60f, 12f, 7.00f, 1.20f, 1.0f, 56f),
                new IntroCamera.Shot(1.10f, -18f, 9.50f, 2.60f, 1.0f, 58f),
                new IntroCamera.Shot(2.30f, 10f, 9.00f, 2.20f, 1.1f, 58f),
                new IntroCamera.Shot(2.90f, 6f, 5.20f, 1.40f, 1.25f, 48f),
                new IntroCamera.Shot(duration, 4f, 4.80f, 1.40f, 1.3f, 46f)
            });
            if (NetworkServer.active)
            {
                // Only the server adds the buff, and OnExit removes it on the server.
                characterBody.AddBuff(RoR2Content.Buffs.HiddenInvincibility);
            }
            if (isAuthority && characterMotor)
            {
                characterMotor.velocity = Vector3.zero;
            }
        }

        public override void Update()
        {
            base.Update();
            // Until the show starts the camera is held at time 0.
            introCamera.Update(showing ? age - showStart : 0f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (isAuthority && characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                // Each tick on the authority, horizontal motion is cleared and upward speed is
                // clamped to zero, while falling speed is kept, so the character can settle but
                // not drift.
                characterMotor.velocity = new Vector3(0f, Mathf.Min(0f, characterMotor.velocity.y), 0f);
            }

            if (!showing)
            {
                // Wait until the screen has cleared; maxWait makes up for a game
                // view that never clears at all.
                if (!IntroCamera.ScreenClear() && fixedAge < maxWait)
                {
                    // Until then nothing below runs, including the exit check, so the state cannot
                    // end while it waits.
                    return;
                }
                showing = true;
                showStart = fixedAge;
                // Arrive reveals the model and starts the arrival clip on the first shown tick.
                Arrive();
            }
            float t = showTime;

            if (!landed && t >= landTime)
            {
                landed = true;
                // The player's own landing is the hard kind, with hit sounds, shake and a 3.5
                // radius.
                Land(feet, 3.5f, true);
            }
            while (sideDropped < sideDrops.Length && t >= sideDrops[sideDropped])
            {
                // The first drop goes to side −1 and the second to side +1.
                DropClone(sideDropped == 0 ? -1f : 1f);
                sideDropped++;
            }
            while (sideLanded < sideDropped && t >= sideDrops[sideLanded] + landTime)
            {
                // Bounds-checked against the list, and a clone that is already gone is skipped,
                // but the counter still advances so later landings are not held back.
                ScenicClone clone = sideLanded < clones.Count ? clones[sideLanded] : null;
                if (clone)
                {
                    Land(clone.transform.position, 1.6f, false);
                }
                sideLanded++;
            }
            if (!sealMade && t >= sealAt)
            {
                sealMade = true;
                // The seal plays on the player and on every clone alive at 0.75 s, which can only
                // be the side clones because the fan starts at 1 s.
                PlayCrossfade("FullBody, Override", "ShadowSeal", sealBlend);
                StormVoice.Say(gameObject, NarutoVoiceLines.MultiClone);
                foreach (ScenicClone clone in clones)
                {
                    if (clone)
                    {
                        clone.Play("ShadowSealClone", 1f, sealBlend);
                    }
                }
            }
            // Stops adding fan clones once they have been dismissed; fanned++ passes the current
            // index, then counts it.
            while (!clonesGone && fanned < fanCount && t >= fanAt + fanned * fanInterval)
            {
                FanClone(fanned++);
            }
            if (!flared && t >= flareAt)
            {
                flared = true;
                Flare();
            }
            if (!clonesGone && t >= goneAt)
            {
                DismissClones();
            }
            // Three experience effects at 0.1 s spacing, but the sound and the intro voice line
            // play only with the first.
            while (flowed < flowCount && t >= flowAt + flowed * flowInterval)
            {
                if (ShippudenAssets.experienceEffect)
                {
                    EffectManager.SpawnEffect(ShippudenAssets.experienceEffect, new EffectData
                    {
                        origin = characterBody.corePosition
                    }, false);
                }
                if (flowed == 0)
                {
                    Util.PlaySound(ShippudenSounds.cloneExperience, gameObject);
                    StormVoice.Say(gameObject, NarutoVoiceLines.Intro);
                }
                flowed++;
            }

            // Other peers run the effects but never change state.
            if (!isAuthority)
            {
                return;
            }
            // && binds tighter than ||, so the state ends at duration, or earlier if
            // skippableAfter has passed and WantsToGo reports input.
            if (t >= duration || t >= skippableAfter && WantsToGo())
            {
                outer.SetNextStateToMain();
            }
        }

        private void Arrive()
        {
            Reveal();
            // The arrival clip runs through the Roll.playbackRate parameter, fitted to
            // arriveDuration.
            PlayCrossfade("FullBody, Override", "CloneArrive", "Roll.playbackRate", arriveDuration, 0.02f);
            Util.PlaySound(ShippudenSounds.comboSwing, gameObject);
        }

        private void Reveal()
        {
            // Guarded so the second call, from OnExit after Arrive, does not decrement
            // invisibilityCount again.
            if (!hidden)
            {
                return;
            }
            hidden = false;
            if (characterModel)
            {
                characterModel.invisibilityCount--;
            }
        }

        // Each side clone plays the arrival clip beside him, set down on the ground.
        private void DropClone(float side)
        {
            if (!model)
            {
                return;
            }
            ScenicClone clone = ScenicClone.Spawn(model, "ArriveClone", 0f, 1f, 0f);
            if (!clone)
            {
                return;
            }
            // Cross(up, forward) is the horizontal right, so side −1 lands 1.6 units to the left,
            // 0.5 units back, then is placed on the ground with OnGround.
            clone.transform.position = Clones.ShadowClones.OnGround(feet + Vector3.Cross(Vector3.up, forward) * (side * cloneSide) - forward * cloneBack, 2f, 6f);
            clones.Add(clone);
        }

        // The fan: clones placed one at a time in an arc behind him.
        private void FanClone(int index)
        {
            if (!model)
            {
                return;
            }
            // index / 5 spreads the six clones evenly: index 0 is at 115°, index 2 at 167° and
            // index 5 at 245°.
            float angle = Mathf.Lerp(fanFrom, fanTo, index / (float)(fanCount - 1));
            // Forward is rotated by the angle and pushed out to fanRadius, 3.2 units from the
            // feet.
            Vector3 position = Clones.ShadowClones.OnGround(feet + Quaternion.AngleAxis(angle, Vector3.up) * forward * fanRadius, 2f, 6f);
            ScenicClone clone = ScenicClone.Spawn(model, "ShadowSealClone", 0f);
            if (!clone)
            {
                return;
            }
            clone.transform.position = position;
            clones.Add(clone);
            if (ShippudenAssets.clonePuffEffect)
            {
                EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect, new EffectData
                {
                    origin = position + Vector3.up,
                    scale = 1.2f
                }, false);
            }
            // Only even indices 0, 2 and 4 play the puff sound, so six clones make three sounds.
            if (index % 2 == 0)
            {
                ShippudenSounds.PlayQuiet(ShippudenSounds.clonePuff, position, 0.5f);
            }
        }

        private void Flare()
        {
            if (ShippudenAssets.experienceEffect)
            {
                EffectManager.SpawnEffect(ShippudenAssets.experienceEffect, new EffectData
                {
                    origin = characterBody.corePosition
                }, false);
            }
            if (ShippudenAssets.impactEffect)
            {
                EffectManager.SpawnEffect(ShippudenAssets.impactEffect, new EffectData
                {
                    origin = feet,
                    scale = 4.5f
                }, false);
            }
            Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);
            // A short ground shake at the feet, lighter than the hard landing's.
            ShakeEmitter.CreateSimpleShakeEmitter(feet, new Wave
            {
                amplitude = 1.5f,
                frequency = 18f,
                cycleOffset = 0f
            }, 0.3f, 25f, true);
        }

        // A landing: the impact and the horde-landing sound; a hard one adds
        // the ground hit sounds and a shake.
        private void Land(Vector3 at, float radius, bool hard)
        {
            if (ShippudenAssets.impactEffect)
            {
                EffectManager.SpawnEffect(ShippudenAssets.impactEffect, new EffectData
                {
                    origin = at,
                    scale = radius
                }, false);
            }
            // Every landing plays this sound; only a hard one goes on to the hit sounds and shake.
            Util.PlaySound(ShippudenSounds.hordeLanding, gameObject);
            if (!hard)
            {
                return;
            }
            Util.PlaySound(ShippudenSounds.diveKickLand, gameObject);
            Util.PlaySound(ShippudenSounds.comboFinisherHit, gameObject);
            ShakeEmitter.CreateSimpleShakeEmitter(at, new Wave
            {
                amplitude = 3f, frequency = 22f, cycleOffset = 0f
            }, 0.35f, 25f, true);
        }

        private void DismissClones()
        {
            // The flag is set first, which also stops the fan loop and keeps OnExit from
            // dismissing again.
            clonesGone = true;
            int puffs = 0;
            foreach (ScenicClone clone in clones)
            {
                if (!clone)
                {
                    continue;
                }
                // Only the first two live clones play a puff sound, so the dismissal makes at most
                // two.
                if (puffs < 2)
                {
                    ShippudenSounds.PlayQuiet(ShippudenSounds.clonePuff, clone.BodyPosition, 0.5f);
                }
                clone.Vanish();
                puffs++;
            }
            // Emptied so no later seal or landing reaches a vanished clone.
            clones.Clear();
        }

        // Any movement or skill button gets him off the intro once it has had its
        // moment.
        private bool WantsToGo()
        {
            if (!inputBank)
            {
                return false;
            }
            // A move-vector length above 0.2 (squared 0.04), or any held jump, sprint or skill
            // button, counts as wanting to go.
            return inputBank.moveVector.sqrMagnitude > 0.04f
                || inputBank.jump.down
                || inputBank.sprint.down
                || inputBank.skill1.down
                || inputBank.skill2.down
                || inputBank.skill3.down
                || inputBank.skill4.down;
        }

        public override void OnExit()
        {
            // Runs even when the show never started, so the model is never left hidden.
            Reveal();
            if (!clonesGone)
            {
                // Clones still present when the state is interrupted are vanished here.
                DismissClones();
            }
            if (aimAnimator)
            {
                aimAnimator.enabled = true;
            }
            introCamera.Release(0.6f);
            if (NetworkServer.active)
            {
                characterBody.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);
            }
            // Crossfades the full-body override layer to BufferEmpty so no intro clip is left
            // playing.
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Before the show reaches skippableAfter only Death-level interrupts apply; after that
            // a skill can cut in, matching the input check in FixedUpdate.
            return showing && showTime >= skippableAfter
                ? InterruptPriority.Skill
                : InterruptPriority.Death;
        }
    }
}
