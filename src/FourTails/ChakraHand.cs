/*
 * Runs a reach that resolves to one of four outcomes: a miss, a grab that pulls an enemy in and
 * slams it, or a hook onto a large enemy or a wall that passes control to ChakraHandHook. On entry
 * the authority picks the target and the mode, and works out the hand's travel time. FixedUpdate
 * then follows a fixed timeline: the arm line appears at the throw time, and Reach runs once the
 * travel time has also passed. After that the mode decides whether the state retracts, pulls and
 * slams, or hands off. Update only places the arm's tip on the same timeline, once per frame.
 * Mode, victim, point and travel are serialized, so the other peers run the same timeline from the
 * same values.
 */
using System.Linq;
using EntityStates;
using KinematicCharacterController;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    //The arm that stretches from his palm - grabs, or throws him.
    public class ChakraHand : BaseSkillState, IFormState
    {
        /// <summary>
        /// Chosen once in Aim and sent as a single byte. HookEnemy and HookWorld both fall into the
        /// default branch of FixedUpdate.
        /// </summary>
        private enum Mode : byte
        {
            Miss,
            Grab,
            HookEnemy,
            HookWorld
        }

        /// <summary>
        /// Seconds after slamAt before a grab returns to main on its own.
        /// </summary>
        private const float recoverDuration = 0.3f;
        /// <summary>
        /// Earliest point after slamAt at which a cancel request may end the grab.
        /// </summary>
        private const float minimumRecover = 0.10f;
        /// <summary>
        /// Serves both as the time the tip takes to return to the hand on a miss and as the delay
        /// after reaching before a miss ends.
        /// </summary>
        private const float missRetract = 0.15f;
        private const float reachOutShare = 0.3888889f;

        /// <summary>
        /// Set on the authority in Aim; other peers receive it in OnDeserialize.
        /// </summary>
        private Mode mode;
        /// <summary>
        /// The health component's object, so it stays null for a world hook or a miss.
        /// </summary>
        private GameObject victimObject;
        /// <summary>
        /// Where the hand aimed. Target falls back to it once the victim is gone.
        /// </summary>
        private Vector3 point;
        /// <summary>
        /// Seconds the hand takes to cover the distance from the hand to point, at handSpeed.
        /// </summary>
        private float travel;
        private Transform hand;
        private CharacterBody victim;
        private ChakraArmLine arm;
        private bool reached;
        /// <summary>
        /// Makes Slam run once, and keeps FixedUpdate from creating the arm again after Slam has
        /// destroyed it.
        /// </summary>
        private bool slammed;
        /// <summary>
        /// Server only: where the victim stood when gripped, which is the start of the pull lerp.
        /// </summary>
        private Vector3 pullFrom;
        /// <summary>
        /// Horizontal unit direction from the character to the victim. It decides where SlamPoint
        /// lies.
        /// </summary>
        private Vector3 slamDirection;
        /// <summary>
        /// Server only. Stays true while a live victim is being dragged, and is cleared by Pull or
        /// Slam.
        /// </summary>
        private bool pulling;
        /// <summary>
        /// Keeps the handoff to ChakraHandHook from being requested a second time.
        /// </summary>
        private bool hooking;

        /// <summary>
        /// If handThrowTime were 0.2 s and travel 0.3 s, the hand would land when fixedAge reaches
        /// 0.5 s.
        /// </summary>
        private float reachedAt => FourTailsStaticValues.handThrowTime + travel;
        private float slamAt => reachedAt + FourTailsStaticValues.handPullDuration;

        /// <summary>
        /// The hand is found before Aim because Aim measures travel from its position. The victim
        /// is resolved after aiming, so that both the authority and the receiving peers use the
        /// same lookup.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            hand = FindModelChild("HandR");

            if (isAuthority)
            {
                SkillCancel.CancelCombo(gameObject);
                Aim();
            }

            victim = victimObject ? victimObject.GetComponent<CharacterBody>() : null;

            PlayCrossfade("FullBody, Override", "FourReach", "Roll.playbackRate", 0.46285716f, 0.05f);
            Util.PlaySound("Play_loader_m2_launch", gameObject);
            StormVoice.Say(gameObject, NarutoVoiceLines.FourGrunt, 1f, true);
            StartAimMode(2f);
        }

        /// <summary>
        /// Sorts by angle, so the first live hurtbox is the one closest to the aim line. Champions
        /// and bosses are hooked instead of grabbed. With no enemy in reach, the world is raycast:
        /// a hit counts as a hook only if it lies at least hookMinWorldDistance from the body's
        /// core, and anything else counts as a miss.
        /// </summary>
        private void Aim()
        {
            Ray aimRay = GetAimRay();
            BullseyeSearch search = new BullseyeSearch
            {
                teamMaskFilter = TeamMask.GetEnemyTeams(GetTeam()),
                filterByLoS = true,
                searchOrigin = aimRay.origin,
                searchDirection = aimRay.direction,
                sortMode = BullseyeSearch.SortMode.Angle,
                maxDistanceFilter = FourTailsStaticValues.handRange,
                maxAngleFilter = FourTailsStaticValues.handAimAngle
            };
            search.RefreshCandidates();
            // Keeps the character's own hurtboxes out of the results.
            search.FilterOutGameObject(gameObject);

            HurtBox target = search.GetResults().FirstOrDefault(h => h && h.healthComponent && h.healthComponent.alive);
            if (target)
            {
                CharacterBody body = target.healthComponent.body;
                victimObject = target.healthComponent.gameObject;
                point = target.transform.position;
                mode = body && (body.isChampion || body.isBoss) ? Mode.HookEnemy : Mode.Grab;
            }
            else
            {
                RaycastHit hit;
                // Compares squared distances, which avoids a square root.
                if (Physics.Raycast(aimRay, out hit, FourTailsStaticValues.handRange, LayerIndex.world.mask, QueryTriggerInteraction.Ignore) && (hit.point - characterBody.corePosition).sqrMagnitude >= FourTailsStaticValues.hookMinWorldDistance * FourTailsStaticValues.hookMinWorldDistance)
                {
                    mode = Mode.HookWorld;
                    point = hit.point;
                }
                else
                {
                    mode = Mode.Miss;
                    // The hit is default when the ray touched nothing, so the miss point then sits
                    // at full range along the aim.
                    point = hit.collider ? hit.point : aimRay.GetPoint(FourTailsStaticValues.handRange);
                }
            }

            Vector3 from = hand ? hand.position : characterBody.corePosition;
            // Example: 12 units at a hand speed of 40 gives a travel time of 0.3 s.
            travel = Vector3.Distance(from, point) / FourTailsStaticValues.handSpeed;
        }

        /// <summary>
        /// Follows a living victim's core. In every other case, including world hooks, misses and a
        /// victim that has died, it uses point.
        /// </summary>
        private Vector3 Target()
        {
            if (!victim || !victim.healthComponent || !victim.healthComponent.alive)
            {
                return point;
            }
            return victim.corePosition;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            StartAimMode(0.5f);
            if (characterDirection)
            {
                // Turns the character toward the hand's target on every peer.
                characterDirection.moveVector = Target() - characterBody.corePosition;
            }

            if (isAuthority && characterMotor)
            {
                // On the authority, movement input is cleared, and a falling speed below -3 is
                // clamped, so the character hangs in the air while reaching.
                characterMotor.moveDirection = Vector3.zero;
                if (!characterMotor.isGrounded)
                {
                    Vector3 velocity = characterMotor.velocity;
                    velocity.y = Mathf.Max(velocity.y, -3f);
                    characterMotor.velocity = velocity;
                }
            }

            // The arm line is a visual that each peer creates for itself.
            if (!arm && fixedAge >= FourTailsStaticValues.handThrowTime && !slammed)
            {
                arm = ChakraArmLine.Create(hand);
            }

            if (!reached && fixedAge >= reachedAt)
            {
                Reach();
            }

            // Nothing below runs until the hand has landed.
            if (!reached)
            {
                return;
            }

            switch (mode)
            {
                case Mode.Miss:
                    //A miss ends as soon as the hand is back.
                    if (isAuthority && fixedAge >= reachedAt + missRetract)
                    {
                        outer.SetNextStateToMain();
                    }
                    return;

                case Mode.Grab:
                    if (NetworkServer.active && pulling)
                    {
                        // t runs from 0 to 1 across the pull duration, measured from the moment
                        // the hand reached.
                        Pull(Mathf.Clamp01((fixedAge - reachedAt) / FourTailsStaticValues.handPullDuration));
                    }
                    if (!slammed && fixedAge >= slamAt)
                    {
                        // Runs on every peer, which gives all of them the animation and sound.
                        // Only the server deals the damage.
                        Slam();
                    }
                    if (slammed && isAuthority)
                    {
                        // Example: exits 0.3 s after slamAt, or as early as 0.1 s if a cancel is
                        // requested.
                        float held = fixedAge - slamAt;
                        if (held >= recoverDuration || held >= minimumRecover && SkillCancel.Requested(skillLocator, inputBank, true))
                        {
                            outer.SetNextStateToMain();
                        }
                    }
                    return;

                default:
                    if (isAuthority && !hooking)
                    {
                        hooking = true;
                        outer.SetNextState(new ChakraHandHook
                        {
                            target = victimObject,
                            point = point
                        });
                    }
                    return;
            }
        }

        /// <summary>
        /// Each frame, the tip first extends from the hand toward the target, then either retracts
        /// on a miss or stays pinned to the target.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (!arm)
            {
                return;
            }

            Vector3 from = hand ? hand.position : characterBody.corePosition;
            if (!reached)
            {
                // When travel is zero, t is forced to 1, which avoids dividing by zero. Example:
                // with a throw time of 0.2, travel of 0.4 and fixedAge 0.4, t is 0.5.
                float t = travel > 0f ? Mathf.Clamp01((fixedAge - FourTailsStaticValues.handThrowTime) / travel) : 1f;
                arm.tip = Vector3.Lerp(from, Target(), t);
            }
            else if (mode == Mode.Miss)
            {
                arm.tip = Vector3.Lerp(point, from, Mathf.Clamp01((fixedAge - reachedAt) / missRetract));
            }
            else
            {
                arm.tip = Target();
            }
        }

        /// <summary>
        /// Runs once on every peer and plays the impact. The grip setup below runs only for a grab,
        /// and only on the server.
        /// </summary>
        private void Reach()
        {
            reached = true;
            if (mode == Mode.Miss)
            {
                return;
            }

            Vector3 at = Target();
            if (FourTailsContent.clawHitEffect)
            {
                EffectManager.SpawnEffect(FourTailsContent.clawHitEffect, new EffectData { origin = at }, false);
            }
            Util.PlaySound("Play_loader_m2_impact", gameObject);
            PlayCrossfade("FullBody, Override", "FourReachHold", 0.05f);

            //Grip and pull happen on the server - clients only see the result, through his motion and the victim's.
            if (mode != Mode.Grab || !NetworkServer.active)
            {
                return;
            }

            pullFrom = victim ? victim.transform.position : point;
            slamDirection = pullFrom - characterBody.corePosition;
            slamDirection.y = 0f;
            // When the victim is within 0.1 units horizontally, the direction cannot be taken from
            // their positions, so the character's forward is used.
            slamDirection = slamDirection.sqrMagnitude > 0.01f ? slamDirection.normalized : FourDamage.Forward(this, characterDirection);

            // A dead victim gets no pull, but slamDirection has already been set, so Slam still
            // has a place to strike.
            if (!victim || !victim.healthComponent || !victim.healthComponent.alive)
            {
                return;
            }

            pulling = true;
            SetStateOnHurt state = victim.GetComponent<SetStateOnHurt>();
            if (state && state.canBeStunned)
            {
                state.SetStun(0.65f);
            }
        }

        /// <summary>
        /// The point lies handSlamDistance ahead of the feet. A ray cast down from 2 units above,
        /// over 6 units, snaps it to ground up to 4 units below. If nothing is hit, the point keeps
        /// the height of the feet.
        /// </summary>
        private Vector3 SlamPoint()
        {
            Vector3 point = characterBody.footPosition + slamDirection * FourTailsStaticValues.handSlamDistance;
            RaycastHit hit;
            if (Physics.Raycast(point + Vector3.up * 2f, Vector3.down, out hit, 6f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                point = hit.point;
            }
            return point;
        }

        //Drags the victim from where it was gripped to the slam point, easing out.
        private void Pull(float t)
        {
            if (!victim || !victim.healthComponent || !victim.healthComponent.alive)
            {
                pulling = false;
                return;
            }

            // Lifts the target point by the victim's pivot-to-feet height, with a minimum of 0.5,
            // so the victim's feet rather than its pivot end up on the ground.
            Vector3 at = SlamPoint() + Vector3.up * Mathf.Max(0.5f, victim.transform.position.y - victim.footPosition.y);
            // An ease-out curve: at t = 0.5 it gives 0.75, so most of the drag happens early.
            float eased = 1f - (1f - t) * (1f - t);
            MoveBody(victim, Vector3.Lerp(pullFrom, at, eased));
        }

        //A character body is moved through its motor - setting the transform alone is immediately undone by the next ground probe.
        private static void MoveBody(CharacterBody body, Vector3 position)
        {
            if (body.characterMotor)
            {
                body.characterMotor.Motor.SetPosition(position);
                // Clearing velocity each tick keeps the victim from drifting away from the lerp
                // path.
                body.characterMotor.velocity = Vector3.zero;
            }
            else if (body.rigidbody)
            {
                body.rigidbody.position = position;
                body.rigidbody.velocity = Vector3.zero;
            }
            else
            {
                body.transform.position = position;
            }
        }

        /// <summary>
        /// The visuals run on every peer. On the server, Slam first snaps the victim onto the slam
        /// point and then fires the blast there.
        /// </summary>
        private void Slam()
        {
            slammed = true;
            DestroyArm();
            PlayCrossfade("FullBody, Override", "FourClaw3", "Roll.playbackRate", 0.6f, 0.04f);
            Util.PlaySound(FourTailsSounds.clawBigSwing, gameObject);

            if (!NetworkServer.active)
            {
                return;
            }

            if (pulling)
            {
                Pull(1f);
            }
            pulling = false;

            Vector3 point = SlamPoint();

            new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = point + Vector3.up * 0.5f,
                radius = FourTailsStaticValues.handSlamRadius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = FourTailsStaticValues.handDamageCoefficient * damageStat,
                baseForce = 600f,
                bonusForce = Vector3.down * 600f,
                crit = RollCrit(),
                damageType = FourDamage.Burning(DamageTypeCombo.GenericSecondary),
                procCoefficient = 1f
            }.Fire();

            EffectManager.SpawnEffect(FourTailsContent.slamEffect, new EffectData
            {
                origin = point,
                scale = 3.5f
            }, true);
            EffectManager.SimpleSoundEffect(FourTailsContent.slamSound.index, point, true);
            ShakeEmitter.CreateSimpleShakeEmitter(point, new Wave
            {
                amplitude = 2.5f,
                frequency = 25f,
                cycleOffset = 0f
            }, 0.3f, 25f, true);
        }

        private void DestroyArm()
        {
            if (arm)
            {
                Destroy(arm.gameObject);
            }
            arm = null;
        }

        public override void OnExit()
        {
            // A grab that is interrupted after reaching still slams on the server, so a gripped
            // victim is not left partway through the pull.
            if (mode == Mode.Grab && reached && !slammed && NetworkServer.active)
            {
                Slam();
            }

            DestroyArm();
            if (isAuthority && characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
            }
            // Clears the animation layer only when neither Slam nor the hook state has taken it
            // over.
            if (!slammed && !hooking)
            {
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.15f);
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // The state can be interrupted by anything once the slam has happened, or once a miss
            // has reached.
            return slammed || mode == Mode.Miss && reached ? InterruptPriority.Any : InterruptPriority.PrioritySkill;
        }

        /// <summary>
        /// The write order must match OnDeserialize.
        /// </summary>
        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write((byte)mode);
            writer.Write(victimObject);
            writer.Write(point);
            writer.Write(travel);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            mode = (Mode)reader.ReadByte();
            victimObject = reader.ReadGameObject();
            point = reader.ReadVector3();
            travel = reader.ReadSingle();
        }
    }
}
