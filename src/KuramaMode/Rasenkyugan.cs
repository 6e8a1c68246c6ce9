using System.Collections.Generic;
using System.Linq;
using EntityStates;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode {
    public class Rasenkyugan : BaseSkillState, IFormState {
        private class Caught {
            public HealthComponent victim;
            public float at;
            public Vector3 way;
        }

        private GameObject ball;
        private float nextTick;
        /// <summary>
        /// The slow buff, the stun and the arm effect all last this plus the 0.45s burst tail.
        /// </summary>
        private float holdEnd => 3.5f;
        private float burstAt = -1f;
        private bool burst;
        private bool released;
        private bool keyUp;
        private readonly List<Caught> caught = new List<Caught>();
        private KuramaBallHands hands;
        private ChakraArmLine leftArm, rightArm;
        private float nextGrab;

        public override void OnEnter() {
            base.OnEnter();
            Util.PlaySound(ShippudenSounds.rasenShurikenForm, gameObject);
            StormVoice.Say(gameObject, NarutoVoiceLines.KuramaJutsu, 1f, true);
            if (ShippudenAssets.rasenganOrbPrefab) {
                ball = Object.Instantiate(ShippudenAssets.rasenganOrbPrefab, characterBody.corePosition + Vector3.up * KuramaStaticValues.ballHeight, Quaternion.identity);
                ball.transform.localScale = Vector3.one * 0.2f;
            }
            // The hands are only used when a ball exists. Without them, two arm lines stand in for
            // them.
            hands = ball ? KuramaBallHands.Get(characterBody) : null;
            if (hands) {
                hands.ball = ball.transform;
                hands.grow = 0f;
            }
            else {
                Transform from = KuramaOrbs.ArmRoot(characterBody);
                leftArm = ChakraArmLine.Create(from, true);
                rightArm = ChakraArmLine.Create(from, true);
                foreach (ChakraArmLine a in new[] { leftArm, rightArm })
                    if (a) a.thickness = 0.55f;
            }
            nextTick = KuramaStaticValues.ballTickInterval;     // it grinds as it grows: one tick every 0.5s during the charge
            nextGrab = 0.3f;     // first grab a beat in: the arms reach out as it has grown a little
            /* cleared again when the state ends */
            if (NetworkServer.active && KuramaContent.ballSlowBuff) characterBody.AddTimedBuff(KuramaContent.ballSlowBuff, holdEnd + KuramaStaticValues.ballBurstDuration);
        }

        public override void Update() {
            base.Update();
            if (!ball || burst) return;             // the burst owns the ball from the press on; nothing should still be moving it
            float grow = Mathf.Clamp01(age / KuramaStaticValues.ballFormTime);                 // 0 -> 1 in the form time
            float full = Mathf.Clamp01(age / holdEnd);
            Vector3 ballPosition = characterBody.corePosition + Vector3.up * KuramaStaticValues.ballHeight;     // rides above the body
            ball.transform.position = ballPosition;
            float g = Mathf.Lerp(0.2f, 0.88f, grow) + 0.72f * full * full;   // forms to 0.88, then swells to 1.6 by the end of the hold
            // The world scale runs from 0.6 at the start to 4.8 at 3.5s. At 0.5s, g = 0.88 +
            // 0.72×(0.5/3.5)² ≈ 0.895.
            ball.transform.localScale = Vector3.one * g * 3f;
            if (hands) hands.grow = grow;
            /* two arms out of her body, meeting at either side of the ball, spreading as it forms */
            Vector3 right = characterDirection ? Vector3.Cross(Vector3.up, characterDirection.forward).normalized : transform.right;
            // The tips stop spreading at 0.88m either side once formed, while the ball keeps
            // swelling.
            float offset = 0.88f * grow;
            if (leftArm) leftArm.tip = ballPosition - right * offset;
            if (rightArm) rightArm.tip = ballPosition + right * offset;
        }

        public override void FixedUpdate() {
            base.FixedUpdate();
            // This runs on the server whether or not it is also the authority. On a host, both
            // this and the input branch below run.
            if (NetworkServer.active && !burst) ServerHold();   // the grabs and the drag run on the server
            if (!isAuthority) return;
            if (characterBody.isSprinting) characterBody.isSprinting = false;
            if (!burst) {
                // Ticks fall at 0.5, 1.0, … 3.0s, so at most six. One tick per step at most, even
                // after a stall.
                if (fixedAge >= nextTick && fixedAge < holdEnd) {
                    nextTick += KuramaStaticValues.ballTickInterval;
                    Grind();
                }
                // A fresh press only counts after the key has been seen up. Otherwise, the press
                // that entered the state would burst it at once.
                if (inputBank && !inputBank.skill4.down) keyUp = true;          // the press that started this is still held when the state begins
                // Presses before 0.7s are ignored.
                if (keyUp && inputBank && inputBank.skill4.justPressed && fixedAge > 0.7f) released = true;   // a second press is the one to burst it
                // Burst is only reached on the authority, so the burst blast and its effects are
                // fired from there; a remote caster's server hears of it by message.
                if (fixedAge >= holdEnd || released) Burst();
            }
            else if (fixedAge >= burstAt + KuramaStaticValues.ballBurstDuration) {
                outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// The grind is centred 1.04m above the core, below the ball. It has no falloff and a 0.3
        /// proc coefficient.
        /// </summary>
        private void Grind() {
            // Small, weak, and no force. It grinds in place; it does not push.
            Vector3 pos = characterBody.corePosition + Vector3.up * KuramaStaticValues.ballHeight * 0.4f;
            new BlastAttack {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = pos,
                radius = KuramaStaticValues.ballGrindRadius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = KuramaStaticValues.ballTickDamageCoefficient * damageStat,
                baseForce = 0f,
                crit = RollCrit(),
                damageType = DamageTypeCombo.GenericSpecial,
                procCoefficient = 0.3f
            }.Fire();
        }

        /// <summary>
        /// Dead or vanished victims are pruned before the cap check, so their slots can be
        /// refilled. One grab per 0.18s, starting at 0.3s and ending at 3.15s. With enough targets,
        /// all six arms are out by 0.3 + 5×0.18 = 1.2s.
        /// </summary>
        private void ServerHold() {
            caught.RemoveAll(c => !c.victim || !c.victim.alive || !c.victim.body);          // let go of the dead and the gone
            if (fixedAge >= nextGrab && fixedAge < holdEnd - 0.35f && caught.Count < KuramaStaticValues.ballMaxArms) {
                nextGrab = fixedAge + KuramaStaticValues.ballGrabInterval;
                HealthComponent next = NextToCatch();
                if (next) Catch(next);
            }
            foreach (Caught c in caught) Drag(c);
        }

        /// <summary>
        /// Returns the nearest enemy in line of sight within 16m, in any direction, that is not
        /// already held. Returns null if there is none.
        /// </summary>
        private HealthComponent NextToCatch() {
            BullseyeSearch search = new BullseyeSearch {
                teamMaskFilter = TeamMask.GetEnemyTeams(GetTeam()),
                filterByLoS = true,
                searchOrigin = characterBody.corePosition,
                searchDirection = Vector3.forward,
                sortMode = BullseyeSearch.SortMode.Distance,
                maxDistanceFilter = KuramaStaticValues.ballPullRadius,
                maxAngleFilter = 180f
            };
            search.RefreshCandidates();
            search.FilterOutGameObject(gameObject);
            foreach (HurtBox box in search.GetResults()) {
                HealthComponent h = box ? box.healthComponent : null;
                if (h && h.alive && h.body && !caught.Any(c => c.victim == h)) return h;
            }
            return null;
        }

        // the heavy ones are not dragged along: they are slowed in place
        private static bool Heavy(CharacterBody body) => body && (body.isChampion || body.isBoss);

        /// <summary>
        /// The drag direction is flattened to the ground plane. Within 0.1m of her, it falls back
        /// to her facing so that normalizing never meets a zero vector.
        /// </summary>
        private void Catch(HealthComponent victim) {
            Vector3 way = victim.body.corePosition - characterBody.corePosition;
            way.y = 0f;
            if (way.sqrMagnitude < 0.01f) way = characterDirection ? characterDirection.forward : transform.forward;
            caught.Add(new Caught { victim = victim, at = fixedAge, way = way.normalized });
            if (!Heavy(victim.body)) {
                SetStateOnHurt st = victim.GetComponent<SetStateOnHurt>();                  // stunned while it is dragged: nothing left to fight with
                // The stun covers the rest of the hold, the 0.45s burst tail and 0.2s more, and is
                // never shorter than 0.5s. A catch at 1.0s gives 3.5 − 1 + 0.45 + 0.2 = 3.15s.
                if (st && st.canBeStunned) st.SetStun(Mathf.Max(0.5f, holdEnd - fixedAge + KuramaStaticValues.ballBurstDuration + 0.2f));
            }
            NetworkIdentity identity = GetComponent<NetworkIdentity>();
            if (KuramaContent.ballArmEffect && identity) {
                // genericUInt carries her netId and genericFloat the time left until the state
                // ends.
                EffectData data = new EffectData { origin = characterBody.corePosition, genericUInt = identity.netId.Value, genericFloat = holdEnd - fixedAge + KuramaStaticValues.ballBurstDuration };
                data.SetNetworkedObjectReference(victim.gameObject);
                EffectManager.SpawnEffect(KuramaContent.ballArmEffect, data, true);
            }
        }

        /// <summary>
        /// The hold point lies ballHoldRadius plus the victim's own radius out from her feet, so
        /// bigger bodies stop farther out. Grounded bodies keep their own core height and flyers
        /// sit 3.6m above that ground point.
        /// </summary>
        private void Drag(Caught c) {
            CharacterBody body = c.victim.body;
            if (Heavy(body)) {                                                              // bosses resist the pull: slowed where they stand
                // This is renewed every fixed step while it stays caught, so the slow lapses 0.3s
                // after release.
                body.AddTimedBuff(RoR2Content.Buffs.Slow60, 0.3f);
                return;
            }
            if (fixedAge - c.at < KuramaStaticValues.ballArmReachTime) return;                                            // the arm has to reach it first
            // Dragged up to the ball's edge from the side it was caught on: along the ground it goes, and a flyer is held up in the air.
            Vector3 surface = characterBody.footPosition + c.way * (KuramaStaticValues.ballHoldRadius + body.radius);
            Vector3 feetToCenter = body.corePosition - body.footPosition;
            Vector3 point = surface + (body.isFlying ? Vector3.up * 3.6f : feetToCenter) - body.corePosition;
            Vector3 velocity = characterMotor ? characterMotor.velocity : Vector3.zero;       // once there, it keeps pace with her
            float distance = point.magnitude;
            // distance / fixedDeltaTime is the speed that closes the gap in one step, capped at 30
            // m/s. Within 0.4m the victim just matches her velocity.
            Vector3 pull = distance < 0.4f ? velocity : point / distance * Mathf.Min(KuramaStaticValues.ballDragSpeed, distance / Time.fixedDeltaTime);
            if (body.characterMotor) {
                // Unground it so the motor does not snap it back to the floor while it is being
                // lifted.
                if (pull.y > 0.5f || body.isFlying) body.characterMotor.Motor.ForceUnground(0.1f);
                body.characterMotor.velocity = pull;
            }
            else if (body.rigidbody) {
                body.rigidbody.velocity = pull;
            }
        }

        /// <summary>
        /// The clone count and the learned points are read at the press. Points are read before
        /// they are spent, so the spend cannot lower the count used here. With 3 clones and 4
        /// points: 9 + 1.2×3 + 0.5×4 = 14.6, so 1460% of damage.
        /// </summary>
        private void Burst() {
            burst = true;
            burstAt = fixedAge;
            // A remote caster tells the server, whose copy of this state does the grabs and the drag.
            if (!NetworkServer.active) new BurstMessage(gameObject).Send(NetworkDestination.Server);
            float clones = ShadowClones.CloneBodiesOf(characterBody).Count;
            int points = Learned.Known(characterBody);
            Learned.SpendFromAuthority(characterBody);
            float damage = KuramaStaticValues.ballBurstDamageCoefficient + KuramaStaticValues.ballPerClone * clones
                         + KuramaStaticValues.ballPerLearned * points;
            // The burst is centred 1m above the core, not at the ball's height.
            Vector3 pos = characterBody.corePosition + Vector3.up * 1.0f;
            new BlastAttack {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = pos,
                radius = KuramaStaticValues.ballBurstRadius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = damage * damageStat,
                baseForce = 1500f,
                bonusForce = Vector3.up * 500f,
                crit = RollCrit(),
                damageType = DamageTypeCombo.GenericSpecial,
                procCoefficient = 1f
            }.Fire();
            EffectManager.SpawnEffect(ShippudenAssets.rasenShurikenBlastEffect,
                new EffectData { origin = pos, scale = KuramaStaticValues.ballBurstRadius }, true);
            EffectManager.SimpleSoundEffect(ShippudenAssets.rasenShurikenBlastSoundEvent.index, pos, true);
            ShakeEmitter.CreateSimpleShakeEmitter(pos, new Wave { amplitude = 3f, frequency = 25f, cycleOffset = 0f }, 0.4f, 30f, true);
            // OnExit calls this again. Every step here checks for null, so the second call does
            // nothing.
            DropBall();
        }

        private void DropBall() {
            if (ball) Destroy(ball);
            if (hands) hands.ball = null;                                        // her hands go back up: the other jutsu and the idle play on them
            hands = null;
            foreach (ChakraArmLine a in new[] { leftArm, rightArm }) if (a) Destroy(a.gameObject);
            leftArm = rightArm = null;
        }

        /// <summary>
        /// This runs however the state ends, so an interrupted charge still loses the slow.
        /// </summary>
        public override void OnExit() {
            DropBall();
            if (NetworkServer.active && KuramaContent.ballSlowBuff) characterBody.ClearTimedBuffs(KuramaContent.ballSlowBuff);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;

        // Tells the server that a remote caster burst the ball, so it lets go of the caught.
        internal class BurstMessage : INetMessage {
            private GameObject caster;

            public BurstMessage() { }
            public BurstMessage(GameObject caster) { this.caster = caster; }

            public void Serialize(NetworkWriter writer) => writer.Write(caster);
            public void Deserialize(NetworkReader reader) => caster = reader.ReadGameObject();

            public void OnReceived() {
                EntityStateMachine machine = caster ? EntityStateMachine.FindByCustomName(caster, "Weapon") : null;
                if (NetworkServer.active && machine && machine.state is Rasenkyugan hold) {
                    hold.burst = true;
                    hold.DropBall();
                }
            }
        }
    }
}
