/*
 * Drives a small ball dash attack as a chain of entity states. LinkMiniForm holds the caster still
 * while a ball grows in hand. LinkMiniDash then flies along the aim until it touches terrain,
 * finds an enemy or runs out of time, and LinkMiniStrike spawns the damage zone at that point;
 * after an enemy hit, LinkMiniRecoil throws the caster back. Direction, victim and contact point
 * pass forward through public fields and are serialized, so non-authority copies play the same
 * motion. LinkMiniHeld keeps the ball on the leading hand, and LinkMiniBall is a separate quick
 * projectile throw.
 */
using EntityStates;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Boss;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode
{
    /// <summary>
    /// Windup before the dash. Its length shrinks with attack speed, and it hands over to
    /// LinkMiniDash once formTime has passed.
    /// </summary>
    public class LinkMiniForm : BaseSkillState, IFormState
    {
        GameObject ball;
        float formTime;

        public override void OnEnter()
        {
            base.OnEnter();
            // Attack speed counts at half strength before dividing: at attack speed 3 the divisor
            // is 2 and the windup halves, while any attack speed of 1 or less leaves
            // miniFormDuration unchanged.
            formTime = LinkStaticValues.miniFormDuration / Mathf.Max(1f, attackSpeedStat * 0.5f + 0.5f);
            if (isAuthority)
            {
                var weapon = EntityStateMachine.FindByCustomName(gameObject, "Weapon");
                // While the Weapon machine is busy with the head guard or bijuu states, the spent
                // secondary stock is given back and the state ends before any ball exists, so
                // OnExit finds no ball to destroy.
                if (weapon && (weapon.state is LinkHeadGuard || weapon.state is LinkBijuuCharge || weapon.state is LinkBijuuFire))
                {
                    if (skillLocator && skillLocator.secondary) skillLocator.secondary.AddOneStock();
                    outer.SetNextStateToMain();
                    return;
                }
                SkillCancel.CancelCombo(gameObject);
            }
            // The windup clip is stretched over 1.6 times formTime, so it is still playing when
            // the dash crossfades in.
            PlayCrossfade("FullBody, Override", "LinkMiniForm", "Roll.playbackRate", formTime * 1.6f, 0.05f);
            Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);
            Util.PlaySound(KuramaSounds.orbThrow, gameObject);
            // The ball starts at 40% scale, and Update grows it to full size.
            ball = LinkMiniHeld.Hold(this, 0.4f);
            StartAimMode(1f, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Every copy keeps facing the aim each tick, so the dash starts from the current aim.
            StartAimMode(0.5f, false);
            if (characterDirection) characterDirection.moveVector = GetAimRay().direction;
            if (!isAuthority) return;
            if (characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                // In the air, the fall speed is capped at 3 units per second downward, which holds
                // the caster nearly still while charging.
                if (!characterMotor.isGrounded)
                {
                    var velocity = characterMotor.velocity;
                    velocity.y = Mathf.Max(velocity.y, -3f);
                    characterMotor.velocity = velocity;
                }
            }
            if (fixedAge >= formTime) outer.SetNextState(new LinkMiniDash());
        }

        public override void Update()
        {
            base.Update();
            // Scale rises linearly from 0.4 to 1 over formTime. The 0.01 floor keeps the division
            // finite if formTime is tiny.
            LinkMiniHeld.Follow(this, ball, Mathf.Lerp(0.4f, 1f, Mathf.Clamp01(age / Mathf.Max(0.01f, formTime))));
        }

        public override void OnExit()
        {
            // The ball belongs to this state. The dash creates its own, so this one has to go
            // here.
            if (ball) Destroy(ball);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.PrioritySkill; }
    }

    /// <summary>
    /// Fixed-speed flight along the aim. Each authority tick checks terrain first, then enemies,
    /// then the time limit, and the first match hands over to LinkMiniStrike.
    /// </summary>
    public class LinkMiniDash : BaseSkillState, IFormState
    {
        const float speed = 42f;
        const float liftOff = 0.1f;
        Vector3 direction;
        bool fromAir;
        /// <summary>
        /// Set by Strike, so any ticks before the switch stop steering and cannot strike a second
        /// time.
        /// </summary>
        bool struck;
        GameObject ball;

        public override void OnEnter()
        {
            base.OnEnter();
            if (isAuthority)
            {
                direction = GetAimRay().direction.normalized;
                fromAir = !isGrounded;
                // When grounded, a downward aim is flattened so the dash skims the ground. Aiming
                // straight down leaves nothing horizontal, so the facing direction is used
                // instead.
                if (!fromAir && direction.y < 0f)
                {
                    direction.y = 0f;
                    direction = direction.sqrMagnitude > 0.001f ? direction.normalized : characterDirection ? characterDirection.forward : transform.forward;
                }
                // Only a climb steeper than liftOff unsticks the caster from the ground; shallower
                // aims stay grounded.
                if (characterMotor && direction.y > liftOff) characterMotor.Motor.ForceUnground(0.1f);
            }
            // Runs on every copy. Non-authority copies use the direction and fromAir they received
            // through OnDeserialize.
            if (fromAir || direction.y > liftOff) LaunchFlight.Begin(characterBody, true);
            PlayCrossfade("FullBody, Override", "LinkMiniDash", 0.05f);
            Util.PlaySound(ShippudenSounds.rasenganDash, gameObject);
            StormVoice.SayInTurn(gameObject, NarutoVoiceLines.LinkMini, "rasengan", true);
            ModelTilt.Set(gameObject, ModelTilt.PitchOf(direction));
            ball = LinkMiniHeld.Hold(this, 1f);
        }

        public override void Update()
        {
            base.Update();
            LinkMiniHeld.Follow(this, ball, 1f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (characterDirection)
            {
                var face = direction;
                face.y = 0f;
                if (face.sqrMagnitude > 0.01f) characterDirection.forward = face.normalized;
            }
            // Once struck, and on non-authority copies, only the facing is updated.
            if (!isAuthority || struck) return;
            if (characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                // Velocity is overwritten every tick, so gravity and input never bend the path.
                characterMotor.velocity = direction * speed;
            }
            var ahead = characterBody.corePosition + direction * LinkStaticValues.miniThrustReach;
            // The ball is tried first as the contact point because it rides on the hand; ahead is
            // used when the ball is gone.
            var tip = ball ? ball.transform.position : ahead;
            Vector3 surface;
            // A terrain hit ends the dash at the surface, even if an enemy is also within reach.
            if (TouchesWorld(out surface)) { Strike(surface, false, null); return; }
            var victim = Victim(tip) ?? Victim(ahead);
            // An enemy hit strikes at the ahead point, not at the ball, and records the victim for
            // the zone.
            if (victim != null) { Strike(ahead, true, victim); return; }
            // The time limit is 20/56 s, about 0.357 s or roughly 15 units at speed 42. Reaching
            // it strikes in the open with no victim.
            if (fixedAge >= 20f / 56f) Strike(ahead, false, null);
        }

        /// <summary>
        /// Returns the object of the nearest living target whose hurtbox overlaps a
        /// miniContactRadius sphere at point, measured to the body core when there is one. It skips
        /// itself and any target FriendlyFireManager rejects, and returns null when nothing
        /// qualifies.
        /// </summary>
        GameObject Victim(Vector3 point)
        {
            GameObject best = null;
            float bestDistance = float.MaxValue;
            var team = GetTeam();
            foreach (var collider in Physics.OverlapSphere(point, LinkStaticValues.miniContactRadius, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
            {
                var hurtBox = collider.GetComponent<HurtBox>();
                if (!hurtBox || !hurtBox.healthComponent || !hurtBox.healthComponent.alive) continue;
                if (hurtBox.healthComponent.gameObject == gameObject) continue;
                if (!FriendlyFireManager.ShouldDirectHitProceed(hurtBox.healthComponent, team)) continue;
                var body = hurtBox.healthComponent.body;
                float distance = ((body ? body.corePosition : collider.transform.position) - point).sqrMagnitude;
                if (distance < bestDistance) { bestDistance = distance; best = hurtBox.healthComponent.gameObject; }
            }
            return best;
        }

        bool TouchesWorld(out Vector3 point)
        {
            // Looks one tick of travel ahead plus half a unit: at a 0.02 s tick, that is 42 × 0.02
            // + 0.5 = 1.34 units.
            float reach = speed * Time.fixedDeltaTime + 0.5f;
            // While grounded, a hit only counts on steep surfaces (normal.y of 0.7 or less,
            // roughly 45 degrees and up) or while heading downward, so the floor being slid over
            // does not end the dash.
            if (Physics.SphereCast(characterBody.corePosition, 0.5f, direction, out RaycastHit hit, reach, LayerIndex.world.mask, QueryTriggerInteraction.Ignore)
                && (!characterMotor || !characterMotor.isGrounded || hit.normal.y <= 0.7f || direction.y < -0.05f))
            {
                point = hit.point;
                return true;
            }
            point = default(Vector3);
            return false;
        }

        void Strike(Vector3 point, bool onEnemy, GameObject victim)
        {
            struck = true;
            // Velocity drops to a tenth, so the caster does not carry full dash speed into the
            // strike.
            if (characterMotor) characterMotor.velocity *= 0.1f;
            outer.SetNextState(new LinkMiniStrike { point = point, onEnemy = onEnemy, victim = victim, direction = direction });
        }

        public override void OnExit()
        {
            if (ball) Destroy(ball);
            ModelTilt.Set(gameObject, 0f);
            base.OnExit();
        }

        /// <summary>
        /// Death priority, so no skill can cut the dash short.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.Death; }

        /// <summary>
        /// direction and fromAir are sent so remote copies tilt, face and start flight exactly as
        /// the authority does.
        /// </summary>
        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(direction);
            writer.Write(fromAir);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            direction = reader.ReadVector3();
            fromAir = reader.ReadBoolean();
        }
    }

    /// <summary>
    /// point, onEnemy, victim and direction are filled in by LinkMiniDash.Strike before entry.
    /// </summary>
    public class LinkMiniStrike : BaseState, IFormState
    {
        public Vector3 point;
        public bool onEnemy;
        public GameObject victim;
        public Vector3 direction;
        bool frozen;
        float playbackRate;

        public override void OnEnter()
        {
            base.OnEnter();
            PlayCrossfade("FullBody, Override", "LinkMiniStrike", "Roll.playbackRate", 0.924f, 0.04f);
            var animator = GetModelAnimator();
            // On an enemy hit, zeroing the playback rate freezes the animation as a brief
            // hit-stop. Unfreeze restores the saved rate after miniStrikeFreeze.
            if (animator && onEnemy)
            {
                playbackRate = animator.GetFloat("Roll.playbackRate");
                animator.SetFloat("Roll.playbackRate", 0f);
                frozen = true;
            }
            // Only the server creates the damage zone, and it passes the victim only for enemy
            // hits.
            if (NetworkServer.active) LinkMiniZone.Spawn(gameObject, GetTeam(), point, damageStat * LinkStaticValues.miniDamageCoefficient, RollCrit(), onEnemy ? victim : null, direction);
            if (isAuthority && characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                characterMotor.velocity *= 0.1f;
            }
            ShakeEmitter.CreateSimpleShakeEmitter(point, new Wave { amplitude = 1.5f, frequency = 30f, cycleOffset = 0f }, 0.25f, 20f, true);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (frozen && fixedAge >= LinkStaticValues.miniStrikeFreeze) Unfreeze();
            if (isAuthority && characterMotor) characterMotor.moveDirection = Vector3.zero;
            // Enemy hits move to LinkMiniRecoil at miniRecoilStart. Misses return to main after
            // miniStrikeDuration.
            if (isAuthority && onEnemy && fixedAge >= LinkStaticValues.miniRecoilStart)
            {
                outer.SetNextState(new LinkMiniRecoil { direction = direction });
                return;
            }
            if (isAuthority && fixedAge >= LinkStaticValues.miniStrikeDuration) outer.SetNextStateToMain();
        }

        void Unfreeze()
        {
            frozen = false;
            var animator = GetModelAnimator();
            if (animator) animator.SetFloat("Roll.playbackRate", playbackRate);
        }

        public override void OnExit()
        {
            // Restores the saved rate if the state ends while still frozen, so the animator is not
            // left stopped.
            if (frozen) Unfreeze();
            // Skipped when moving to recoil, so the layer does not fade to empty just before the
            // recoil clip starts.
            if (!(outer.nextState is LinkMiniRecoil)) PlayCrossfade("FullBody, Override", "BufferEmpty", 0.25f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // An enemy hit cannot be interrupted until it hands over to recoil. A miss is locked
            // against other skills for 0.252 s, and after that anything may cut in.
            if (onEnemy) return InterruptPriority.Death;
            return fixedAge < 0.252f ? InterruptPriority.PrioritySkill : InterruptPriority.Any;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(point);
            writer.Write(onEnemy);
            writer.Write(victim);
            writer.Write(direction);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            point = reader.ReadVector3();
            onEnemy = reader.ReadBoolean();
            victim = reader.ReadGameObject();
            direction = reader.ReadVector3();
        }
    }

    /// <summary>
    /// Knockback after an enemy hit: the caster is thrown back and up while still facing the dash
    /// direction.
    /// </summary>
    public class LinkMiniRecoil : BaseState, IFormState
    {
        public Vector3 direction;

        public override void OnEnter()
        {
            base.OnEnter();
            PlayCrossfade("FullBody, Override", "LinkMiniRecoil", "Roll.playbackRate", LinkStaticValues.miniRecoilDuration, 0.05f);
            if (characterDirection)
            {
                var face = direction;
                face.y = 0f;
                if (face.sqrMagnitude > 0.01f) characterDirection.forward = face.normalized;
            }
            if (isAuthority && characterMotor)
            {
                var back = -direction;
                back.y = 0f;
                // back is the horizontal reverse of the dash; for a vertical dash it falls back to
                // the reverse of the facing. Ungrounding first lets the upward speed take effect.
                back = back.sqrMagnitude > 0.01f ? back.normalized : -(characterDirection ? characterDirection.forward : transform.forward);
                characterMotor.Motor.ForceUnground(0.1f);
                characterMotor.velocity = back * LinkStaticValues.miniRecoilSpeed + Vector3.up * LinkStaticValues.miniRecoilUp;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (characterDirection)
            {
                var face = direction;
                face.y = 0f;
                if (face.sqrMagnitude > 0.01f) characterDirection.forward = face.normalized;
            }
            if (!isAuthority) return;
            if (characterMotor) characterMotor.moveDirection = Vector3.zero;
            // Ends at miniRecoilDuration, or on landing once 0.35 s have passed, so the ground it
            // launches from cannot end it at once.
            if (fixedAge >= LinkStaticValues.miniRecoilDuration || fixedAge > 0.35f && characterMotor && characterMotor.isGrounded) outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.2f);
            base.OnExit();
        }

        /// <summary>
        /// Other skills are blocked for 11/40 s, which is 0.275 s.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() { return fixedAge < 11f / 40f ? InterruptPriority.PrioritySkill : InterruptPriority.Any; }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(direction);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            direction = reader.ReadVector3();
        }
    }

    /// <summary>
    /// Positions the hand-held ball shared by LinkMiniForm and LinkMiniDash.
    /// </summary>
    static class LinkMiniHeld
    {
        /// <summary>
        /// Creates the ball at miniHeldRadius and scales it uniformly by size. The calling state
        /// keeps it and destroys it on exit.
        /// </summary>
        public static GameObject Hold(EntityState state, float size)
        {
            var ball = BossVfx.BijuuBall(null, LinkStaticValues.miniHeldRadius);
            if (ball) ball.transform.localScale = Vector3.one * size;
            return ball;
        }

        public static void Follow(BaseState state, GameObject ball, float size)
        {
            if (!ball || !state.characterBody) return;
            var model = state.GetModelTransform();
            var locator = model ? model.GetComponent<ChildLocator>() : null;
            var left = locator ? locator.FindChild("HandL") : null;
            var right = locator ? locator.FindChild("HandR") : null;
            var forward = state.characterDirection ? state.characterDirection.forward : state.transform.forward;
            var pick = right;
            // With both hands found, the one farther along the facing is picked. Otherwise the
            // right hand is used, and with no right hand the ball sits 0.8 units ahead of the body
            // core.
            if (left && right) pick = Vector3.Dot(left.position - right.position, forward) > 0f ? left : right;
            var position = pick ? pick.position + forward * 0.28f : state.characterBody.corePosition + forward * 0.8f;
            ball.transform.position = position;
            ball.transform.localScale = Vector3.one * size;
        }
    }

    /// <summary>
    /// Quick throw of miniProjectile along the aim, played on the gesture layer. The state returns
    /// to main after 0.25 s.
    /// </summary>
    public class LinkMiniBall : BaseSkillState, IFormState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            PlayCrossfade("Gesture, Override", "LinkMiniThrow", "Roll.playbackRate", 0.5f, 0.05f);
            Util.PlaySound(KuramaSounds.orbThrow, gameObject);
            StormVoice.Say(gameObject, NarutoVoiceLines.LinkMini, 0.6f, false);
            // Only the authority fires, and nothing is fired when the projectile prefab is
            // missing.
            if (isAuthority && LinkContent.miniProjectile)
            {
                var ray = GetAimRay();
                ProjectileManager.instance.FireProjectile(new FireProjectileInfo
                {
                    projectilePrefab = LinkContent.miniProjectile,
                    position = ray.origin,
                    rotation = Util.QuaternionSafeLookRotation(ray.direction),
                    owner = gameObject,
                    damage = damageStat * LinkStaticValues.miniDamageCoefficient,
                    force = 0f,
                    crit = RollCrit(),
                    damageColorIndex = DamageColorIndex.Default
                });
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (isAuthority && fixedAge >= 0.25f) outer.SetNextStateToMain();
        }

        public override InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.PrioritySkill; }
    }
}
