using EntityStates;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using RoR2;
using RoR2.Audio;
using RoR2.Skills;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates
{
    /// <summary>Flies the body along the aim with a spinning Fuma hull that hits repeatedly.</summary>
    public class FumaShuriken : BaseSkillState
    {
        /// <summary>Seconds the hull takes to grow to full size; also the unground time at launch.</summary>
        private const float growTime = 0.1f;

        /// <summary>Degrees per second the travel course may yaw toward the aim.</summary>
        private const float turnRate = 540f;
        /// <summary>Earliest a jump or utility press ends the travel.</summary>
        private const float minimumAge = 0.15f;

        /// <summary>Looping flight sound.</summary>
        private const string flightLoop = "Play_huntress_m2_flight_loop";
        // Stops the flight loop.
        private const string flightLoopStop = "Stop_huntress_m2_flight_loop";

        /// <summary>Course speed.</summary>
        private const float FlightSpeed = 30f;
        /// <summary>Longest the flight lasts.</summary>
        private const float arcDuration = 1.6f;
        /// <summary>Share of the course velocity kept on exit.</summary>
        private const float ExitMomentum = 0.4f;
        /// <summary>Pitch of the hull relative to the course.</summary>
        private const float SwirlTilt = -12f;
        /// <summary>Starting fraction of the hull's full size.</summary>
        private const float SwirlScale = 0.3f;

        /// <summary>Course velocity, yawed toward the aim each fixed frame.</summary>
        private Vector3 velocity;
        /// <summary>The Fuma hull following the body and growing to full size.</summary>
        private GameObject shuriken;
        /// <summary>The Spin child, turned about its own axis.</summary>
        private Transform spin;
        /// <summary>The hull hitbox attack fired for the whole course.</summary>
        private OverlapAttack attack;
        /// <summary>Repeat gate on hull contacts.</summary>
        private float nextReset;
        /// <summary>Keeps the exit work from running twice.</summary>
        private bool exited;

        // Camera override for the flight.
        private CameraTargetParams.CameraParamsOverrideHandle cameraHandle;
        /// <summary>Whether the override request was accepted.</summary>
        private bool cameraOverridden;

        public override void OnEnter()
        {
            base.OnEnter();

            if (isAuthority)
            {
                SkillCancel.CancelCombo(gameObject);
                // Launch speed is FlightSpeed, so the course speed stays the same after the first
                // turn.
                velocity = GetAimRay().direction.normalized * FlightSpeed;
                if (characterMotor)
                {
                    // Unground lasts growTime (0.1 s), so the motor does not snap to the floor on
                    // launch.
                    characterMotor.Motor.ForceUnground(growTime);
                }
                attack = new OverlapAttack
                {
                    damageType = DamageTypeCombo.GenericUtility,
                    attacker = gameObject,
                    inflictor = gameObject,
                    teamIndex = GetTeam(),
                    damage = 2.5f * damageStat,
                    procCoefficient = 1f,
                    hitEffectPrefab = ShippudenAssets.hitSparkEffect,
                    pushAwayForce = 400f,
                    hitBoxGroup = FindHitBoxGroup("FumaGroup"),
                    isCrit = RollCrit(),
                    impactSound = ShippudenAssets.fumaHitSoundEvent ? ShippudenAssets.fumaHitSoundEvent.index : NetworkSoundEventIndex.Invalid,
                };
                // Pulled back behind the body for the whole flight.
                if (cameraTargetParams && cameraTargetParams.cameraParams)
                {
                    CharacterCameraParamsData cameraData = cameraTargetParams.cameraParams.data;
                    cameraData.idealLocalCameraPos = new Vector3(0f, 0f, -12f);
                    cameraHandle = cameraTargetParams.AddParamsOverride(
                        new CameraTargetParams.CameraParamsOverrideRequest { cameraParamsData = cameraData, priority = 0.6f },
                        0.2f
                    );
                    cameraOverridden = true;
                }
            }

            if (NetworkServer.active)
            {
                // Invincibility is granted for 2.1 s, longer than arcDuration. OnExit shortens it
                // to 0.25 s.
                characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, 2.1f);
            }
            // Runs on every peer, not only the authority.
            LaunchFlight.Begin(characterBody, true);

            Puff();
            Util.PlaySound(ShippudenSounds.fumaThrow, gameObject);
            Util.PlaySound(flightLoop, gameObject);
            StormVoice.Say(gameObject, NarutoVoiceLines.Fuma, 0.7f, false);

            Transform modelTransform = GetModelTransform();
            if (modelTransform && modelTransform.TryGetComponent<ChildLocator>(out ChildLocator locator) == true)
            {
                // Hide the dressed renderers for the flight and restore them on exit.
                foreach (string key in hiddenRenderers)
                {
                    Transform hide = locator.FindChild(key);
                    // Only renderers that were active get hidden and recorded, so OnExit
                    // re-enables exactly those.
                    if (hide && hide.gameObject.activeSelf)
                    {
                        hide.gameObject.SetActive(false);
                        hidden.Add(hide.gameObject);
                    }
                }
            }

            if (ShippudenAssets.fumaShurikenPrefab)
            {
                shuriken = UnityEngine.Object.Instantiate(ShippudenAssets.fumaShurikenPrefab, characterBody.corePosition, Quaternion.identity);
                spin = shuriken.transform.Find("Spin");
                // The starting scale is written as 0.3 here, while Update grows the hull from
                // SwirlScale times 1.4.
                shuriken.transform.localScale = Vector3.one * 0.3f;
            }
        }

        public override void Update()
        {
            base.Update();
            if (!shuriken)
            {
                return;
            }
            // Relative to the actual course, not the launch line.
            Vector3 forward = characterMotor ? characterMotor.velocity : velocity;
            if (forward.sqrMagnitude < 0.01f)
            {
                forward = characterDirection ? characterDirection.forward : transform.forward;
            }
            forward.Normalize();
            Vector3 side = Vector3.Cross(Vector3.up, forward);
            // When the course is nearly vertical, the cross product with up collapses, so the side
            // axis falls back to the facing direction or world right.
            if (side.sqrMagnitude < 0.01f) // pointing straight up or down
            {
                side = characterDirection ? Vector3.Cross(Vector3.up, characterDirection.forward) : Vector3.right;
            }
            Vector3 up = Vector3.Cross(forward, side.normalized);
            shuriken.transform.SetPositionAndRotation(
                characterBody.corePosition,
                Quaternion.LookRotation(forward, up) * Quaternion.Euler(SwirlTilt, 0f, 0f)
            );
            // The hull grows from 0.3 to 1.0 of 1.4 over growTime. At age 0.05 s that is 0.65 ×
            // 1.4, which is 0.91.
            shuriken.transform.localScale = Vector3.one * 1.4f * Mathf.Lerp(SwirlScale, 1f, Mathf.Clamp01(base.age / growTime));
            if (spin)
            {
                spin.Rotate(0f, 900f * Time.deltaTime, 0f, Space.Self);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (characterDirection)
            {
                // The authority faces its own course. Other peers face the replicated motor
                // velocity, flattened to yaw.
                Vector3 heading = isAuthority ? velocity : (characterMotor ? characterMotor.velocity : Vector3.zero);
                heading.y = 0f;
                if (heading.sqrMagnitude > 0.01f)
                {
                    characterDirection.forward = heading.normalized;
                }
            }

            if (!isAuthority)
            {
                return;
            }

            Vector3 aim = GetAimRay().direction.normalized * FlightSpeed;
            // The turn is capped at 540°/s, so about 10.8° in one 0.02 s step, and the magnitude
            // stays at FlightSpeed.
            velocity = Vector3.RotateTowards(velocity, aim, turnRate * Mathf.Deg2Rad * Time.fixedDeltaTime, FlightSpeed);
            if (characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                characterMotor.velocity = velocity;
            }
            // The hull hitbox hits again every 0.4s.
            if (attack != null)
            {
                if (base.fixedAge >= nextReset)
                {
                    // Clearing the ignore list lets the same enemy be hit again at most every 0.4
                    // s. Fire runs every frame between resets.
                    nextReset = base.fixedAge + 0.4f;
                    attack.ResetIgnoredHealthComponents();
                }
                attack.Fire();
            }

            // A jump or utility press ends the flight early.
            if (fixedAge >= minimumAge && (inputBank && (inputBank.jump.justPressed || inputBank.skill3.justPressed) || fixedAge >= arcDuration))
            {
                outer.SetNextStateToMain();
            }
        }

        private void Puff()
        {
            if (ShippudenAssets.clonePuffEffect)
            {
                EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect, new EffectData { origin = characterBody.corePosition, scale = 1.3f, genericBool = true }, false);
            }
        }

        public override void OnExit()
        {
            // The guard keeps the restore and cleanup work from running twice.
            if (!exited)
            {
                exited = true;
                Util.PlaySound(flightLoopStop, gameObject);
                if (cameraOverridden && cameraTargetParams)
                {
                    cameraTargetParams.RemoveParamsOverride(cameraHandle, 0.4f);
                }
                foreach (GameObject shown in hidden)
                {
                    if (shown)
                    {
                        shown.SetActive(true);
                    }
                }
                hidden.Clear();
                if (shuriken)
                {
                    UnityEngine.Object.Destroy(shuriken);
                }
                if (NetworkServer.active && characterBody)
                {
                    // Clears the long in-flight invincibility and leaves a 0.25 s window after
                    // landing.
                    characterBody.ClearTimedBuffs(RoR2Content.Buffs.HiddenInvincibility);
                    characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, 0.25f);
                }
                Puff();
                base.PlayCrossfade("FullBody, Override", "HengeOut", "Roll.playbackRate", 0.35f, 0.02f);

                if (isAuthority && characterMotor)
                {
                    characterMotor.moveDirection = Vector3.zero;
                    // Keeps 40% of the course velocity, so a 30 m/s flight exits at 12 m/s.
                    characterMotor.velocity = velocity * ExitMomentum;
                }
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // The course velocity is synced so non-authority peers can turn the body to face it.
            writer.Write(velocity);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            velocity = reader.ReadVector3();
        }

        private readonly List<GameObject> hidden = new List<GameObject>();
        /// <summary>The dressed renderers hidden during the flight.</summary>
        private static readonly string[] hiddenRenderers = ShippudenSkins.all;
    }
}
