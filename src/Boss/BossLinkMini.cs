/*
 * Mini Tailed Beast Bomb attack. A ball forms in the right hand and the boss tracks a foe while it
 * charges. After miniForm the ball is thrown. Throws repeat with miniGap between them until
 * miniCount is reached, then the authority returns to main. Each throw records its target so Pick
 * prefers a foe within 80 not yet aimed at. On the server, a thrown ball flies for miniFlight,
 * then Collapse creates a zone that pulls foes in until miniCollapse and then blasts and removes
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden;
using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    // Mini Tailed Beast Bomb, thrown twice, each at a foe not aimed at before when one is in range.
    public class BossLinkMini : BossState
    {
        /// <summary>
        /// Foes already thrown at during this state.
        /// </summary>
        private readonly List<CharacterBody> aimed = new List<CharacterBody>();
        private int thrown;
        /// <summary>
        /// The time the current ball began forming, or −1 while no ball is being formed between
        /// throws.
        /// </summary>
        private float formAt = -1f;
        private float nextFormAt;
        private GameObject held;

        public override void OnEnter()
        {
            base.OnEnter();
            Form();
        }

        private void Form()
        {
            formAt = this.fixedAge;
            PlayCrossfade("Gesture, Override", "LinkMiniThrow", "Roll.playbackRate", 1.26f, 0.05f);
            Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);
            if (thrown == 0) Say(NarutoVoiceLines.LinkMini, false);
            // The held ball is a local visual, created on every machine.
            held = BossVfx.BijuuBall(null, NarutoBossKcmValues.miniBallSize);
        }

        public override void Update()
        {
            base.Update();
            if (held)
            {
                Transform hand = Child("HandR");
                // Follows the right hand, offset 0.8 forward, or a fixed point in front of the
                // chest when there is no hand bone.
                held.transform.position = hand ? hand.position + Forward * 0.8f
                    : characterBody.corePosition + Forward * 2f + Vector3.up * 2f;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();
            if (formAt >= 0f)
            {
                // Picked every tick, so the aim can change until the moment of the throw.
                CharacterBody aim = Pick();
                if (aim) Turn(aim.footPosition, 200f * Time.fixedDeltaTime);
                // A throw without a target still counts toward miniCount, but nothing lands.
                if (this.fixedAge - formAt >= NarutoBossKcmValues.miniForm) Throw(aim);
                return;
            }
            if (this.fixedAge < nextFormAt) return;
            // Another ball forms only after miniGap has passed and while throws remain.
            if (thrown < NarutoBossKcmValues.miniCount) { Form(); return; }
            if (isAuthority) outer.SetNextStateToMain();
        }

        private CharacterBody Pick()
        {
            foreach (CharacterBody body in NarutoBossBrain.Foes(GetTeam()))
            {
                if (aimed.Contains(body)) continue;
                // Returns the first untargeted foe within 80, compared squared, in Foes order,
                // which need not be the nearest. Falls back to the current target, even if it was
                // aimed at before.
                if ((body.corePosition - characterBody.corePosition).sqrMagnitude
                    < 80f * 80f) return body;
            }
            return TargetBody;
        }

        private void Throw(CharacterBody aim)
        {
            thrown++;
            Vector3 from = held ? held.transform.position : characterBody.corePosition + Vector3.up * 2f;
            if (held) Object.Destroy(held);
            held = null;
            Util.PlaySound(KuramaSounds.orbThrow, gameObject);
            // The target is recorded on every machine, so local picks match the server's.
            if (aim) aimed.Add(aim);
            if (NetworkServer.active && aim)
            {
                // The landing point is the target's feet, projected to the ground.
                Vector3 at = BossVfx.Ground(aim.footPosition, 3f, 30f);
                BossVfx.Bijuu(from, at, NarutoBossKcmValues.miniFlight, NarutoBossKcmValues.miniBallSize);
                // Owner is copied to a local so the delayed callback holds the body even after
                // this state has exited.
                CharacterBody owner = characterBody;
                BossStrike.After(NarutoBossKcmValues.miniFlight, delegate
                {
                    BossLinkMiniZone.Collapse(owner, at);
                });
            }
            formAt = -1f;
            // formAt −1 switches FixedUpdate into the gap wait until nextFormAt.
            nextFormAt = this.fixedAge + NarutoBossKcmValues.miniGap;
        }

        public override void OnExit()
        {
            if (held) Object.Destroy(held);
            PlayCrossfade("Gesture, Override", "BufferEmpty", 0.2f);
            base.OnExit();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.PrioritySkill;
        }
    }

    // What is left of a mini bomb once it has landed: a pull, then the blast, then nothing.
    internal class BossLinkMiniZone : MonoBehaviour
    {
        /// <summary>
        /// The boss that threw the ball. Its team picks who is pulled and its stats feed the blast.
        /// </summary>
        private CharacterBody owner;
        private float age;
        private float nextPull;

        internal static void Collapse(CharacterBody owner, Vector3 at)
        {
            // Warns with a circle of radius 8 for 0.7 seconds, then creates a plain object that
            // carries the zone.
            if (!NetworkServer.active || !owner) return;
            BossVfx.Warn(BossVfx.Shape.Circle, at, Vector3.forward, 8f,
                0.7f, NarutoBossKcm.orange, 0f, null, 0f);
            if (LinkContent.miniBurstEffect)
                EffectManager.SpawnEffect(LinkContent.miniBurstEffect,
                    new EffectData { origin = at, scale = 2f }, true);
            GameObject zone = new GameObject("NarutoBossMiniZone");
            zone.transform.position = at;
            zone.AddComponent<BossLinkMiniZone>().owner = owner;
        }

        private void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            // If the owner is gone, the zone is removed without blasting.
            if (!owner) { Destroy(gameObject); return; }
            Vector3 at = transform.position;
            // Pulls every 0.1 seconds until miniCollapse.
            if (age >= nextPull && age < NarutoBossKcmValues.miniCollapse)
            {
                nextPull = age + 0.1f;
                foreach (CharacterBody victim in NarutoBossBrain.Foes(
                    owner.teamComponent ? owner.teamComponent.teamIndex : TeamIndex.Monster))
                {
                    Vector3 toward = BossStrike.Flat(at - victim.footPosition);
                    float distance = toward.magnitude;
                    // Skips foes beyond miniPullRadius and foes within 1, where the direction
                    // would be unstable.
                    if (distance > NarutoBossKcmValues.miniPullRadius || distance < 1f) continue;
                    if (!victim.characterMotor) continue;
                    PhysForceInfo info = PhysForceInfo.Create();
                    info.force = (toward / distance) * NarutoBossKcmValues.miniPull;
                    info.massIsOne = true;
                    info.doNotExceed = true;
                    victim.characterMotor.ApplyForceImpulse(ref info);
                }
            }
            // The blast, effect and shake happen once, and then the zone destroys itself.
            if (age < NarutoBossKcmValues.miniCollapse) return;
            BossStrike.Blast(owner, at, NarutoBossKcmValues.miniRadius, NarutoBossKcmValues.miniDamage,
                NarutoBossKcmValues.miniForce, NarutoBossKcmValues.miniLift, DamageTypeCombo.Generic, 1f);
            if (LinkContent.miniBurstEffect)
                EffectManager.SpawnEffect(LinkContent.miniBurstEffect,
                    new EffectData { origin = at, scale = 8f }, true);
            BossStrike.Shake(at, 2f, 0.3f, 40f);
            Destroy(gameObject);
        }
    }
}
