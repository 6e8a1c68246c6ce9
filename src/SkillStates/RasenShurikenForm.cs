/*
 * Runs a two-phase special. RasenShurikenForm holds the character still, or pinned to a wall,
 * while a hand orb grows and two helper clones pose beside it. It then hands off to
 * RasenShurikenDash, which drives the body along the aim direction until it meets world geometry,
 * an enemy or its time limit, and bursts there. The burst adds a RasenShurikenSphere component
 * that deals repeated cutting blasts over one second and then one large blast, and it asks the
 * server to apply a self-damaging backlash. The two states share the RasenganCast object fetched
 * from the game object: wall direction, orb, helpers, clone places and facing, and the clonesOwed
 * flag that ClonesArrive consumes once per cast.
 */
using EntityStates;
using KinematicCharacterController;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates
{
    public class RasenShurikenForm : BaseSkillState, IRasenganCast
    {
        /// <summary>
        /// Starting orb scale; Update lerps it up to 1 as the form progresses.
        /// </summary>
        const float startScale = 0.2f;
        /// <summary>
        /// Sideways and forward offsets for the two helpers and clone places; the negative side is
        /// index 0 and the positive side is index 1.
        /// </summary>
        const float cloneAside = 0.58f, cloneAhead = 0.1f;
        /// <summary>
        /// Fractions of form progress for the pose weight: it ramps in over the first 15% and fades
        /// out from 82% to the end.
        /// </summary>
        const float heldBy = 0.15f, heldUntil = 0.82f;
        private Vector3 wallInto;
        private bool holdingWall;
        private RasenganCast cast;
        private HeldOutHand pose;
        private float formTime;
        public override void OnEnter()
        {
            base.OnEnter();
            cast = RasenganCast.Get(gameObject);
            if (base.isAuthority)
            {
                // The wall direction is taken once and zeroed on the shared cast, so a later cast
                // does not pick up a stale wall.
                wallInto = cast.wallInto;
                cast.wallInto = Vector3.zero;
                SkillCancel.CancelCombo(gameObject);
                // Only a successful grab sets holdingWall, which picks the FixedUpdate branch and
                // decides whether OnExit releases the wall.
                holdingWall = WallHold.Grab(characterMotor, wallInto);
            }
            cast.Begin(attackSpeedStat);
            // Form length shrinks as cast.speed grows; a speed of 1.5 gives 0.45 / 1.5 = 0.3
            // seconds.
            formTime = 0.45f / cast.speed;
            base.PlayCrossfade("FullBody, Override", "RasenShurikenForm", "Roll.playbackRate", formTime, 0.05f);
            Transform model = GetModelTransform();
            if (model)
            {
                pose = HeldOutHand.Get(model);
                pose.weight = 0f;
                Vector3 flatForward = model.forward;
                flatForward.y = 0f;
                // A model facing almost straight up or down has a near-zero flattened forward, so
                // world forward is used as the clone facing instead.
                cast.cloneFacing = flatForward.sqrMagnitude > 0.01f ? flatForward.normalized : Vector3.forward;
                cast.clonePlaces[0] = pose.Beside(-cloneAside, cloneAhead);
                cast.clonePlaces[1] = pose.Beside(cloneAside, cloneAhead);
                cast.helper = Helper(model, -cloneAside);
                cast.secondHelper = Helper(model, cloneAside);
            }
            else
            {
                // Without a model, clone places are set from the feet, 0.58 to each side and 0.5
                // ahead, and no helpers are spawned.
                Vector3 facing = base.characterDirection ? base.characterDirection.forward : base.transform.forward;
                Vector3 aside = Vector3.Cross(Vector3.up, facing);
                cast.cloneFacing = facing;
                cast.clonePlaces[0] = base.characterBody.footPosition - aside * cloneAside + facing * 0.5f;
                cast.clonePlaces[1] = base.characterBody.footPosition + aside * cloneAside + facing * 0.5f;
            }
            // Marks that two clones are due; ClonesArrive summons them and clears this flag, so
            // they appear at most once per cast.
            cast.clonesOwed = true;
            Util.PlaySound(ShippudenSounds.rasenShurikenForm, gameObject);
            Modules.StormVoice.Say(gameObject, NarutoVoiceLines.RasenShuriken, 1f, true);
            Transform point = base.FindModelChild("RasenShurikenPoint");
            if (point && ShippudenAssets.rasenShurikenHandPrefab)
            {
                cast.orb = UnityEngine.Object.Instantiate(ShippudenAssets.rasenShurikenHandPrefab, point);
                cast.orb.transform.localPosition = Vector3.zero;
                cast.orb.transform.localRotation = Quaternion.identity;
                cast.orb.transform.localScale = Vector3.one * startScale;
            }
            if (NetworkServer.active)
            {
                // The server frees room for the two clones before they are summoned.
                Clones.ShadowClones.MakeRoom(base.characterBody, 2);
            }
            base.StartAimMode(1f, false);
        }
        /// <summary>
        /// Returns null when the scenic clone fails to spawn, so cast.helper or cast.secondHelper
        /// can be null; the dash checks each before reading its position.
        /// </summary>
        private ScenicClone Helper(Transform model, float aside)
        {
            ScenicClone clone = ScenicClone.Spawn(model, "Idle", 0f, 1f, 0f);
            if (!clone)
            {
                return null;
            }
            HandsOnHand.On(clone, pose, aside, cloneAhead);
            return clone;
        }

        public override void Update()
        {
            base.Update();
            // Progress runs 0 to 1 over formTime and stays at 1 afterwards.
            float progress = Mathf.Clamp01(base.fixedAge / formTime);
            if (pose)
            {
                // SmoothStep clamps its input, so the first factor is 0 at the start and 1 from
                // 15% on, and the second is 1 until 82%. For example, progress 0.91 gives (0.91 −
                // 0.82) / 0.18 = 0.5, so the weight is 1 × (1 − 0.5) = 0.5; at progress 1 the
                // weight is 0.
                pose.weight = Mathf.SmoothStep(0f, 1f, progress / heldBy) * (1f - Mathf.SmoothStep(0f, 1f, (progress - heldUntil) / (1f - heldUntil)));
            }
            if (!cast || !cast.orb)
            {
                return;
            }
            // At half progress the orb scale is Lerp(0.2, 1, 0.5) = 0.6.
            cast.orb.transform.localScale = Vector3.one * Mathf.Lerp(startScale, 1f, progress);
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Aim mode is renewed every tick so the character keeps facing the aim for the whole
            // form.
            base.StartAimMode(0.5f, false);
            if (base.characterDirection)
            {
                base.characterDirection.moveVector = base.GetAimRay().direction;
            }
            if (base.isAuthority)
            {
                if (holdingWall)
                {
                    WallHold.Hold(base.characterMotor, wallInto);
                }
                else if (base.characterMotor)
                {
                    // When not on a wall, horizontal motion is cancelled and falling is capped at
                    // 3 per second, so the character hovers down slowly in the air.
                    base.characterMotor.moveDirection = Vector3.zero;
                    Vector3 velocity = base.characterMotor.velocity;
                    velocity.x = velocity.z = 0f;
                    if (!base.characterMotor.isGrounded) velocity.y = Mathf.Max(velocity.y, -3f);
                    base.characterMotor.velocity = velocity;
                }
                // Only the authority advances to the dash once the form time has passed.
                if (base.fixedAge >= formTime) outer.SetNextState(new RasenShurikenDash());
            }
        }
        public override void OnExit()
        {
            // Cleanup resets the pose, frees the helpers and lets go of the wall, so an
            // interrupted form leaves nothing held.
            if (pose)
            {
                pose.weight = 0f;
            }
            if (cast)
            {
                cast.ReleaseHelpers();
            }
            if (holdingWall)
            {
                WallHold.Release(base.characterMotor);
            }
            base.OnExit();
        }
        /// <summary>
        /// Form can only be interrupted by skills or higher priorities.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }
    public class RasenShurikenDash : BaseSkillState, IRasenganCast
    {
        /// <summary>
        /// contactRadius is the enemy overlap radius at the hand and reach points; thrustReach is
        /// how far ahead of the core the reach point sits; backlashDuration and minimumRecover
        /// bound the time after the burst; liftOff is the upward aim above which the body is
        /// ungrounded.
        /// </summary>
        const float contactRadius = 1.6f, thrustReach = 1.4f, backlashDuration = 0.5f, minimumRecover = 0.25f, liftOff = 0.1f;
        private Vector3 direction;
        private bool burst;
        private float burstAge;
        private int clonesBefore;
        private RasenganCast cast;
        private Transform point;
        /// <summary>
        /// At the fixed 42 units per second, this limit gives a dash of about 42 × 0.476 ≈ 20
        /// units.
        /// </summary>
        private float maxDuration => 0.47619048f;
        public override void OnEnter()
        {
            base.OnEnter();
            cast = RasenganCast.Get(gameObject);
            point = base.FindModelChild("RasenShurikenPoint");
            // The helpers are released first and their current positions copied into the clone
            // places, so clones appear where the helpers stood.
            cast.ReleaseHelpers();
            if (cast.helper) cast.clonePlaces[0] = cast.helper.transform.position;
            if (cast.secondHelper) cast.clonePlaces[1] = cast.secondHelper.transform.position;
            // Baseline clone-buff count; non-authority copies compare against it to notice when
            // the clones have arrived.
            clonesBefore = base.characterBody.GetBuffCount(ShippudenBuffs.cloneCountBuff);
            // When the form set no pending clones, the server picks places 0.7 to each side of the
            // feet and marks clones as due, so this path also gets clones.
            if (!cast.clonesOwed && NetworkServer.active)
            {
                Vector3 facing = base.characterDirection ? base.characterDirection.forward : base.transform.forward;
                facing.y = 0f;
                facing = facing.sqrMagnitude > 0.01f ? facing.normalized : Vector3.forward;
                Vector3 aside = Vector3.Cross(Vector3.up, facing);
                cast.cloneFacing = facing;
                cast.clonePlaces[0] = base.characterBody.footPosition - aside * 0.7f;
                cast.clonePlaces[1] = base.characterBody.footPosition + aside * 0.7f;
                cast.clonesOwed = true;
            }
            if (cast.orb)
            {
                cast.orb.transform.localScale = Vector3.one;
            }
            if (base.isAuthority)
            {
                direction = base.GetAimRay().direction.normalized;
                // A grounded dash aimed downward is flattened so it does not drive into the floor;
                // if nothing is left after flattening, it falls back to the character's facing.
                if (base.isGrounded && direction.y < 0f)
                {
                    direction.y = 0f;
                    direction = direction.sqrMagnitude > 0.001f ? direction.normalized : (base.characterDirection ? base.characterDirection.forward : base.transform.forward);
                }
                // Aiming up by more than liftOff ungrounds the motor so the upward velocity is not
                // cancelled by ground snapping.
                if (base.characterMotor && direction.y > liftOff)
                {
                    base.characterMotor.Motor.ForceUnground(0.1f);
                }
            }
            Components.LaunchFlight.Begin(base.characterBody, true);
            base.PlayCrossfade("FullBody, Override", "RasenShurikenDash", 0.05f);
            RoR2.Util.PlaySound(ShippudenSounds.rasenShurikenDash, gameObject);
            Components.ModelTilt.Set(gameObject, Components.ModelTilt.PitchOf(direction));
        }
        /// <summary>
        /// Runs only on the server. It is called from both the backlash and OnExit; clearing
        /// clonesOwed before summoning makes the second call return early.
        /// </summary>
        public static void ClonesArrive(CharacterBody body)
        {
            if (!NetworkServer.active || !body) return;
            RasenganCast cast = RasenganCast.Get(body.gameObject);
            if (!cast.clonesOwed) return;
            cast.clonesOwed = false;
            cast.DismissHelper(false);
            Quaternion facing = Quaternion.LookRotation(cast.cloneFacing);
            foreach (Vector3 place in cast.clonePlaces)
            {
                Clones.ShadowClones.Summon(body, Clones.ShadowClones.OnGround(place, 1f, 3f), facing, false);
            }
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // After the burst the state only waits: it ends at backlashDuration, or earlier once
            // minimumRecover has passed and a cancel is requested.
            if (burst)
            {
                burstAge += Time.fixedDeltaTime;
                if (base.isAuthority && (burstAge >= backlashDuration || (burstAge >= minimumRecover && SkillCancel.Requested(base.skillLocator, base.inputBank, true))))
                {
                    outer.SetNextStateToMain();
                }
                return;
            }
            if (base.characterDirection)
            {
                Vector3 flat = direction;
                flat.y = 0f;
                if (flat.sqrMagnitude > 0.01f) base.characterDirection.forward = flat.normalized;
            }
            // Non-authority copies do not move the body; they dismiss the helper once the clone
            // buff count rises above the count seen on entry.
            if (!base.isAuthority)
            {
                if (base.characterBody.GetBuffCount(ShippudenBuffs.cloneCountBuff) > clonesBefore)
                {
                    cast.DismissHelper(false);
                }
                return;
            }
            if (base.characterMotor)
            {
                base.characterMotor.moveDirection = Vector3.zero;
                // Velocity is overwritten every tick, so the dash keeps a fixed speed and ignores
                // gravity.
                base.characterMotor.velocity = direction * 42f;
            }
            Vector3 tip = point ? point.position : base.characterBody.corePosition + direction;
            Vector3 reach = base.characterBody.corePosition + direction * thrustReach;
            Vector3 wall;
            // Checks run in this order: world contact bursts at the hit point, then enemy contact
            // or timeout bursts at the reach point.
            if (TouchesWorld(out wall))
            {
                Burst(wall);
                return;
            }
            if (RasenganBlast.TouchesEnemy(base.gameObject, base.GetTeam(), tip, contactRadius) || RasenganBlast.TouchesEnemy(base.gameObject, base.GetTeam(), reach, contactRadius))
            {
                Burst(reach);
                return;
            }
            if (base.fixedAge >= maxDuration)
            {
                Burst(reach);
            }
        }
        private bool TouchesWorld(out Vector3 where)
        {
            // The cast covers one tick of travel plus 0.5; with a 0.02 second step that is 42 ×
            // 0.02 + 0.5 = 1.34 units.
            float advance = 42f * Time.fixedDeltaTime + 0.5f;
            RaycastHit hit;
            if (Physics.SphereCast(base.characterBody.corePosition, 0.5f, direction, out hit, advance, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                // Grounded and driving along nearly flat ground, the surface underneath is not a wall.
                if (!base.characterMotor || !base.characterMotor.isGrounded || hit.normal.y <= 0.7f || direction.y < -0.05f)
                {
                    where = hit.point;
                    return true;
                }
            }
            where = default;
            return false;
        }
        private void Burst(Vector3 position)
        {
            // Burst is reached only from the authority path of FixedUpdate; setting burst switches
            // FixedUpdate into the recovery wait and lowers the interrupt priority.
            burst = true;
            cast.DismissHelper(false);
            RasenShurikenSphere.Begin(base.characterBody, base.GetTeam(), position, Clones.Learned.Known(base.characterBody));
            RasenShurikenBacklash.FromAuthority(base.characterBody);
            Vector3 away = -direction;
            away.y = 0f;
            // The character is knocked back horizontally away from the dash at 24 and lifted at
            // 11; a purely vertical dash uses the reverse of the character's facing.
            away = away.sqrMagnitude > 0.01f ? away.normalized : -(base.characterDirection ? base.characterDirection.forward : base.transform.forward);
            if (base.characterMotor)
            {
                base.characterMotor.Motor.ForceUnground(0.1f);
                base.characterMotor.velocity = away * 24f + Vector3.up * 11f;
            }
            Components.LaunchFlight.Begin(base.characterBody, false);
            base.PlayCrossfade("FullBody, Override", "RasenShurikenHit", "Roll.playbackRate", ShippudenAnimator.ClipLength("RasenShurikenHit"), 0.04f);
            cast.Clear();
            Components.ModelTilt.Set(gameObject, 0f);
        }
        public override void OnExit()
        {
            // OnExit calls ClonesArrive as well, so the clones still appear on the server when the
            // dash ends without a backlash.
            cast.DismissHelper(false);
            ClonesArrive(base.characterBody);
            // After a burst the hit animation is left playing; otherwise the override layer blends
            // back to empty.
            if (!burst) base.PlayCrossfade("FullBody, Override", "BufferEmpty", 0.2f);
            if (base.characterMotor && base.isAuthority) base.characterMotor.moveDirection = Vector3.zero;
            Components.ModelTilt.Set(gameObject, 0f);
            base.OnExit();
        }
        /// <summary>
        /// Before the burst only death can interrupt the dash; after it, anything can.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() => burst ? InterruptPriority.Any : InterruptPriority.Death;
        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // The dash direction is sent to other copies, which use it in FixedUpdate to turn the
            // character along the flattened direction.
            writer.Write(direction);
        }
        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            direction = reader.ReadVector3();
        }
    }
    /// <summary>
    /// Lives on the attacker's body for one second: cutting blasts spread evenly over that second,
    /// then a final blast, after which the component removes itself, or does so at once if the body
    /// is gone.
    /// </summary>
    public class RasenShurikenSphere : MonoBehaviour
    {
        private CharacterBody body;
        private TeamIndex team;
        private Vector3 position;
        private int points;
        private float radius;
        private int cuts;
        private int cutsDone;
        private float age;
        public static void Begin(CharacterBody body, TeamIndex team, Vector3 position, int points)
        {
            RasenShurikenSphere sphere = body.gameObject.AddComponent<RasenShurikenSphere>();
            sphere.body = body;
            sphere.team = team;
            sphere.position = position;
            sphere.points = points;
            // Radius grows with points and is capped at 12; 20 points gives 7 + 2 = 9, and 50 or
            // more gives 12.
            sphere.radius = Mathf.Min(12f, 7f + 0.1f * points);
            // With no clone buffs, taken is 2 and cuts is 12; two or more clone buffs hit the cap
            // of 4, giving 16 cuts.
            int taken = Mathf.Min(4, body.GetBuffCount(ShippudenBuffs.cloneCountBuff) + 2);
            sphere.cuts = 8 + 2 * taken;
            if (ShippudenAssets.rasenShurikenGrindEffect) EffectManager.SpawnEffect(ShippudenAssets.rasenShurikenGrindEffect, new EffectData { origin = position, scale = sphere.radius }, true);
            EffectManager.SimpleSoundEffect(ShippudenAssets.rasenShurikenBurstSoundEvent.index, position, true);
            ShakeEmitter.CreateSimpleShakeEmitter(position, new Wave { amplitude = 1.5f, frequency = 30f, cycleOffset = 0f }, 1f, sphere.radius * 3f, true);
        }
        private void FixedUpdate()
        {
            if (!body)
            {
                Destroy(this);
                return;
            }
            age += Time.fixedDeltaTime;
            float interval = 1f/cuts;
            // Cut k fires once age reaches k / cuts, and the loop catches up if a tick spans
            // several cuts. With 12 cuts they land at 0, 0.083 and so on up to 0.917 seconds, all
            // before the final blast at 1 second.
            while (cutsDone < cuts && age >= interval * cutsDone)
            {
                Cut();
            }
            if (age >= 1f)
            {
                Blast();
                Destroy(this);
            }
        }
        private bool RollCrit() => Util.CheckRoll(body.crit, body.master);
        private void Cut()
        {
            cutsDone++;
            // Each cut deals 0.8× damage with negative force, pulling targets toward the centre;
            // 12 cuts add up to 9.6× damage.
            var attack = new BlastAttack
            {
                attacker = body.gameObject,
                inflictor = body.gameObject,
                teamIndex = team,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = position,
                radius = radius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = body.damage * 0.8f,
                baseForce = -1400f,
                crit = RollCrit(),
                damageType = DamageTypeCombo.GenericSpecial,
                procCoefficient = 0.5f
            };
            R2API.DamageAPI.AddModdedDamageType(attack, Clones.Learned.cut);
            var result = attack.Fire();
            // The hit sound plays only on odd-numbered cuts that hit something, which halves how
            // often it plays.
            if (result.hitCount > 0 && cutsDone % 2 == 1 && ShippudenAssets.fumaHitSoundEvent) EffectManager.SimpleSoundEffect(ShippudenAssets.fumaHitSoundEvent.index, position, true);
        }
        private void Blast()
        {
            // Final blast deals 8× damage, pushes outward and adds an upward force of 1600 × 0.4 =
            // 640.
            var strike = new BlastAttack
            {
                attacker = body.gameObject,
                inflictor = body.gameObject,
                teamIndex = team,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = position,
                radius = radius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = body.damage * 8f,
                baseForce = 1600f,
                bonusForce = Vector3.up * 1600f * 0.4f,
                crit = RollCrit(),
                damageType = DamageTypeCombo.GenericSpecial,
                procCoefficient = 1f
            };
            strike.Fire();
            // Extra damage scales with points; 10 points gives 0.7 × 10 = 7× damage, tagged with
            // the burst damage type.
            if (points > 0)
            {
                var experience = new BlastAttack
                {
                    attacker = body.gameObject,
                    inflictor = body.gameObject,
                    teamIndex = team,
                    attackerFiltering = AttackerFiltering.NeverHitSelf,
                    position = position,
                    radius = radius,
                    falloffModel = BlastAttack.FalloffModel.None,
                    baseDamage = body.damage * 0.7f * points,
                    baseForce = 0f,
                    crit = RollCrit(),
                    damageType = DamageTypeCombo.GenericSpecial,
                    procCoefficient = 1f
                };
                R2API.DamageAPI.AddModdedDamageType(experience, Clones.Learned.burst);
                experience.Fire();
                if (ShippudenAssets.experienceEffect) EffectManager.SpawnEffect(ShippudenAssets.experienceEffect, new EffectData { origin = position, rootObject = body.gameObject }, true);
            }
            if (ShippudenAssets.rasenShurikenBlastEffect) EffectManager.SpawnEffect(ShippudenAssets.rasenShurikenBlastEffect, new EffectData { origin = position, scale = radius }, true);
            EffectManager.SimpleSoundEffect(ShippudenAssets.rasenShurikenBlastSoundEvent.index, position, true);
            // Shake strength grows with points and is capped at 5, reached at 40 points.
            ShakeEmitter.CreateSimpleShakeEmitter(position, new Wave { amplitude = Mathf.Min(5f, 3f + 0.05f * points), frequency = 22f, cycleOffset = 0f }, 0.4f, radius * 3f, true);
        }
    }
    public static class RasenShurikenBacklash
    {
        /// <summary>
        /// Must run once before any client calls FromAuthority, so the relay message type is
        /// registered.
        /// </summary>
        public static void Init()
        {
            NetworkingAPI.RegisterMessageType<BacklashMessage>();
        }
        /// <summary>
        /// A host applies the backlash directly; a client sends the body's network id to the
        /// server, which looks up the body again.
        /// </summary>
        public static void FromAuthority(CharacterBody body)
        {
            if (!body) return;
            if (NetworkServer.active)
            {
                Server(body);
                return;
            }
            var identity = body.GetComponent<NetworkIdentity>();
            if (identity) new BacklashMessage(identity.netId).Send(NetworkDestination.Server);
        }
        // Runs on the server for both the authority's own fire and the client's relay.
        private static void Server(CharacterBody body)
        {
            // Clones are summoned and points spent before the alive check, so both still happen
            // even if the body is dead.
            RasenShurikenDash.ClonesArrive(body);
            Clones.Learned.Spend(body);
            HealthComponent health = body.healthComponent;
            if (!health || !health.alive) return;
            Components.LaunchFlight.Begin(body, true);
            // Self-damage of 10% of full combined health; NonLethal means it cannot kill, and it
            // has no attacker and no proc.
            health.TakeDamage(new DamageInfo
            {
                damage = health.fullCombinedHealth * 0.1f,
                position = body.corePosition,
                force = Vector3.zero,
                attacker = null,
                inflictor = null,
                crit = false,
                procCoefficient = 0f,
                damageColorIndex = DamageColorIndex.Heal,
                damageType = DamageType.NonLethal | DamageType.BypassArmor | DamageType.Shock5s
            });
        }
        private class BacklashMessage : INetMessage, ISerializableObject
        {
            private NetworkInstanceId bodyId;
            /// <summary>
            /// Parameterless constructor so the networking layer can create the message before
            /// Deserialize fills in the id.
            /// </summary>
            public BacklashMessage() { }
            public BacklashMessage(NetworkInstanceId bodyId)
            {
                this.bodyId = bodyId;
            }
            public void Serialize(NetworkWriter writer) => writer.Write(bodyId);
            public void Deserialize(NetworkReader reader) => bodyId = reader.ReadNetworkId();
            public void OnReceived()
            {
                // Ignored off the server; ids that no longer resolve, or that belong to a body the
                // IsNaruto check rejects, do nothing.
                if (!NetworkServer.active) return;
                GameObject bodyObject = Util.FindNetworkObject(bodyId);
                CharacterBody body = bodyObject ? bodyObject.GetComponent<CharacterBody>() : null;
                if (body && Clones.ShadowClones.IsNaruto(body)) RasenShurikenBacklash.Server(body);
            }
        }
    }
}
