/*
 * Drives a pounce along a parabolic arc from the feet to a chosen landing point, ending in a
 * blast. On the authority, OnEnter calls Pick, which fills start, landing, flightTime and
 * arcHeight. Those four values are serialized to the other peers, and LeapMarker shows the landing
 * spot on each peer that runs the state. Each authority tick steers velocity back onto the arc,
 * and it explodes on ground contact or on touching an enemy in the descending half. Other peers
 * only watch for the ground to play the landing visuals. Once landed is set, a short recovery runs
 * before the state returns to main.
 */
using System.Linq;
using EntityStates;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    //Crater Leap: a chakra pounce to wherever you aim, and a detonation on landing.
    public class CraterLeap : BaseSkillState, IFormState
    {
        /// <summary>
        /// Time after which the start animation is blended out.
        /// </summary>
        private const float startDuration = 0.3f;
        /// <summary>
        /// Ground contact and jutsu cancels are ignored before this age, so the take-off frame
        /// cannot end the leap.
        /// </summary>
        private const float minimumAge = 0.15f;
        /// <summary>
        /// Recovery after landing before the state ends by itself.
        /// </summary>
        private const float landDuration = 0.35f;
        /// <summary>
        /// Earliest point in the recovery at which a cancel request is honoured.
        /// </summary>
        private const float minimumRecover = 0.12f;
        /// <summary>
        /// Distance at which an enemy touched during the descent sets off the explosion early.
        /// </summary>
        private const float contactRadius = 1.8f;
        /// <summary>
        /// Minimum horizontal leap length; closer picks are pushed out to this distance.
        /// </summary>
        private const float craterGroundReach = 8f;
        /// <summary>
        /// Downward speed used once the arc has run past its end.
        /// </summary>
        private const float dropSpeed = 45f;

        private Vector3 start;
        private Vector3 landing;
        private float flightTime;
        private float arcHeight;
        private bool started;
        private bool landed;
        private float landAge;
        /// <summary>
        /// May be null, because LeapMarker.Create returns null without a material.
        /// </summary>
        private LeapMarker marker;

        public override void OnEnter()
        {
            base.OnEnter();

            if (isAuthority && characterMotor)
            {
                SkillCancel.CancelCombo(gameObject);
                Pick();
                // Briefly ungrounds the motor so the grounded check does not hold at launch;
                // minimumAge covers the same case.
                characterMotor.Motor.ForceUnground(0.1f);

                Vector3 flat = landing - start;
                flat.y = 0f;
                if (characterDirection)
                {
                    // Faces the horizontal direction of travel. A leap almost straight up or down
                    // (under 0.1 m of horizontal offset) falls back to FourDamage.Forward.
                    characterDirection.forward = flat.sqrMagnitude > 0.01f ? flat.normalized : FourDamage.Forward(this, characterDirection);
                }
            }

            // Runs on every peer that runs the state, using whatever landing and flightTime are
            // set at this point.
            marker = LeapMarker.Create(landing, FourTailsStaticValues.leapRadius, flightTime);
            LaunchFlight.Begin(characterBody, false);

            PlayCrossfade("FullBody, Override", "FourLeapStart", "Roll.playbackRate", startDuration, 0.05f);
            Util.PlaySound("Play_acrid_shift_jump", gameObject);
            Modules.StormVoice.Say(gameObject, NarutoVoiceLines.FourLeap, 1f, true);
            Transform chest = FindModelChild("Chest");
            if (chest && FourTailsContent.leapTrailPrefab)
            {
                GameObject trail = Object.Instantiate(FourTailsContent.leapTrailPrefab, chest);
                trail.transform.localPosition = Vector3.zero;
                // The trail emits for 1.4 s and is parented to the chest, so it follows the leap.
                trail.AddComponent<FadingTrail>().emitFor = 1.4f;
            }
        }

        //The enemy best in line with the aim, else the point the aim hits, else the end of the range.
        private void Pick()
        {
            Ray aimRay = GetAimRay();
            start = characterBody.footPosition;

            // Searches a 10 degree cone out to 35 m with line of sight, sorted by angle, so the
            // first result is the enemy closest to the aim line.
            BullseyeSearch search = new BullseyeSearch
            {
                teamMaskFilter = TeamMask.GetEnemyTeams(GetTeam()),
                filterByLoS = true,
                searchOrigin = aimRay.origin,
                searchDirection = aimRay.direction,
                sortMode = BullseyeSearch.SortMode.Angle,
                maxDistanceFilter = FourTailsStaticValues.leapRange,
                maxAngleFilter = FourTailsStaticValues.leapAimAngle
            };
            search.RefreshCandidates();
            search.FilterOutGameObject(gameObject);
            // Skips hurt boxes whose health component is missing or dead, or has no body.
            HurtBox target = search.GetResults().FirstOrDefault(h => h && h.healthComponent && h.healthComponent.alive && h.healthComponent.body);

            if (target)
            {
                landing = target.healthComponent.body.footPosition;
            }
            else if (Physics.Raycast(aimRay, out RaycastHit hit, FourTailsStaticValues.leapRange, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                // A hit with normal.y above 0.5 (surfaces flatter than 60 degrees) counts as floor
                // and is used directly. A wall or ceiling hit steps 1.5 m out along the normal and
                // drops to the ground below.
                landing = hit.normal.y > 0.5f ? hit.point : Ground(hit.point + hit.normal * 1.5f);
            }
            else
            {
                // Nothing was hit, so the end of the range is dropped to the ground; if there is
                // no ground below it, the point stays in mid-air.
                landing = Ground(aimRay.GetPoint(FourTailsStaticValues.leapRange));
            }

            Vector3 flat = landing - start;
            flat.y = 0f;
            // Landings under 8 m away horizontally are pushed out to 8 m. The direction used is
            // the offset to the landing, else the flat aim, else FourDamage.Forward. For example,
            // a target 3 m ahead gives a landing 8 m ahead, grounded from 1 m above the start.
            if (flat.magnitude < craterGroundReach)
            {
                Vector3 forward = aimRay.direction;
                forward.y = 0f;
                forward = flat.sqrMagnitude > 0.25f ? flat.normalized : forward.sqrMagnitude > 0.001f ? forward.normalized : FourDamage.Forward(this, characterDirection);
                landing = Ground(start + Vector3.up + forward * craterGroundReach);
            }

            float distance = Vector3.Distance(start, landing);
            // The flight time scales with distance over the range. At 17.5 m it is Lerp(0.45, 0.9,
            // 0.5) = 0.675 s, and distances past 35 m are clamped to 0.9 s.
            flightTime = Mathf.Lerp(FourTailsStaticValues.leapMinTime, FourTailsStaticValues.leapMaxTime, Mathf.Clamp01(distance / FourTailsStaticValues.leapRange));
            // At 17.5 m the arc peaks 3 + 0.18 × 17.5 = 6.15 m above the straight line.
            arcHeight = FourTailsStaticValues.leapArcBase + distance * FourTailsStaticValues.leapArcPerMeter;
        }

        private static Vector3 Ground(Vector3 point)
        {
            // Casts down 40 m from 1 m above the point and returns the point unchanged if nothing
            // is hit.
            return Physics.Raycast(point + Vector3.up, Vector3.down, out RaycastHit hit, 40f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore)
                ? hit.point
                : point;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Ends the start animation after 0.3 s whether or not the character has landed.
            if (!started && fixedAge >= startDuration)
            {
                started = true;
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.15f);
            }

            bool grounded = characterMotor && characterMotor.isGrounded;

            // The recovery branch runs on every peer, but only the authority leaves the state.
            if (landed)
            {
                landAge += Time.fixedDeltaTime;
                if (isAuthority && (landAge >= landDuration || (landAge >= minimumRecover && SkillCancel.Requested(skillLocator, inputBank, true))))
                {
                    outer.SetNextStateToMain();
                }
                return;
            }

            // Other peers do not move the body; they only detect landing so the landing visuals
            // match.
            if (!isAuthority)
            {
                if (grounded && fixedAge > minimumAge)
                {
                    LandVisuals();
                }
                return;
            }

            if (!characterMotor)
            {
                return;
            }

            characterMotor.moveDirection = Vector3.zero;

            // A jutsu request aborts the leap in mid-flight with no explosion.
            if (fixedAge >= minimumAge && SkillCancel.RequestedJutsu(skillLocator, inputBank))
            {
                outer.SetNextStateToMain();
                return;
            }

            // t is the normalized flight progress. Max(0.1) keeps the divisor above zero if
            // flightTime was never set.
            float t = fixedAge / Mathf.Max(0.1f, flightTime);
            bool hittable;
            if (t < 1f)
            {
                // Straight-line interpolation plus a parabola 4h·t(1−t), which is 0 at both ends
                // and h at t = 0.5. With h = 6.15 and t = 0.25, the lift is 6.15 × 4 × 0.25 × 0.75
                // ≈ 4.6 m.
                Vector3 position = Vector3.Lerp(start, landing, t) + Vector3.up * (arcHeight * 4f * t * (1f - t));
                // This is the time derivative of the position above. The extra term, 6 times the
                // position error, pulls the body back onto the arc when collisions push it off.
                Vector3 velocity = (landing - start) / flightTime + Vector3.up * (arcHeight * 4f * (1f - 2f * t) / flightTime);
                characterMotor.velocity = velocity + (position - characterBody.footPosition) * 6f;
                // Enemy contact only counts on the descending half of the arc.
                hittable = t > 0.5f;
            }
            else
            {
                //Overshot the mark: stall-drop to the exact spot before the crash.
                Vector3 flat = landing - characterBody.footPosition;
                flat.y = 0f;
                // Horizontal correction is 4 times the offset, capped at 10 m/s, plus a 45 m/s
                // drop.
                characterMotor.velocity = Vector3.ClampMagnitude(flat * 4f, 10f) + Vector3.down * dropSpeed;
                hittable = true;
            }

            // Explodes on the ground once past minimumAge, or on touching an enemy while hittable.
            if ((grounded && fixedAge > minimumAge) || (hittable && FourDamage.TouchesEnemy(characterBody, contactRadius)))
            {
                Explode();
                return;
            }

            // A safety timeout: if nothing triggers an explosion within flightTime + 2 s, the
            // state ends without one.
            if (fixedAge >= flightTime + 2f)
            {
                outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// Called only from the authority branch of FixedUpdate. The effects and sounds pass true
        /// for transmit so other clients see them.
        /// </summary>
        private void Explode()
        {
            float radius = FourTailsStaticValues.leapRadius;
            Vector3 spot = characterBody.footPosition;
            // Stops the body dead so the recovery starts in place.
            characterMotor.velocity = Vector3.zero;

            new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = spot + Vector3.up * 0.5f,
                radius = radius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = FourTailsStaticValues.leapDamageCoefficient * damageStat,
                baseForce = FourTailsStaticValues.leapForce,
                bonusForce = Vector3.up * 900f,
                crit = RollCrit(),
                damageType = FourDamage.Burning(DamageTypeCombo.GenericUtility),
                procCoefficient = 1f
            }.Fire();

            if (FourTailsContent.explosionEffect)
            {
                EffectManager.SpawnEffect(FourTailsContent.explosionEffect, new EffectData { origin = spot, scale = radius }, true);
            }
            EffectManager.SpawnEffect(FourTailsContent.slamEffect, new EffectData { origin = spot, scale = radius }, true);
            EffectManager.SimpleSoundEffect(FourTailsContent.craterSound.index, spot, true);
            EffectManager.SimpleSoundEffect(FourTailsContent.explosionSound.index, spot, true);
            ShakeEmitter.CreateSimpleShakeEmitter(spot, new Wave { amplitude = 4f, frequency = 25f, cycleOffset = 0f }, 0.4f, radius * 3f, true);

            // The crater decal needs ground within one radius below the spot and is tilted to that
            // surface's normal.
            if (FourTailsContent.craterEffect && Physics.Raycast(spot + Vector3.up, Vector3.down, out RaycastHit hit, radius, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                EffectManager.SpawnEffect(FourTailsContent.craterEffect, new EffectData { origin = hit.point, rotation = Quaternion.FromToRotation(Vector3.up, hit.normal), scale = radius * 0.8f }, true);
            }

            // Setting landed here starts the recovery timer in FixedUpdate.
            LandVisuals();
        }

        private void LandVisuals()
        {
            // The guard lets non-authority peers call this on every grounded tick, while it takes
            // effect only once.
            if (landed)
            {
                return;
            }
            landed = true;
            PlayCrossfade("FullBody, Override", "Land", "Roll.playbackRate", 0.7f, 0.04f);
            if (marker)
            {
                marker.Fade();
            }
        }

        public override void OnExit()
        {
            if (isAuthority && characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
            }
            // If the state ends before the start animation cleared and before landing, the
            // override layer is reset here.
            if (!started && !landed)
            {
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.15f);
            }
            // Covers exits without a landing (a cancel or the timeout); a second Fade call is
            // ignored by the marker.
            if (marker)
            {
                marker.Fade();
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Only after landing can anything interrupt the state.
            return landed ? InterruptPriority.Any : InterruptPriority.PrioritySkill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // The write order must match the read order in OnDeserialize.
            writer.Write(start);
            writer.Write(landing);
            writer.Write(flightTime);
            writer.Write(arcHeight);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            start = reader.ReadVector3();
            landing = reader.ReadVector3();
            flightTime = reader.ReadSingle();
            arcHeight = reader.ReadSingle();
        }
    }
}
