/*
 * Runs a multi-phase finisher as one entity state: rush an enemy, kick it repeatedly, rise above
 * it, fall and slam. The authority chooses the target, kick count and fallback point at entry and
 * serializes them. Every instance then walks Rush, Kicks, Rise, Fall and Landed, and phaseAge
 * resets at each change. Damage blasts come from the authority, enemy lifting and clone summoning
 * come from the server, and animations and scenic clones play everywhere. RendanCamera overrides
 * only the caster's own camera rig and is released in OnExit.
 */
using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;
using NarutoShippudenMod;
using R2API;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.Networking;
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using RoR2.Projectile;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates
{
    //The finisher: rush the enemy nearest the reticle, kick it from all sides with
    //clones, rise above it, slam down, and summon clones around the landing.
    public class UzumakiRendan : BaseSkillState
    {
        /// <summary>
        /// Null when no enemy qualified at cast; the state then goes straight to the rise.
        /// </summary>
        public GameObject target;   //the pursued enemy, if one was found at cast
        public int kicks;            //how many it takes, fixed at cast time
        /// <summary>
        /// Fallback point for the camera and the apex when there is no target.
        /// </summary>
        public Vector3 emptySpot;    //where the reticle points

        private const float riseDuration = 0.3f;

        private Phase phase;
        /// <summary>
        /// Seconds since the current phase began. Every phase change resets it, and Kicks, Rise and
        /// Fall time themselves from it.
        /// </summary>
        private float phaseAge;
        /// <summary>
        /// Number of kicks already fired, which is also the index of the next kick.
        /// </summary>
        private int kicked;
        /// <summary>
        /// Foot height where the kicks began. Lift compares enemy heights against it.
        /// </summary>
        private float liftFrom;
        private Vector3 apex;
        private bool landedVisuals;
        private RendanCamera camera;   //the pull-up: behind and over the shoulders

        /// <summary>
        /// Both properties look up the component on every access and yield null once the target is
        /// gone.
        /// </summary>
        private HealthComponent targetHealth => target ? target.GetComponent<HealthComponent>() : null;
        private CharacterBody targetBody => target ? target.GetComponent<CharacterBody>() : null;

        public override void OnEnter()
        {
            base.OnEnter();
            if (isAuthority)
            {
                SkillCancel.CancelCombo(gameObject);
                HurtBox found = FindTarget();
                target = found && found.healthComponent ? found.healthComponent.gameObject : null;
                // For example, two clone buffs give 4 + 2 = 6 kicks, and five or more hit the cap
                // of 8.
                kicks = Mathf.Min(8, 4 + characterBody.GetBuffCount(ShippudenBuffs.cloneCountBuff));   //+1 kick per clone standing
                Ray aim = GetAimRay();
                // Casts the aim ray against world geometry up to 15 m; with no hit, it takes the
                // point 15 m along the ray.
                emptySpot = Physics.Raycast(aim, out RaycastHit where, 15f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore) ? where.point : aim.origin + aim.direction * 15f;
                // Ungrounds the motor up front so ground snapping doesn't fight the rush and rise
                // velocities.
                if (characterMotor) characterMotor.Motor.ForceUnground();
            }
            //Every instance, both sides: the camera is presentation.
            LaunchFlight.Begin(characterBody, true);
            CharacterBody seen = targetBody;
            // The camera looks 4 m (10 × 0.4) above the target's core, or 2 m above the fallback
            // point. Take returns null unless this machine's camera follows this body, so
            // elsewhere camera stays null.
            camera = RendanCamera.Take(gameObject, seen ? seen.corePosition + Vector3.up * 10f * 0.4f : emptySpot + Vector3.up * 2f);
            StormVoice.Say(gameObject, NarutoVoiceLines.Finisher, 1f, true);
            Util.PlaySound(ShippudenSounds.rasenganDash, gameObject);
            // phase starts at Rush, the enum's first value, so a found target begins with the
            // chase.
            if (target)
            {
                PlayCrossfade("FullBody, Override", "BossRendan", "Roll.playbackRate", 0.6f, 0.05f);
            }
            else StartRise();   //nothing to chase: go straight up
        }

        private HurtBox FindTarget()
        {
            Ray ray = GetAimRay();
            // Enemy teams only, in line of sight, within 30 m and 15° of the aim, smallest angle
            // first.
            BullseyeSearch search = new BullseyeSearch
            {
                teamMaskFilter = TeamMask.GetEnemyTeams(GetTeam()),
                filterByLoS = true,
                filterByDistinctEntity = true,
                searchOrigin = ray.origin,
                searchDirection = ray.direction,
                sortMode = BullseyeSearch.SortMode.Angle,
                maxDistanceFilter = 30f,
                maxAngleFilter = 15f
            };
            search.RefreshCandidates();
            search.FilterOutGameObject(gameObject);
            // Takes the first live candidate that is not a shadow clone, or null if none
            // qualifies.
            return search.GetResults().FirstOrDefault(h => h && h.healthComponent && h.healthComponent.alive && !ShadowClones.IsClone(h.healthComponent.body));
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            phaseAge += Time.fixedDeltaTime;

            // Relies on enum order, so only Rush and Kicks are cut short.
            if (target && (!targetHealth || !targetHealth.alive) && phase < Phase.Rise)
                StartRise();   //the target died another way: the move goes on regardless

            switch (phase)
            {
                case Phase.Rush: Rush(); break;
                case Phase.Kicks: Kicks(); break;
                case Phase.Rise: Rise(); break;
                case Phase.Fall: Fall(); break;
                case Phase.Landed:
                    // Only the authority leaves the state, after 80% of the Land clip's length.
                    if (isAuthority && phaseAge >= ShippudenAnimator.ClipLength("Land") * 0.8f) outer.SetNextStateToMain();
                    return;
            }
        }

        //---- Phase 1: chase it down, re-aimed every tick.
        private void Rush()
        {
            CharacterBody body = targetBody;
            // Halving the vertical part makes the chase close mostly horizontally. With no body
            // the gap is zero, so the phase ends at once.
            Vector3 gap = body ? body.corePosition - characterBody.corePosition : Vector3.zero;
            gap.y *= 0.5f;
            // The stop distance is 2 m plus the target's radius, for example 3.5 m for a radius of
            // 1.5.
            float reach = 2f + (body ? body.radius : 0f);
            if (isAuthority && characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                // Moves at 45 m/s toward the target until inside reach, then holds still.
                characterMotor.velocity = gap.magnitude > reach ? gap.normalized * 45f : Vector3.zero;
            }
            if (characterDirection && gap.sqrMagnitude > 0.01f) characterDirection.forward = new Vector3(gap.x, 0, gap.z).normalized;
            // Every instance makes this change from its own positions and clock.
            if (gap.magnitude <= reach || phaseAge >= 0.6f)   //reach it, or give up on schedule
            {
                phase = Phase.Kicks; phaseAge = 0f;
                // The target's foot height, or the caster's own when there is no body, becomes the
                // baseline for Lift.
                liftFrom = (body ? body.footPosition : characterBody.footPosition).y;
                PlayCrossfade("FullBody, Override", "BossSeal", 0.1f);
            }
        }

        //---- Phase 2: the kicks, one after another, each from a new angle around the target.
        private void Kicks()
        {
            if (isAuthority && characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                // Clears horizontal motion and keeps upward speed, but limits falling to 2 m/s.
                characterMotor.velocity = new Vector3(0f, Mathf.Max(characterMotor.velocity.y, -2f), 0f);
            }
            while (kicked < kicks && phaseAge >= kicked * 0.16f) Kick(kicked++);
            if (kicked >= kicks && phaseAge >= kicks * 0.16f) StartRise();
        }

        private void Kick(int index)
        {
            CharacterBody body = targetBody;
            if (!body) return;
            // Steps of 137.5° around the vertical give each kick a new bearing: 0°, 137.5°, 275°,
            // 52.5° and so on.
            Vector3 direction = Quaternion.AngleAxis(index * 137.5f, Vector3.up) * Vector3.forward;
            Vector3 spot = body.footPosition + direction * (1.4f + body.radius);
            // A throwaway transform carries the position, facing and caster's model scale into
            // ScenicClone.Spawn and is destroyed right after the call.
            Transform mark = new GameObject("NarutoRendanSpot").transform;
            mark.SetPositionAndRotation(spot, Quaternion.LookRotation(-direction));   //faces the target from the spot
            Transform model = GetModelTransform();
            mark.localScale = model ? model.lossyScale : Vector3.one;
            if (ShippudenAssets.clonePuffEffect) EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect, new EffectData { origin = spot + Vector3.up, scale = 0.9f, genericBool = true }, false);
            // Even and odd kicks alternate between the two clone names.
            ScenicClone.Spawn(mark, (index % 2 == 0 ? "Uzumaki4Clone1" : "Uzumaki4Clone2"), 0.55f, 2f, 0f);
            UnityEngine.Object.Destroy(mark.gameObject);
            Util.PlaySound(ShippudenSounds.comboSwing, gameObject);

            if (isAuthority)
            {
                // The authority-only hit lands on the target's core: 1.5× damage, a radius of 1.5
                // m plus the target's radius, and no knockback.
                new BlastAttack
                {
                    attacker = gameObject, inflictor = gameObject, teamIndex = GetTeam(), attackerFiltering = AttackerFiltering.NeverHitSelf,
                    position = body.corePosition, radius = 1.5f + body.radius, falloffModel = BlastAttack.FalloffModel.None,
                    baseDamage = 1.5f * damageStat, baseForce = 0f, crit = RollCrit(),
                    damageType = DamageTypeCombo.GenericSpecial, procCoefficient = 1f, impactEffect = EffectCatalog.FindEffectIndexFromPrefab(ShippudenAssets.hitSparkEffect)
                }.Fire();
                EffectManager.SimpleSoundEffect(ShippudenAssets.comboHitSoundEvent.index, body.corePosition, true);
            }
            // Lift runs only on the server, whichever instance owns the state.
            if (NetworkServer.active) Lift(body);
        }

        //Pops ordinary enemies upward; champions and bosses stay put. Up to 10m above
        //where the kicks began it gets the full lift, past that only a small one.
        private void Lift(CharacterBody enemy)
        {
            // Champions, bosses, and missing or dead enemies are left alone.
            if (!enemy || enemy.isChampion || enemy.isBoss || !enemy.healthComponent || !enemy.healthComponent.alive) return;
            // Within 10 m above liftFrom the target speed is 13.75 m/s upward; higher than that,
            // only 2 m/s.
            float liftSpeed = enemy.footPosition.y - liftFrom < 10f ? 13.750001f : 2f;
            if (enemy.characterMotor)
            {
                float current = enemy.characterMotor.velocity.y;
                // The force is the missing vertical speed times mass. An enemy falling at -5 m/s
                // with mass 100 gets (13.75 + 5) × 100 = 1875 upward.
                enemy.healthComponent.TakeDamageForce(Vector3.up * (liftSpeed - current) * enemy.characterMotor.mass, true, true);
                return;
            }
            // Bodies without a motor use their rigidbody's velocity and mass instead.
            if (enemy.rigidbody)
            {
                float current = enemy.rigidbody.velocity.y;
                enemy.healthComponent.TakeDamageForce(Vector3.up * (liftSpeed - current) * enemy.rigidbody.mass, true, true);
            }
        }

        //---- Phase 3: off the ground, up to where the target hangs.
        private void StartRise()
        {
            // Reached from OnEnter with no target, from the death check in FixedUpdate, or from
            // Kicks once all kicks are done.
            phase = Phase.Rise;
            phaseAge = 0f;
            CharacterBody body = targetBody;
            // Aims 2 m above the top of the target, or 4 m above the fallback point.
            apex = body ? body.corePosition + Vector3.up * (body.radius + 2f) : emptySpot + Vector3.up * 4f;
            // The rise clip is stretched over 0.45 s, longer than the 0.3 s rise itself.
            PlayCrossfade("FullBody, Override", "BossJump", "Roll.playbackRate", riseDuration * 1.5f, 0.05f);
            Util.PlaySound("Play_acrid_shift_jump", gameObject);
        }

        private void Rise()
        {
            CharacterBody body = targetBody;
            if (body && body.healthComponent && body.healthComponent.alive) apex = body.corePosition + Vector3.up * (body.radius + 2f);   //reach where it hangs now, not where it was when we started
            //Paced to a fixed crossing so the hop takes the same time on every machine.
            if (isAuthority && characterMotor) { float left = Mathf.Max(riseDuration - phaseAge, Time.fixedDeltaTime); characterMotor.moveDirection = Vector3.zero; characterMotor.velocity = (apex - characterBody.footPosition) / left; }
            // After riseDuration every instance moves to Fall; only the slam blast below is
            // limited to the authority.
            if (phaseAge < riseDuration) return;
            phase = Phase.Fall;
            phaseAge = 0f;
            PlayCrossfade("FullBody, Override", "DiveKickStart", "Roll.playbackRate", 0.15f, 0.03f);   //the dive into the slam
            StormVoice.Say(gameObject, NarutoVoiceLines.DiveKick, 1f, true);
            if (isAuthority && body && body.healthComponent && body.healthComponent.alive)
            {
                // Deals 8× damage with a 2500 downward bonus force, only on a target that is still
                // alive.
                new BlastAttack { attacker = gameObject, inflictor = gameObject, teamIndex = GetTeam(), attackerFiltering = AttackerFiltering.NeverHitSelf, position = body.corePosition, radius = 2f + body.radius, falloffModel = BlastAttack.FalloffModel.None, baseDamage = 8f * damageStat, baseForce = 0f, bonusForce = Vector3.down * 2500f, crit = RollCrit(), damageType = DamageTypeCombo.GenericSpecial, procCoefficient = 1f, impactEffect = EffectCatalog.FindEffectIndexFromPrefab(ShippudenAssets.hitSparkEffect) }.Fire();
                EffectManager.SimpleSoundEffect(ShippudenAssets.comboFinisherHitSoundEvent.index, body.corePosition, true);
            }
        }

        private void Fall()
        {
            // True on exactly one tick: the first one where phaseAge crosses 0.15 s.
            if (phaseAge >= 0.15f && phaseAge - Time.fixedDeltaTime < 0.15f) PlayCrossfade("FullBody, Override", "DiveKickFall", 0.05f);   //the dive visual starts on time
            bool grounded = characterMotor && characterMotor.isGrounded;
            if (!isAuthority)
            {
                // Other instances land on their own ground contact, after the same 0.05 s wait the
                // authority uses.
                if (grounded && phaseAge > 0.05f) LandVisuals();
                return;
            }
            if (!characterMotor) return;
            characterMotor.moveDirection = Vector3.zero;
            // Falls straight down at 45 m/s, replacing the rise velocity.
            characterMotor.velocity = Vector3.down * 45f;
            // Waits 0.05 s into the fall before trusting the ground flag. The 1.75 s limit ends a
            // fall that never finds ground.
            if ((grounded && phaseAge > 0.05f) || phaseAge > 1.75f) Land();
        }

        private void Land()
        {
            // Reached only from the authority path: 6× damage within 8 m with no falloff, 1200
            // outward force and 300 upward.
            Vector3 spot = characterBody.footPosition;
            characterMotor.velocity = Vector3.zero;
            new BlastAttack
            {
                attacker = gameObject, inflictor = gameObject, teamIndex = GetTeam(), attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = spot, radius = 8f, falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = 6f * damageStat, baseForce = 1200f, bonusForce = Vector3.up * 300f, crit = RollCrit(),
                damageType = DamageTypeCombo.GenericSpecial, procCoefficient = 1f
            }.Fire();
            if (ShippudenAssets.impactEffect) EffectManager.SpawnEffect(ShippudenAssets.impactEffect, new EffectData { origin = spot, scale = 8f }, true);
            EffectManager.SimpleSoundEffect(ShippudenAssets.diveKickLandSoundEvent.index, spot, true);
            ShakeEmitter.CreateSimpleShakeEmitter(spot, new Wave { amplitude = 2.5f, frequency = 25f, cycleOffset = 0f }, 0.3f, 30f, true);
            LandVisuals();
        }

        private void LandVisuals()
        {
            // Guarded because both Land and the non-authority ground check reach here. The first
            // call moves the instance into Landed.
            if (landedVisuals) return;
            landedVisuals = true;
            phase = Phase.Landed;
            phaseAge = 0f;
            PlayCrossfade("FullBody, Override", "DiveKickLand", "Roll.playbackRate", ShippudenAnimator.ClipLength("Land"), 0.04f);
            // The server's copy gets here through Land or through the ground check, so clones are
            // summoned once per cast even for a remote caster.
            if (NetworkServer.active)
            {
                SummonFullSet();
            }
        }

        //Four clones on the diagonals around the landing spot, grounded, facing forward.
        private void SummonFullSet()
        {
            if (KuramaContent.Withdrawn(characterBody)) return;
            Vector3 foot = characterBody.footPosition;
            Vector3 forward = characterDirection ? characterDirection.forward : transform.forward;
            forward.y = 0f;
            // Uses world forward if the flattened facing is nearly zero.
            forward = forward.sqrMagnitude > 0.001f ? forward.normalized : Vector3.forward;
            // Called before the loop with the number of clones about to be summoned.
            ShadowClones.MakeRoom(characterBody, 4);
            for (int i = 0; i < 4; i++)
            {
                // Angles of 45°, 135°, 225° and 315° from facing, at 3 m out, give the four
                // diagonals.
                Vector3 offset = Quaternion.AngleAxis(45f + i * 90f, Vector3.up) * forward;
                Vector3 spot = ShadowClones.OnGround(foot + offset * 3f, 2f, 8f);
                // A failed summon ends the loop, so the remaining diagonals are skipped.
                if (!ShadowClones.Summon(characterBody, spot, Quaternion.LookRotation(forward), true)) break;
            }
        }

        public override void OnExit()
        {
            // Releases over 0.35 s, but only if this machine took the camera.
            if (camera) camera.Release(0.35f);
            camera = null;
            if (!landedVisuals) PlayCrossfade("FullBody, Override", "BufferEmpty", 0.15f);   //never landed: don't leave the fall clip holding the whole body
            if (isAuthority && characterMotor) characterMotor.moveDirection = Vector3.zero;   //never feed a direction into the next state
            base.OnExit();
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Order must match OnDeserialize: target, kicks, then emptySpot.
            writer.Write(target);
            writer.Write(kicks);
            writer.Write(emptySpot);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            target = reader.ReadGameObject();
            kicks = reader.ReadInt32();
            emptySpot = reader.ReadVector3();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            //The whole cast is uninterruptable until the landing.
            return phase == Phase.Landed ? InterruptPriority.Any : InterruptPriority.Death;
        }

        /// <summary>
        /// Declaration order matters, because FixedUpdate compares phase &lt; Phase.Rise.
        /// </summary>
        private enum Phase
        {
            Rush,
            Kicks,
            Rise,
            Fall,
            Landed
        }
    }

    //Holds the camera behind and over the shoulders, turning toward the target.
    public class RendanCamera : MonoBehaviour, ICameraStateProvider
    {
        private const float back = 3f;
        private const float up = 1.5f;
        private const float turnTime = 0.25f;

        /// <summary>
        /// A reflection handle on the rig's lerpCameraState field, looked up once. Release skips
        /// the write if the lookup found nothing.
        /// </summary>
        private static readonly FieldInfo lerpCameraState = typeof(RoR2.CameraRigController).GetField("lerpCameraState", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        private RoR2.CameraRigController rig;
        private GameObject body;
        private Vector3 position;
        private Quaternion from, to;
        /// <summary>
        /// fov is copied from the rig when the camera is taken, and age drives the turn from 'from'
        /// to 'to'.
        /// </summary>
        private float fov, age;

        public static RendanCamera Take(GameObject body, Vector3 look)
        {
            foreach (RoR2.CameraRigController camera in RoR2.CameraRigController.readOnlyInstancesList)
            {
                CharacterBody owner = camera && camera.viewer ? camera.viewer.GetCurrentBody() : null;
                // A rig qualifies only if its viewer's current body is this body, it targets that
                // body, and it has no override yet. On other machines none qualifies and Take
                // returns null.
                if (!owner || owner.gameObject != body || camera.target != body || camera.hasOverride) continue;
                RendanCamera taken = new GameObject("NarutoRendanCamera").AddComponent<RendanCamera>();
                taken.rig = camera; taken.body = body;
                RoR2.CameraState state = camera.currentCameraState;
                Vector3 flat = state.rotation * Vector3.back; flat.y = 0f;
                // The new spot is 3 m back along the camera's flattened rear direction and 1.5 m
                // up.
                taken.position = state.position + flat.normalized * back + Vector3.up * up;   //behind, over the shoulders
                Vector3 arm = taken.position - state.position;   //the wall check
                // A 0.3-radius sphere cast runs toward the new spot. A wall pulls the spot in to
                // 0.3 m short of the hit, never behind the start.
                if (Physics.SphereCast(state.position, 0.3f, arm.normalized, out RaycastHit wall, arm.magnitude, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                    taken.position = state.position + arm.normalized * Mathf.Max(0f, wall.distance - 0.3f);
                taken.from = state.rotation;
                taken.to = Quaternion.LookRotation(look - taken.position);
                taken.fov = state.fov;
                // Blends into the override over 0.15 s.
                camera.SetOverrideCam(taken, 0.15f);
                return taken;
            }
            return null;
        }

        public void Release(float blend)
        {
            //Let go facing where the camera actually looks, flattened; vertical pitch stays theirs.
            if (rig && rig.IsOverrideCam(this))
            {
                RoR2.CameraState live = rig.currentCameraState, released = live;
                Vector3 look = live.rotation * Vector3.forward; look.y = 0f;
                if (look.sqrMagnitude > 0.001f) released.rotation = Quaternion.LookRotation(look.normalized);
                // The flattened rotation is current while the override is cleared. Afterwards the
                // live state is written into lerpCameraState and restored as current.
                rig.currentCameraState = released;
                rig.SetOverrideCam(null, blend);
                lerpCameraState?.SetValue(rig, live);
                rig.currentCameraState = live;
            }
            rig = null;
            // The object is destroyed even when the rig has already moved on.
            Destroy(gameObject);
        }

        private void Update()
        {
            age += Time.deltaTime;
            // Destroys itself once the body it was built for is gone.
            if (!body) Destroy(gameObject);
        }

        public void GetCameraState(RoR2.CameraRigController cameraRigController, ref RoR2.CameraState cameraState)
        {
            cameraState.position = position;
            // SmoothStep eases the turn over turnTime. At age 0.125 s the blend is 0.5, halfway,
            // and from 0.25 s on it holds 'to'.
            cameraState.rotation = Quaternion.Slerp(from, to, Mathf.SmoothStep(0f, 1f, age / turnTime));
            cameraState.fov = fov;
        }

        /// <summary>
        /// Look input is ignored while the override holds; movement and the HUD stay enabled.
        /// </summary>
        public bool IsUserLookAllowed(RoR2.CameraRigController cameraRigController) => false;
        public bool IsUserControlAllowed(RoR2.CameraRigController cameraRigController) => true;
        public bool IsHudAllowed(RoR2.CameraRigController cameraRigController) => true;
    }
}
