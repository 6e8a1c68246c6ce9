/*
 * Two chained entity states make up one cast, and they share a RasenganCast fetched with
 * RasenganCast.Get(gameObject). RasenganForm consumes the wall direction stored in the cast,
 * begins it with attack speed, fills in its orb and helper clone, and after formTime moves to
 * RasenganDash. The dash dismisses the helper, drives velocity along one direction fixed on entry,
 * and each tick checks the world, enemies and elapsed time. A grounded enemy hit first runs four
 * drill damage ticks before the burst. After Burst clears the cast, the state waits out a recovery
 * that a cancel can shorten, then returns to main. The aim point and the dash direction are
 * written to the network so peers follow the same branches.
 */
using System;
using EntityStates;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using RoR2.Audio;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates
{
    // Forming holds still and gathers the charge: the orb appears at the palm
    // and grows to full size. The aim point is taken here, and a wall the cast
    // started against is held onto while forming.
    public class RasenganForm : BaseSkillState, IRasenganCast
    {
        /// <summary>
        /// Fraction of the full 1.4 size that the orb starts at: 1.4 × 0.3 = 0.42.
        /// </summary>
        private const float startScale = 0.3f;
        /// <summary>
        /// Picked on the authority and carried to peers by OnSerialize; the server uses it to
        /// direct the shadow clones.
        /// </summary>
        public UnityEngine.Vector3 aimPoint;
        /// <summary>
        /// Taken from the cast and zeroed there on the authority, so each stored wall direction is
        /// used by only one cast.
        /// </summary>
        private UnityEngine.Vector3 wallInto;
        private bool holdingWall;
        private RasenganCast cast;
        private float formTime;
        public override void OnEnter()
        {
            base.OnEnter();
            cast = RasenganCast.Get(gameObject);
            if (isAuthority)
            {
                // The authority alone decides the aim, takes the wall direction, cancels any combo
                // and tries to grab the wall.
                aimPoint = AimPoint(GetAimRay(), gameObject);
                wallInto = cast.wallInto;
                cast.wallInto = Vector3.zero;
                SkillCancel.CancelCombo(gameObject);
                holdingWall = WallHold.Grab(characterMotor, wallInto);
            }

            cast.Begin(attackSpeedStat);
            // 0.18 s divided by cast.speed, read after Begin; a speed of 1.5 gives 0.12 s.
            formTime = 0.18f / cast.speed;
            // The forming clip is fitted into formTime through the Roll.playbackRate parameter.
            PlayCrossfade("FullBody, Override", "RasenganForm", "Roll.playbackRate", formTime, 0.05f);

            // A helper clone plays the forming pose at a pace that lands it
            // inside formTime.
            float poseSpeed = ShippudenAnimator.ClipLength("RasenganForm") / formTime;
            // For example, a 0.9 s clip and a 0.18 s formTime give a pose speed of 5.
            cast.helper = ScenicClone.Spawn(GetModelTransform(), "RasenganFormClone",
                0f, poseSpeed, 0f);

            Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);
            Transform hand = FindModelChild("RasenganPoint");
            GameObject orbPrefab = KyuubiResidue.OrbPrefab(gameObject);
            if (hand && orbPrefab)
            {
                // Parented to the hand point, so the orb follows the palm.
                cast.orb = UnityEngine.Object.Instantiate(orbPrefab, hand);
                cast.orb.transform.localPosition = Vector3.zero;
                cast.orb.transform.localRotation = Quaternion.identity;
                // Starts small and grows to full size over the forming time.
                cast.orb.transform.localScale = Vector3.one * 1.4f * startScale;
            }
            if (NetworkServer.active)
            {
                // Only the server orders the clones to fire at the aim point.
                ShadowClones.OrderRasengan(characterBody, aimPoint);
            }
            StartAimMode(1f);
        }

        // The nearest thing under the crosshair, world or body, skipping the
        // caster's own; with nothing hit, a point halfway along the reach.
        public static Vector3 AimPoint(Ray aim, GameObject self)
        {
            // A 60-unit ray against world and precise entity layers; with no hit, the result is
            // the point 30 units along the ray.
            float reach = 60f;
            RaycastHit[] hits = Physics.RaycastAll(aim, reach,
                LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Ignore);
            float nearest = reach;
            Vector3 point = aim.GetPoint(reach * 0.5f);
            // RaycastAll does not return hits sorted by distance, so all hits are scanned for the
            // nearest.
            foreach (RaycastHit hit in hits)
            {
                HurtBox box = hit.collider.GetComponent<HurtBox>();
                // Hurtboxes whose health component belongs to the caster are skipped.
                if (box && box.healthComponent && box.healthComponent.gameObject == self)
                {
                    continue;
                }
                if (hit.distance < nearest)
                {
                    nearest = hit.distance;
                    point = hit.point;
                }
            }
            return point;
        }

        public override void Update()
        {
            base.Update();
            if (!cast || !cast.orb)
            {
                return;
            }
            // The ball grows from the starting size up to full size over the
            // stance.
            float full = 1.4f;
            // Progress follows fixedAge, so it moves in fixed steps; halfway through formTime the
            // scale is Lerp(0.42, 1.4, 0.5) = 0.91.
            float progress = Mathf.Clamp01(fixedAge / formTime);
            float scale = Mathf.Lerp(full * startScale, full, progress);
            cast.orb.transform.localScale = Vector3.one * scale;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Each tick the aim mode is refreshed and the body is turned toward the current aim.
            StartAimMode(0.5f, false);
            if (characterDirection)
            {
                characterDirection.moveVector = GetAimRay().direction;
            }
            if (isAuthority)
            {
                if (holdingWall)
                {
                    // A grabbed wall is held every tick in place of the normal stillness.
                    WallHold.Hold(characterMotor, wallInto);
                }
                else if (characterMotor)
                {
                    characterMotor.moveDirection = Vector3.zero;
                    if (!characterMotor.isGrounded)
                    {
                        // Airborne, the fall is slowed while forming.
                        Vector3 fall = characterMotor.velocity;
                        // Downward speed is capped at 3 units per second; upward speed is left as
                        // it is.
                        fall.y = Mathf.Max(fall.y, -3f);
                        characterMotor.velocity = fall;
                    }
                }
            }
            // Only the authority moves on to the dash once formTime has passed.
            if (isAuthority && fixedAge >= formTime)
            {
                outer.SetNextState(new RasenganDash());
            }
        }

        public override void OnExit()
        {
            // holdingWall is set only on the authority, so only there is the wall released.
            if (holdingWall)
            {
                WallHold.Release(characterMotor);
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Forming can only be interrupted at PrioritySkill level or higher.
            return InterruptPriority.PrioritySkill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Must match the read in OnDeserialize.
            writer.Write(aimPoint);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            aimPoint = reader.ReadVector3();
        }
    }

    // The dash carries the charged ball along the aim line. Touching an enemy
    // stops to drill before the ball bursts; a wall, the ground at the end of a
    // dive, or running out of range bursts it where it is.
    public class RasenganDash : BaseSkillState, IRasenganCast
    {
        /// <summary>
        /// Overlap radius for enemy contact on a level dash; the dive uses the larger 1.8.
        /// </summary>
        private const float contactRadius = 1.4f;
        private const float diveContactRadius = 1.8f;
        /// <summary>
        /// Distance ahead of the body core where the reach contact is tested and where a dive's
        /// ball sits.
        /// </summary>
        private const float thrustReach = 1.2f;
        private const float recoverDuration = 0.35f;
        private const float diveRecoverDuration = 0.45f;
        /// <summary>
        /// Seconds the animation is held at zero rate after a non-dive burst.
        /// </summary>
        private const float impactFreeze = 0.08f;
        /// <summary>
        /// Earliest burst age at which a cancel request may end the recovery.
        /// </summary>
        private const float minimumRecover = 0.12f;
        /// <summary>
        /// Dash directions whose y is above this count as upward, which unground the character and
        /// start flight.
        /// </summary>
        private const float liftOff = 0.1f;

        private Vector3 direction;
        private bool dive;
        private bool fromAir;
        private bool burst;
        private float burstAge;
        private bool frozen;
        private float hitPlaybackRate;
        private RasenganCast cast;
        private Transform palm;
        private bool drilling;
        private float drillAge;
        private int drillTicks;
        private Vector3 drillPoint;
        /// <summary>
        /// A dash moves at 42 and a dive at 40 units per second.
        /// </summary>
        private float speed { get { return dive ? 40f : 42f; } }
        private float maxDuration
        {
            // A dash lasts at most 0.2857 s, about 12 units at 42 per second; a dive may last up
            // to 2 s.
            get { return dive ? 2f : 0.2857143f; }
        }
        private float recover
        {
            get { return dive ? diveRecoverDuration : recoverDuration; }
        }
        public override void OnEnter()
        {
            base.OnEnter();
            cast = RasenganCast.Get(gameObject);
            // The helper clone from forming is dismissed as the dash starts.
            cast.DismissHelper(true);
            palm = FindModelChild("RasenganPoint");
            if (isAuthority)
            {
                direction = GetAimRay().direction.normalized;
                // Decided on the authority and sent to peers. A dive needs direction.y no higher
                // than −sin(0.4363 rad), about −0.42, which is roughly 25° below the horizon.
                fromAir = !isGrounded;
                // Aiming below the floor from the ground runs the dash flat.
                if (!fromAir && direction.y < 0f)
                {
                    // A grounded dash aimed downward is flattened; if the aim was straight down,
                    // the facing is used instead.
                    direction.y = 0f;
                    direction = direction.sqrMagnitude > 0.001f
                        ? direction.normalized
                        : (characterDirection ? characterDirection.forward : transform.forward);
                }
                // Airborne and aimed steeply enough downward: a dive.
                dive = fromAir && direction.y <= -Mathf.Sin(0.436332313f);
                // Aiming upward lifts off the ground.
                if (characterMotor && direction.y > liftOff) 
                {
                     // Lets the motor leave the ground for an upward dash.
                     characterMotor.Motor.ForceUnground(0.1f);
                }
            }

            // Flight starts for airborne casts and for upward dashes alike.
            if (fromAir || direction.y > liftOff)
            {
                LaunchFlight.Begin(characterBody, true);
            }
            if (dive)
            {
                PlayCrossfade("FullBody, Override", "RasenganAirStart", "Roll.playbackRate",
                    0.1f, 0.03f);
            }
            else
            {
                PlayCrossfade("FullBody, Override", "RasenganDash", 0.05f);
            }

            Util.PlaySound(ShippudenSounds.rasenganDash, gameObject);
            StormVoice.Say(gameObject, NarutoVoiceLines.Rasengan);
            // A dive keeps the model unpitched.
            if (!dive)
            {
                // The model is pitched to follow the dash direction.
                ModelTilt.Set(gameObject, ModelTilt.PitchOf(direction));
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // After the burst only recovery runs: the hitstop is undone after 0.08 s, and the
            // authority returns to main at recover, or earlier after minimumRecover if a cancel is
            // requested.
            if (burst)
            {
                burstAge += Time.fixedDeltaTime;
                if (frozen && burstAge >= impactFreeze)
                {
                    Unfreeze();
                }
                if (isAuthority
                    && (burstAge >= recover || (burstAge >= minimumRecover
                        && SkillCancel.Requested(skillLocator, inputBank, true))))
                {
                    outer.SetNextStateToMain();
                }
                return;
            }

            // While drilling, movement and contact checks pause until Drill bursts the ball.
            if (drilling)
            {
                Drill();
                return;
            }

            // The dive's wind-up is over: the fall clip takes over.
            if (dive && fixedAge >= 0.1f
                && fixedAge - Time.fixedDeltaTime < 0.1f)
            {
                // This fires only on the one tick where fixedAge first crosses 0.1.
                PlayCrossfade("FullBody, Override", "RasenganAirFall", 0.05f);
            }

            if (characterDirection)
            {
                // The body faces the horizontal part of the direction; a near-vertical dive keeps
                // the previous facing.
                Vector3 lean = direction;
                lean.y = 0f;
                if (lean.sqrMagnitude > 0.01f)
                {
                    characterDirection.forward = lean.normalized;
                }
            }

            if (!isAuthority)
            {
                return;
            }
            if (characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                // Velocity is overwritten each tick, so the body flies the fixed direction at
                // constant speed.
                characterMotor.velocity = direction * speed;
            }

            if (dive)
            {
                UpdateDive();
                return;
            }

            // Contact is checked at the palm and at arm's reach ahead of the
            // chest; a wall bursts the ball, range running out bursts it too.
            Vector3 contact = palm ? palm.position : characterBody.corePosition + direction;
            Vector3 reach = characterBody.corePosition + direction * thrustReach;
            Vector3 surface;
            // The world is checked first, so a wall bursts the ball even when an enemy is touched
            // on the same tick.
            if (TouchesWorld(out surface))
            {
                Burst(surface, false);
            }
            else if (RasenganBlast.TouchesEnemy(gameObject, GetTeam(), contact, contactRadius)
                || RasenganBlast.TouchesEnemy(gameObject, GetTeam(), reach, contactRadius))
            {
                StartDrill(reach);
            }
            else if (fixedAge >= maxDuration)
            {
                // With no contact by maxDuration, the ball bursts at arm's reach.
                Burst(reach, false);
            }
        }

        private void StartDrill(Vector3 point)
        {
            drilling = true;
            drillPoint = point;
            if (characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                characterMotor.velocity = Vector3.zero;
            }
            // The hit clip uses a 1.75 s playback duration while the drill lasts.
            PlayCrossfade("FullBody, Override", "RasenganHit", "Roll.playbackRate", 1.75f, 0.03f);
            ShakeEmitter.CreateSimpleShakeEmitter(point, new Wave
            {
                amplitude = 1.2f,
                frequency = 35f,
                cycleOffset = 0f
            }, recoverDuration, 20f, true);
        }

        private void Drill()
        {
            drillAge += Time.fixedDeltaTime;
            if (characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                characterMotor.velocity = Vector3.zero;
            }
            // Four ticks spaced 0.0875 s apart; each deals damageStat × 0.75, so the four add up
            // to 3 × damageStat.
            float interval = 0.35f / 4f;
            // drillAge is added before this check, so the first tick lands on the first Drill
            // call, and a long frame can fire several at once.
            while (drillTicks < 4 && drillAge >= interval * drillTicks)
            {
                drillTicks++;
                RasenganBlast.Drill(gameObject, GetTeam(), damageStat * 3f * 0.25f, RollCrit(),
                    drillPoint, 1f, 1f);
            }
            // After 0.35 s of drilling, the ball bursts at the drill point as an enemy hit.
            if (drillAge >= recoverDuration)
            {
                drilling = false;
                Burst(drillPoint, true);
            }
        }

        private void UpdateDive()
        {
            Vector3 ball = characterBody.corePosition + direction * thrustReach;
            RaycastHit hit;
            // The ray covers one step plus a margin.
            float step = speed * Time.fixedDeltaTime + 0.6f;
            if (Physics.SphereCast(characterBody.corePosition, 0.5f, direction, out hit, step,
                LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                Burst(hit.point, false);
            }
            else if (characterMotor && characterMotor.isGrounded && fixedAge > 0.1f)
            {
                // Grounded once the dive is under way: burst at the feet.
                Burst(characterBody.footPosition, false);
            }
            else if (RasenganBlast.TouchesEnemy(gameObject, GetTeam(), ball, diveContactRadius))
            {
                // A dive's enemy contact bursts at once as an enemy hit, with no drill.
                Burst(ball, true);
            }
            else if (fixedAge >= maxDuration)
            {
                // A dive that times out bursts at the body core.
                Burst(characterBody.corePosition, false);
            }
        }

        // World only. While grounded and dashing level or upward, floor-like
        // surfaces do not count as contact, so the dash does not end at launch.
        private bool TouchesWorld(out Vector3 point)
        {
            float step = speed * Time.fixedDeltaTime + 0.5f;
            RaycastHit hit;
            // A hit counts unless all three hold: the character is grounded, the surface normal's
            // y is above 0.7 (floor-like), and the dash is not going down by more than 0.05.
            if (Physics.SphereCast(characterBody.corePosition, 0.5f, direction, out hit, step,
                LayerIndex.world.mask, QueryTriggerInteraction.Ignore)
                && (!characterMotor || !characterMotor.isGrounded
                    || !(hit.normal.y > 0.7f) || !(direction.y >= -0.05f)))
            {
                point = hit.point;
                return true;
            }
            point = Vector3.zero;
            return false;
        }

        private void Burst(Vector3 position, bool onEnemy)
        {
            // Setting burst first sends every later FixedUpdate into the recovery branch.
            burst = true;
            if (characterMotor)
            {
                // A dive stops dead; a dash keeps 10% of its speed.
                characterMotor.velocity = dive ? Vector3.zero : characterMotor.velocity * 0.1f;
            }
            if (dive)
            {
                PlayCrossfade("FullBody, Override", "RasenganHit", "Roll.playbackRate", 0.9f, 0.04f);
            }
            else
            {
                Animator animator = GetModelAnimator();
                PlayCrossfade("FullBody, Override", onEnemy ? "RasenganHit" : "RasenganMiss", "Roll.playbackRate", 0.7f, 0.04f);
 
                // Hitstop: the playback rate is held at zero for a moment.
                if (animator)
                {
                    // The current rate is stored so that Unfreeze can restore it.
                    hitPlaybackRate = animator.GetFloat("Roll.playbackRate");
                    animator.SetFloat("Roll.playbackRate", 0f);
                    frozen = true;
                }
            }

            if (isAuthority)
            {
                // The blast uses 1.5 × 3 = 4.5 times damageStat, with 1800 in place of 300 when it
                // hit an enemy; the learned handling runs only when Fire returns more than zero.
                if (RasenganBlast.Fire(gameObject, GetTeam(), damageStat * 1.5f * 3f, RollCrit(),
                    position, 5.5f,
                    1.0f, onEnemy ? 1800f : 300f, 1.0f) > 0)
                {
                    // Extra experience damage is dealt only when the known count is positive, but
                    // SpendFromAuthority runs either way.
                    int know = Clones.Learned.Known(characterBody);
                    if (know > 0)
                    {
                        RasenganBlast.Experience(gameObject, GetTeam(), damageStat, RollCrit(),
                            position, know);
                    }
                    Clones.Learned.SpendFromAuthority(characterBody);
                }
                if (dive)
                {
                    // The dive's impact effect is spawned on the authority with networking
                    // enabled.
                    EffectManager.SpawnEffect(ShippudenAssets.impactEffect, new EffectData
                    {
                        origin = position,
                        scale = 5.5f
                    }, true);
                }
            }

            // The orb is cleared and the tilt reset at the burst itself, not at exit.
            cast.Clear();
            ModelTilt.Set(gameObject, 0f);
        }

        private void Unfreeze()
        {
            frozen = false;
            Animator animator = GetModelAnimator();
            if (animator)
            {
                // Puts back the playback rate stored in Burst.
                animator.SetFloat("Roll.playbackRate", hitPlaybackRate);
            }
        }

        public override void OnExit()
        {
            // Leaving during the hitstop still restores the animation rate.
            if (frozen)
            {
                Unfreeze();
            }
            // After a burst the hit or miss clip keeps playing; otherwise the override layer is
            // faded to BufferEmpty.
            if (!burst)
            {
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.2f);
            }
            
            if (characterMotor && isAuthority)
            {
                characterMotor.moveDirection = Vector3.zero;
            }
            ModelTilt.Set(gameObject, 0f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Until the burst only Death-level interrupts apply; during recovery anything may
            // interrupt.
            return burst ? InterruptPriority.Any : InterruptPriority.Death;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Peers need direction, dive and fromAir for the flight, animation and tilt branches;
            // the order must match OnDeserialize.
            writer.Write(direction);
            writer.Write(dive);
            writer.Write(fromAir);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            direction = reader.ReadVector3();
            dive = reader.ReadBoolean();
            fromAir = reader.ReadBoolean();
        }
    }
}
