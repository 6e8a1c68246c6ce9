/*
 * Runs the Tailed Beast Ball attack. An orb hovers above the boss and grows while the attack
 * charges. Meanwhile the server catches nearby foes one at a time and pulls the caught ones toward
 * him every 0.1 seconds. Every 0.45 seconds it also kills one golden clone, and each clone killed
 * this way makes the blast bigger. The server counts the swallowed clones and sends the count to
 * clients through SwallowMessage, so that Update scales the orb the same way on every machine.
 * When fixedAge reaches ballHold, Burst deals damage scaled by that count and removes the orb.
 * After ballRest the authority returns to the main state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    // Tailed Beast Ball: grabs nearby foes and swallows his own clones to grow, then explodes.
    public class BossKcmBall : BossState
    {
        /// <summary>
        /// Foes currently held by the ball's arms. Only the server adds to this list. Dead or
        /// destroyed bodies are pruned at the start of each ServerHold, before any grab or pull
        /// uses the list.
        /// </summary>
        private readonly List<CharacterBody> caught = new List<CharacterBody>();
        /// <summary>
        /// Stays null when the orb prefab is missing. In that case there are no hands and Update
        /// does nothing.
        /// </summary>
        private GameObject ball;
        private KuramaBallHands hands;
        /// <summary>
        /// Set once by Burst. It switches FixedUpdate from charging to the rest countdown, which is
        /// measured from burstAt.
        /// </summary>
        private bool burst;
        private float burstAt;
        private float nextGrab;
        /// <summary>
        /// Starts at zero, so the first pull happens on the first server tick.
        /// </summary>
        private float nextPull;
        private float nextSwallow;
        /// <summary>
        /// Clones eaten so far. The server increments it, and clients only ever raise it through
        /// Swallowed.
        /// </summary>
        private int swallowed;

        public override void OnEnter()
        {
            base.OnEnter();
            PlayCrossfade("Gesture, Override", "KcmBallForm", "Roll.playbackRate", 0.5f, 0.05f);
            Util.PlaySound(ShippudenSounds.rasenShurikenForm, gameObject);
            Say(NarutoVoiceLines.KuramaJutsu, true);
            if (ShippudenAssets.rasenganOrbPrefab)
            {
                ball = Object.Instantiate(ShippudenAssets.rasenganOrbPrefab, BallCenter, Quaternion.identity);
                ball.transform.localScale = Vector3.one * 0.5f;
            }
            // Hands are only taken when an orb exists, because they are pointed at the orb's
            // transform.
            hands = ball ? KuramaBallHands.Get(characterBody) : null;
            if (hands)
            {
                hands.ball = ball.transform;
                hands.grow = 0f;
            }
            // The first grab waits one full grab interval, and the first swallow happens at 1
            // second.
            nextGrab = NarutoBossKcmValues.ballGrabEvery;
            nextSwallow = 1f;
            if (NetworkServer.active && KuramaContent.ballSlowBuff)
                characterBody.AddTimedBuff(KuramaContent.ballSlowBuff, 3.5f);
        }

        private Vector3 BallCenter
        {
            get { return characterBody.corePosition + Vector3.up * NarutoBossKcmValues.ballHeight; }
        }

        public override void Update()
        {
            base.Update();
            if (!ball || burst) return;
            // True only on the frame where age crosses 0.5 seconds, so the hold animation starts
            // exactly once.
            if (age >= 0.5f && age - Time.deltaTime < 0.5f)
                PlayCrossfade("Gesture, Override", "KcmBallHold", 0.1f);
            // t ramps the base size over 0.8 seconds, while grow ramps over the whole hold.
            float t = Mathf.Clamp01(age / 0.8f);
            float grow = Mathf.Clamp01(age / NarutoBossKcmValues.ballHold);
            ball.transform.position = BallCenter;
            // Base size goes from 0.15 to 0.55, plus a quadratic growth term, all multiplied by 12
            // and by 15% per swallowed clone. At the start the scale is 0.15*12 = 1.8. With t and
            // grow both at 1 and two clones swallowed, it is (0.55+0.45)*12*1.3 = 15.6.
            ball.transform.localScale = Vector3.one * ((Mathf.Lerp(0.15f, 0.55f, t)
                + 0.45f * grow * grow)
                * 4f * 3f * (1f + 0.15f * swallowed));
            // The hands follow the fast 0.8-second ramp, not the slower growth term.
            if (hands) hands.grow = t;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();
            if (!burst)
            {
                if (NetworkServer.active) ServerHold();
                // Burst runs on every machine so the animation and orb removal happen locally. Its
                // damage and effects are server-only.
                if (this.fixedAge >= NarutoBossKcmValues.ballHold) Burst();
                return;
            }
            // Only the authority changes state, ballRest seconds after the burst.
            if (isAuthority && this.fixedAge - burstAt >= NarutoBossKcmValues.ballRest) outer.SetNextStateToMain();
        }

        private void ServerHold()
        {
            // Pruning first frees the arms of dead foes, so the capacity check below counts only
            // living ones.
            caught.RemoveAll(delegate(CharacterBody body)
            {
                return !body || !body.healthComponent || !body.healthComponent.alive;
            });
            // A grab needs a free arm and must happen before 2.6 seconds.
            if (this.fixedAge >= nextGrab && caught.Count < NarutoBossKcmValues.ballArms
                && this.fixedAge < 2.6f)
            {
                // The timer advances even when nobody is in range, so grabs are retried once per
                // interval.
                nextGrab = this.fixedAge + NarutoBossKcmValues.ballGrabEvery;
                CharacterBody next = NextToCatch();
                if (next) Catch(next);
            }
            if (this.fixedAge >= nextPull)
            {
                nextPull = this.fixedAge + 0.1f;
                foreach (CharacterBody victim in caught) Pull(victim);
            }
            // Clones can only be swallowed before 2.9 seconds, one per 0.45-second tick.
            if (this.fixedAge >= nextSwallow && this.fixedAge < 2.9f)
            {
                nextSwallow = this.fixedAge + 0.45f;
                List<CharacterBody> clones = NarutoBossKcm.GoldenClones(characterBody);
                if (clones.Count > 0)
                {
                    CharacterBody clone = clones[0];
                    BossVfx.Return(clone.corePosition, gameObject, 0.4f);
                    ShadowClones.Puff(clone.corePosition, 1.2f);
                    // The clone is killed through its master.
                    if (clone.master) clone.master.TrueKill();
                    swallowed++;
                    // Sends the running total rather than an increment, so clients can take the
                    // maximum.
                    new SwallowMessage(gameObject, swallowed).Send();
                }
            }
        }

        private CharacterBody NextToCatch()
        {
            CharacterBody best = null;
            // Squared radius that shrinks to each closer candidate. The result is the nearest foe
            // not yet caught within ballPullRadius, or null if there is none. Ties keep the
            // earlier foe.
            float range = NarutoBossKcmValues.ballPullRadius * NarutoBossKcmValues.ballPullRadius;
            foreach (CharacterBody body in NarutoBossBrain.Foes(GetTeam()))
            {
                if (caught.Contains(body)) continue;
                float dist = (body.corePosition - characterBody.corePosition).sqrMagnitude;
                if (dist < range) { range = dist; best = body; }
            }
            return best;
        }

        private void Catch(CharacterBody victim)
        {
            caught.Add(victim);
            NetworkIdentity net = GetComponent<NetworkIdentity>();
            if (!KuramaContent.ballArmEffect || !net) return;
            EffectData data = new EffectData
            {
                origin = characterBody.corePosition,
                genericUInt = net.netId.Value,
                genericFloat = 3.2f - this.fixedAge + 0.3f,
            };
            data.SetNetworkedObjectReference(victim.gameObject);
            EffectManager.SpawnEffect(KuramaContent.ballArmEffect, data, true);
        }

        private void Pull(CharacterBody victim)
        {
            Vector3 toward = BossStrike.Flat(characterBody.footPosition - victim.footPosition);
            float distance = toward.magnitude;
            // Pulling stops once the victim is within the boss's radius plus 3, measured on the
            // flattened offset.
            if (distance < characterBody.radius + 3f) return;
            Vector3 dir = toward / distance;
            if (victim.characterMotor)
            {
                PhysForceInfo info = PhysForceInfo.Create();
                info.force = dir * NarutoBossKcmValues.ballPullSpeed;
                info.massIsOne = true;
                // With massIsOne and doNotExceed set, the impulse is the same for any victim mass
                // and, going by its name, is not meant to push past ballPullSpeed.
                info.doNotExceed = true;
                victim.characterMotor.ApplyForceImpulse(ref info);
            }
            else if (victim.rigidbody)
            {
                // Bodies without a motor get their velocity overwritten directly each pull.
                victim.rigidbody.velocity = dir * NarutoBossKcmValues.ballPullSpeed;
            }
        }

        // Client copy of the server count.
        internal void Swallowed(int count) { swallowed = Mathf.Max(swallowed, count); }

        private void Burst()
        {
            burst = true;
            burstAt = this.fixedAge;
            PlayCrossfade("Gesture, Override", "KcmBallBurst", "Roll.playbackRate", 0.7f, 0.05f);
            Vector3 center = characterBody.corePosition + Vector3.up * 1f;
            // Radius grows linearly, ballRadius plus ballRadiusPerClone for each swallowed clone.
            // Damage below scales as ballDamage*(1+ballPerClone*swallowed).
            float radius = NarutoBossKcmValues.ballRadius + NarutoBossKcmValues.ballRadiusPerClone * swallowed;
            if (NetworkServer.active)
            {
                float damage = NarutoBossKcmValues.ballDamage * (1f + NarutoBossKcmValues.ballPerClone * swallowed);
                BossStrike.Hit(characterBody, delegate(CharacterBody body)
                {
                    return BossStrike.InCircle(center, radius, body, radius, radius);
                }, damage, BossStrike.Away(center, NarutoBossKcmValues.ballForce, NarutoBossKcmValues.ballLift),
                DamageTypeCombo.Generic, 1f);
                EffectManager.SpawnEffect(ShippudenAssets.rasenShurikenBlastEffect,
                    new EffectData { origin = center, scale = radius }, true);
                EffectManager.SimpleSoundEffect(ShippudenAssets.rasenShurikenBlastSoundEvent.index, center, true);
                BossStrike.Shake(center, 3.5f, 0.5f, radius * 4f);
                // The slow buff is cleared when the ball bursts, not only when the state exits.
                characterBody.ClearTimedBuffs(KuramaContent.ballSlowBuff);
            }
            Drop();
        }

        private void Drop()
        {
            // Drop runs from both Burst and OnExit. Nulling the fields makes the second call do
            // nothing.
            if (ball) Object.Destroy(ball);
            ball = null;
            if (hands) hands.ball = null;
            hands = null;
        }

        public override void OnExit()
        {
            // Covers interruption before the burst, when the orb and hands are still in place.
            Drop();
            PlayCrossfade("Gesture, Override", "BufferEmpty", 0.2f);
            if (NetworkServer.active && KuramaContent.ballSlowBuff)
                characterBody.ClearTimedBuffs(KuramaContent.ballSlowBuff);
            base.OnExit();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.PrioritySkill;
        }

        // Tells clients how many clones the ball has swallowed, so their orb grows as well.
        internal class SwallowMessage : INetMessage, ISerializableObject
        {
            private GameObject boss;
            private int count;

            /// <summary>
            /// Parameterless constructor, used when a received message is rebuilt before
            /// Deserialize fills it.
            /// </summary>
            public SwallowMessage() { }
            public SwallowMessage(GameObject boss, int count) { this.boss = boss; this.count = count; }

            public void Serialize(NetworkWriter writer)
            {
                // Write order must match the read order in Deserialize.
                writer.Write(boss);
                writer.Write(count);
            }

            public void Deserialize(NetworkReader reader)
            {
                boss = reader.ReadGameObject();
                count = reader.ReadInt32();
            }

            public void OnReceived()
            {
                // The server already holds the count, and a boss that cannot be resolved on this
                // client is ignored.
                if (NetworkServer.active || !boss) return;
                EntityStateMachine machine = EntityStateMachine.FindByCustomName(boss, "Body");
                // The count is applied only while the boss's Body machine is still in this state.
                if (machine && machine.state is BossKcmBall ball) ball.Swallowed(count);
            }

            public void Send() { NetMessageExtensions.Send(this, NetworkDestination.Clients); }
        }
    }
}
