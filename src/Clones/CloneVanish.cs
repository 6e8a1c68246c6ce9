/*
 * Entity states that drive a shadow clone's vanish, Rasengan dash, finisher and landing slam.
 * CloneVanish hides the model, stops the motor and destroys the object on the server after a short
 * delay. CloneRasengan forms an orb, dashes at 42 units per second toward its target and drills on
 * enemy contact, then bursts. It also bursts on a wall, on timeout or on reaching the target, and
 * afterwards either kills its master or returns to main. CloneFinisher makes one timed melee
 * strike, and CloneArrive forces a fall that ends in a ground blast. The setup fields are
 * serialized so remote copies of each state run with the same values.
 */
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Clones
{
    public class CloneVanish : EntityStates.BaseState
    {
        public static float destroyDelay = 0.1f;
        /// <summary>
        /// Keeps Destroy from being called again on later ticks before the object is actually gone.
        /// </summary>
        private bool destroyed;

        public override void OnEnter()
        {
            base.OnEnter();
            if (modelLocator && modelLocator.modelTransform) modelLocator.modelTransform.gameObject.SetActive(false);
            if (characterMotor) characterMotor.enabled = false;
            if (NetworkServer.active) ShadowClones.Puff(characterBody.corePosition, 1.2f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (NetworkServer.active && !destroyed && fixedAge >= destroyDelay)
            {
                destroyed = true;
                EntityStates.EntityState.Destroy(gameObject);
            }
        }

        /// <summary>
        /// Ranked above Death, so nothing can interrupt the vanish once it starts.
        /// </summary>
        public override EntityStates.InterruptPriority GetMinimumInterruptPriority() => EntityStates.InterruptPriority.Death + 2;
    }

    public class CloneRasengan : EntityStates.BaseState, IRasenganCast
    {
        private const float contactRadius = 1.4f;
        private const float recoverDuration = 0.35f;

        public Vector3 target;
        public float delay;
        public bool vanishAfter;
        public bool empowered;
        private Components.RasenganCast cast;
        private Vector3 direction;
        private bool charging, drilling, burst, vanished;
        private float drillAge;
        private int drillTicks;
        private Vector3 drillPoint;
        private float burstAge;
        private float chargeStart;

        /// <summary>
        /// Formation time grows with delay and shrinks with attack speed. For example, delay 0.1
        /// and attack speed 2 give 0.1 + 0.1 = 0.2 s, and the 0.1 floor caps the speed part at 2 s.
        /// </summary>
        private float formTime => delay + 0.2f / Mathf.Max(0.1f, attackSpeedStat);
        /// <summary>
        /// Full orb scale is 0.7, or 0.945 when empowered.
        /// </summary>
        private float OrbScale => 1.4f * (empowered ? 1.35f : 1f) * 0.5f;
        private int DrillTicks => empowered ? 4 : 2;
        /// <summary>
        /// Empowered drilling lasts 0.35 s in 4 ticks of 0.0875 s each, and normal drilling lasts
        /// 0.15 s in 2 ticks of 0.075 s each.
        /// </summary>
        private float DrillDuration => empowered ? recoverDuration : 0.15f;

        public override void OnEnter()
        {
            base.OnEnter();
            cast = Components.RasenganCast.Get(gameObject);
            cast.Begin(attackSpeedStat);
            if (isAuthority) SkillStates.SkillCancel.CancelCombo(gameObject);
            PlayCrossfade("FullBody, Override", "RasenganForm", "Roll.playbackRate", formTime, 0.05f);
            // Playback rate that stretches the form clip across formTime, so the empowered helper
            // clone finishes forming at the same moment.
            float formRate = ShippudenAnimator.ClipLength("RasenganForm") / Mathf.Max(0.05f, formTime);
            if (empowered)
                cast.helper = ScenicClone.Spawn(GetModelTransform(), "RasenganFormClone", 0f, formRate);
            Transform point = FindModelChild("RasenganPoint");
            GameObject orbPrefab = FourTails.KyuubiResidue.OrbPrefab(gameObject);
            if (point && orbPrefab)
            {
                cast.orb = UnityEngine.Object.Instantiate(orbPrefab, point);
                cast.orb.transform.localPosition = Vector3.zero;
                cast.orb.transform.localRotation = Quaternion.identity;
                // The orb starts at 30 % of full size, and Update grows it during formation.
                cast.orb.transform.localScale = Vector3.one * OrbScale * 0.3f;
                foreach (Light light in cast.orb.GetComponentsInChildren<Light>(true))
                {
                    light.range *= 0.5f;
                    light.intensity *= 0.5f;
                }
            }
            Face(target - characterBody.corePosition);
        }

        private void Face(Vector3 toward)
        {
            toward.y = 0f;
            if (characterDirection && toward.sqrMagnitude > 0.01f) characterDirection.forward = toward.normalized;
        }

        public override void Update()
        {
            base.Update();
            if (cast && cast.orb)
            {
                float grown = OrbScale;
                // Before the dash, the orb grows linearly from 30 % to full over formTime; once
                // charging, drilling or bursting it stays at full size.
                float scale = charging || drilling || burst ? grown : Mathf.Lerp(grown * 0.3f, grown, Mathf.Clamp01(fixedAge / Mathf.Max(0.05f, formTime)));
                cast.orb.transform.localScale = Vector3.one * scale;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The phases are checked in reverse order of occurrence (burst, drilling, forming,
            // then dashing), and each phase returns so only one runs per tick.
            if (burst)
            {
                burstAge += Time.fixedDeltaTime;
                if (burstAge >= recoverDuration)
                {
                    // A vanishing clone is ended by killing its master on the server, with the
                    // vanished flag preventing a second kill. Other clones are sent back to main
                    // by their authority.
                    if (vanishAfter && NetworkServer.active && !vanished && characterBody.master)
                    {
                        vanished = true;
                        characterBody.master.TrueKill();
                    }
                    else if (isAuthority && !vanishAfter)
                        outer.SetNextStateToMain();
                }
                return;
            }
            if (drilling)
            {
                Drill();
                return;
            }
            if (!charging)
            {
                if (characterMotor && isAuthority)
                {
                    characterMotor.moveDirection = Vector3.zero;
                    // While forming, the clone is held in place horizontally and its fall speed is
                    // capped at 3.
                    characterMotor.velocity = new Vector3(0f, Mathf.Max(characterMotor.velocity.y, -3f), 0f);
                }
                if (fixedAge >= formTime) StartCharge();
                return;
            }
            Face(direction);
            if (!isAuthority) return;
            if (characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                characterMotor.velocity = direction * 42f;
            }
            Vector3 point = characterBody.corePosition + direction * 1.1f;
            // The sweep covers one tick of dash travel plus a 0.5 margin, for example 42 × 0.02 +
            // 0.5 = 1.34 with a 0.02 s step, so a wall is seen before the clone passes into it.
            float sweep = 42f * Time.fixedDeltaTime + 0.5f;
            if (Physics.SphereCast(characterBody.corePosition, 0.45f, direction, out RaycastHit wall, sweep, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                // Walkable ground (normal.y above 0.7) met while grounded and not dashing downward
                // counts as a ramp to climb rather than a wall to burst on.
                bool rampUp = characterMotor && characterMotor.isGrounded && wall.normal.y > 0.7f && direction.y >= -0.05f;
                if (!rampUp) { Burst(wall.point); return; }
            }
            // Enemy contact takes precedence and starts a drill. Without contact the dash bursts
            // once maxChargeTime has passed or the clone is within 1 unit of its target.
            if (SkillStates.RasenganBlast.TouchesEnemy(gameObject, GetTeam(), point, contactRadius))
                StartDrill(point);
            else if (fixedAge - chargeStart >= maxChargeTime || (target - characterBody.corePosition).sqrMagnitude < 1f)
                Burst(point);
        }

        /// <summary>
        /// 18 units of travel at 42 units per second, about 0.43 s.
        /// </summary>
        private float maxChargeTime => 18f / 42f;

        private void StartDrill(Vector3 point)
        {
            drilling = true;
            drillPoint = point;
            if (characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                characterMotor.velocity = Vector3.zero;
            }
            // The hit clip is given four times the drill duration, so it is still playing when
            // Burst switches to the miss clip.
            PlayCrossfade("FullBody, Override", "RasenganHit", "Roll.playbackRate", DrillDuration * 4f, 0.03f);
        }

        private void Drill()
        {
            drillAge += Time.fixedDeltaTime;
            if (characterMotor && isAuthority)
            {
                characterMotor.moveDirection = Vector3.zero;
                characterMotor.velocity = Vector3.zero;
            }
            float tick = DrillDuration / DrillTicks;
            // The first tick fires on the first drill step, because its threshold is 0. The loop
            // catches up on several ticks if a long step skips thresholds, and the last tick lands
            // before DrillDuration ends.
            while (drillTicks < DrillTicks && drillAge >= tick * drillTicks)
            {
                drillTicks++;
                if (isAuthority)
                    SkillStates.RasenganBlast.Drill(gameObject, GetTeam(), damageStat * 0.75f, RollCrit(), drillPoint, empowered ? 1f : 0.6f, 0.5f);
            }
            if (drillAge >= DrillDuration)
            {
                drilling = false;
                Burst(drillPoint);
            }
        }

        private void StartCharge()
        {
            charging = true;
            chargeStart = fixedAge;
            cast.DismissHelper(true);
            direction = target - characterBody.corePosition;
            // Falls back to the facing direction when the target sits on the clone's own core
            // position.
            if (direction.sqrMagnitude < 0.01f) direction = characterDirection ? characterDirection.forward : transform.forward;
            direction.Normalize();
            // A grounded clone aiming downward is flattened to horizontal so it does not dash
            // straight into the floor.
            if (isGrounded && direction.y < 0f)
            {
                direction.y = 0f;
                direction = direction.sqrMagnitude > 0.001f ? direction.normalized : transform.forward;
            }
            // Upward dashes are ungrounded first so ground snapping does not pin the clone.
            if (characterMotor && isAuthority && direction.y > 0.1f)
                characterMotor.Motor.ForceUnground(0.1f);
            // Flight handling is started for any upward or airborne dash.
            if (direction.y > 0.1f || !isGrounded)
                Components.LaunchFlight.Begin(characterBody, true);
            PlayCrossfade("FullBody, Override", "RasenganDash", 0.05f);
            Components.ModelTilt.Set(gameObject, Components.ModelTilt.PitchOf(direction));
            RoR2.Util.PlaySound(ShippudenSounds.rasenganDash, gameObject);
        }

        private void Burst(Vector3 position)
        {
            burst = true;
            if (characterMotor)
            {
                // Keeps 10 % of the dash speed so the clone drifts briefly instead of stopping
                // dead.
                characterMotor.velocity *= 0.1f;
            }
            PlayCrossfade("FullBody, Override", "RasenganMiss", "Roll.playbackRate", 0.7f, 0.04f);
            if (isAuthority)
            {
                // The empowered blast uses 4.5 × damageStat and larger following arguments,
                // against 2.5 × for the normal blast, and only the authority fires it.
                if (empowered)
                    SkillStates.RasenganBlast.Fire(gameObject, GetTeam(), damageStat * 4.5f, RollCrit(), position, 5.5f, 1f, 300f);
                else
                    SkillStates.RasenganBlast.Fire(gameObject, GetTeam(), damageStat * 2.5f, RollCrit(), position, 3.5f, 0.7f, 300f);
            }
            cast.Clear();
            Components.ModelTilt.Set(gameObject, 0f);
        }

        public override void OnExit()
        {
            // After a burst the miss clip is left to play out instead of being cut to the empty
            // layer.
            if (!burst) PlayCrossfade("FullBody, Override", "BufferEmpty", 0.2f);
            if (characterMotor && isAuthority) characterMotor.moveDirection = Vector3.zero;
            Components.ModelTilt.Set(gameObject, 0f);
            if (cast) cast.Clear();
            base.OnExit();
        }

        /// <summary>
        /// A vanishing clone can only be interrupted at Death priority. Other clones resist all but
        /// priority skills until the burst, and any state may interrupt them afterwards.
        /// </summary>
        public override EntityStates.InterruptPriority GetMinimumInterruptPriority() =>
            vanishAfter ? EntityStates.InterruptPriority.Death :
            !burst ? EntityStates.InterruptPriority.PrioritySkill : EntityStates.InterruptPriority.Any;

        /// <summary>
        /// The write order must match OnDeserialize exactly, or remote copies read the wrong
        /// fields.
        /// </summary>
        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(target);
            writer.Write(delay);
            writer.Write(vanishAfter);
            writer.Write(empowered);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            target = reader.ReadVector3();
            delay = reader.ReadSingle();
            vanishAfter = reader.ReadBoolean();
            empowered = reader.ReadBoolean();
        }
    }

    public class CloneFinisher : EntityStates.BaseState
    {
        /// <summary>
        /// The strike lands at 45 % of the duration. At attack speed 1 the duration is 0.8 s, so
        /// the hit comes at 0.36 s.
        /// </summary>
        private const float hitShare = 0.45f;

        public Vector3 target;
        private float duration;
        private bool struck;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = 0.8f / Mathf.Max(0.1f, attackSpeedStat);
            Vector3 toward = target - characterBody.corePosition;
            toward.y = 0f;
            if (characterDirection && toward.sqrMagnitude > 0.01f) characterDirection.forward = toward.normalized;
            PlayCrossfade("FullBody, Override", "CloneFinisher", "Roll.playbackRate", duration, 0.05f);
            Util.PlaySound(ShippudenSounds.comboSwing, gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (characterMotor && isAuthority) characterMotor.moveDirection = Vector3.zero;
            // The struck flag is set on every side, so Strike runs once, though only the authority
            // builds and fires the attack.
            if (!struck && fixedAge >= duration * hitShare)
                Strike();
            if (isAuthority && fixedAge >= duration)
                outer.SetNextStateToMain();
        }

        private void Strike()
        {
            struck = true;
            if (!isAuthority) return;
            Vector3 direction = characterDirection ? characterDirection.forward : transform.forward;
            // The force vector is mostly upward, (forward × 0.3 + up) normalized and scaled to
            // 1600, so hit enemies are launched rather than pushed.
            OverlapAttack attack = new OverlapAttack
            {
                damageType = DamageTypeCombo.GenericPrimary,
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                damage = 3f * damageStat,
                procCoefficient = 1f,
                hitEffectPrefab = ShippudenAssets.hitSparkEffect,
                forceVector = (direction * 0.3f + Vector3.up).normalized * 1600f,
                pushAwayForce = 0f,
                hitBoxGroup = FindHitBoxGroup("UzumakiWideGroup"),
                isCrit = RollCrit(),
                impactSound = ShippudenAssets.comboFinisherHitSoundEvent.index
            };
            // The camera shake plays only when the attack reports that it hit something.
            if (attack.Fire())
                ShakeEmitter.CreateSimpleShakeEmitter(characterBody.corePosition, new Wave { amplitude = 1.2f, frequency = 25f }, 0.2f, 15f, true);
        }

        public override void OnExit()
        {
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.15f);
            base.OnExit();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority() => EntityStates.InterruptPriority.Skill;

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(target);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            target = reader.ReadVector3();
        }
    }

    public class CloneArrive : EntityStates.BaseState
    {
        private const float fallSpeed = 26f;
        private const float landRecover = 0.35f;
        private const float clipDuration = 0.75f;

        /// <summary>
        /// Longest fall in seconds before landing is forced, even without ground contact.
        /// </summary>
        private const float maxFall = 1.6f;
        private bool landed;
        private float landedAge;

        public override void OnEnter()
        {
            base.OnEnter();
            // Fall-damage immunity lasts for the whole state and is removed in OnExit.
            characterBody.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;
            PlayCrossfade("FullBody, Override", "CloneArrive", "Roll.playbackRate", clipDuration, 0.02f);
            if (isAuthority && characterMotor)
            {
                characterMotor.Motor.ForceUnground(0.1f);
                // The clone is ungrounded first so the downward velocity takes effect instead of
                // being absorbed by ground snapping.
                characterMotor.velocity = Vector3.down * fallSpeed;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (landed)
            {
                landedAge += Time.fixedDeltaTime;
                if (isAuthority && landedAge >= landRecover)
                    outer.SetNextStateToMain();
                return;
            }
            if (!isAuthority) return;
            if (characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                Vector3 velocity = characterMotor.velocity;
                // The clone keeps falling at no less than 26 units per second, and any horizontal
                // motion is removed each tick.
                velocity.y = Mathf.Min(velocity.y, -fallSpeed);
                characterMotor.velocity = new Vector3(0f, velocity.y, 0f);
            }
            // The 0.08 s grace lets the ungrounding take effect before isGrounded is trusted. The
            // maxFall limit ends the fall even if ground is never detected.
            if (fixedAge > 0.08f && (isGrounded || fixedAge >= maxFall))
                Land();
        }

        private void Land()
        {
            // Land is reached only on the authority, since the falling branch returns early
            // elsewhere. Non-authority copies therefore never switch into the landed branch.
            landed = true;
            Vector3 point = characterBody.footPosition;
            // Blast of 2 × damageStat in radius 3 at the feet, with no falloff, and the clone
            // itself is excluded from the hit.
            new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = point,
                radius = 3f,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = 2f * damageStat,
                baseForce = 400f,
                bonusForce = Vector3.up * 200f,
                crit = RollCrit(),
                damageType = DamageTypeCombo.GenericSpecial,
                procCoefficient = 1f
            }.Fire();
            if (ShippudenAssets.impactEffect)
                EffectManager.SpawnEffect(ShippudenAssets.impactEffect, new EffectData { origin = point, scale = 3f }, true);
            if (ShippudenAssets.comboHitSoundEvent)
                EffectManager.SimpleSoundEffect(ShippudenAssets.comboHitSoundEvent.index, point, true);
        }

        public override void OnExit()
        {
            characterBody.bodyFlags &= ~CharacterBody.BodyFlags.IgnoreFallDamage;
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.15f);
            base.OnExit();
        }

        /// <summary>
        /// The clone cannot be interrupted while falling, short of Death priority, and becomes
        /// interruptible by skills once landed.
        /// </summary>
        public override EntityStates.InterruptPriority GetMinimumInterruptPriority() => landed ? EntityStates.InterruptPriority.Skill : EntityStates.InterruptPriority.Death;
    }
}
