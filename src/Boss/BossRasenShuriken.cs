/*
 * Three boss attacks. BossRasenShuriken forms an orb in the hand with two scenic clones posed
 * beside the boss, then carries it along a fixed line until it meets a foe or runs out of line.
 * The burst hurts the boss, swaps the scenic clones for summoned army clones and hands over to
 * BossRasenBacklash, which slides the boss back and makes it kneel. BossCloneRasengans picks the
 * army clones near the target on the server and orders them into an attack one at a time.
 */
using System.Collections.Generic;
using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using RoR2.Orbs;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    public class BossRasenShuriken : BossState, IRasenganCast
    {
        /// <summary>
        /// startScale is the orb's share of HandScale at the start; cloneAside and cloneAhead place
        /// the clones' hands; heldBy and heldUntil are fractions of the form time that bound the
        /// pose's fade-in and fade-out.
        /// </summary>
        const float startScale = 0.2f, cloneAside = 0.58f, cloneAhead = 0.1f, heldBy = 0.15f, heldUntil = 0.82f;
        static float HandScale => NarutoBossValues.rasenShurikenHandScale;

        Vector3 direction, start;
        float run;
        readonly ScenicClone[] helpers = new ScenicClone[2];
        bool charging;
        float chargeAt;
        GameObject orb;
        HeldOutHand pose;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody aim = TargetBody;
            Vector3 there = aim ? aim.footPosition : characterBody.footPosition + Forward * 20f;
            direction = BossStrike.Flat(there - characterBody.footPosition);
            direction = direction.sqrMagnitude > 0.01f ? direction.normalized : Forward;
            Face(characterBody.footPosition + direction);
            start = characterBody.footPosition;
            // start and run are fixed here, so the dash later moves along this line from start,
            // not from wherever the body happens to be.
            run = BossStrike.Reach(start, direction, NarutoBossValues.rasenShurikenMaxRun);

            Play("RasenShurikenForm", NarutoBossValues.rasenShurikenForm, 0.08f, "RasenganForm");
            Util.PlaySound(ShippudenSounds.rasenShurikenForm, gameObject);
            Say(NarutoVoiceLines.RasenShuriken, true);

            Transform model = GetModelTransform();
            if (model)
            {
                // pose must be set before Helper runs, since each clone is pinned to it.
                pose = HeldOutHand.Get(model);
                pose.weight = 0f;
                helpers[0] = Helper(model, -cloneAside);
                helpers[1] = Helper(model, cloneAside);
            }

            Transform point = Child("RasenShurikenPoint");
            if (point && ShippudenAssets.rasenShurikenHandPrefab)
            {
                orb = UnityEngine.Object.Instantiate(ShippudenAssets.rasenShurikenHandPrefab, point);
                orb.transform.localPosition = Vector3.zero;
                orb.transform.localRotation = Quaternion.identity;
                orb.transform.localScale = Vector3.one * HandScale * startScale;
            }
        }

        ScenicClone Helper(Transform model, float aside)
        {
            ScenicClone clone = ScenicClone.Spawn(model, "Idle", 0f, 1f, 0f);
            if (clone) HandsOnHand.On(clone, pose, aside, cloneAhead);
            return clone;
        }

        public override void Update()
        {
            base.Update();
            float t = Mathf.Clamp01(age / NarutoBossValues.rasenShurikenForm);
            if (pose && !charging)
            {
                // The pose fades in over the first 15% of the form time and out over the last 18%.
                // At t = 0.075 the first factor is 0.5; at t = 0.91 the second factor halves it;
                // between 0.15 and 0.82 the weight is 1 because SmoothStep clamps its input.
                pose.weight = Mathf.SmoothStep(0f, 1f, t / heldBy) * (1f - Mathf.SmoothStep(0f, 1f, (t - heldUntil) / (1f - heldUntil)));
            }
            // The orb grows from 0.2 to 1 times HandScale; at half the form time it is 0.6 times.
            if (orb) orb.transform.localScale = Vector3.one * HandScale * Mathf.Lerp(startScale, 1f, t);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!charging)
            {
                Hold();
                if (fixedAge >= NarutoBossValues.rasenShurikenForm) Charge();
                return;
            }
            // reached grows from the charge time onward, and Mathf.Min holds the feet at the end
            // of the line. For example, a run of 30 at a speed of 20 ends 1.5 s after the charge.
            float reached = (fixedAge - chargeAt) * NarutoBossValues.rasenShurikenSpeed;
            Vector3 loft = start + direction * Mathf.Min(reached, run);
            PlaceFeet(BossVfx.Ground(loft, 3f, 6f));
            // carried is the test point for hits: raised to core height and pushed ahead of the
            // body by its radius plus 1.5.
            Vector3 carried = loft + Vector3.up * (characterBody.corePosition.y - characterBody.footPosition.y) + direction * (characterBody.radius + 1.5f);
            if (!isAuthority) return;
            /// touching a foe, or reaching the far end of the line, is the burst
            if (Touches(carried) || reached >= run) Burst(carried);
        }

        void Charge()
        {
            charging = true;
            chargeAt = fixedAge;
            if (pose) pose.weight = 0f;
            foreach (ScenicClone helper in helpers) if (helper) { HandsOnHand pin = helper.GetComponent<HandsOnHand>(); if (pin) pin.Release(); }
            Play("RasenShurikenDash", 0.3f, 0.05f, "RasenganDash");
            Util.PlaySound(ShippudenSounds.rasenShurikenDash, gameObject);
        }

        bool Touches(Vector3 at)
        {
            TeamIndex team = GetTeam();
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                // A foe counts as touched when its core lies within 2 plus its own radius;
                // comparing squared lengths avoids a square root.
                float r = 2f + body.radius;
                if (BossStrike.Foe(body, team) && (body.corePosition - at).sqrMagnitude < r * r) return true;
            }
            return false;
        }

        void Burst(Vector3 at)
        {
            // Burst is only called on the authority, so this block runs only where the authority
            // is also the server.
            if (NetworkServer.active)
            {
                BossStrike.RasenSphereRun.Begin(characterBody, at);
                HealthComponent own = characterBody.healthComponent;
                // The backlash is a share of full health. NonLethal keeps it from killing the
                // boss, and a proc coefficient of 0 keeps it from triggering item effects.
                if (own && own.alive) own.TakeDamage(new DamageInfo { damage = own.fullHealth * NarutoBossValues.rasenShurikenBacklash, position = characterBody.corePosition, procCoefficient = 0f, damageColorIndex = DamageColorIndex.Item, damageType = DamageType.NonLethal | DamageType.BypassArmor | DamageType.BypassBlock });
                // Each scenic clone still present is replaced by an army clone on the ground near
                // it; OnExit then makes the scenic clones vanish.
                foreach (ScenicClone helper in helpers)
                {
                    if (!helper) continue;
                    Vector3 spot = BossVfx.Ground(helper.transform.position, 3f, 8f);
                    CharacterBody made = NarutoBossClones.Summon(characterBody, spot, direction, BossCloneRole.Role.Army);
                    if (made) ShadowClones.Puff(made.corePosition, 1.2f);
                }
            }
            Vector3 from = characterBody.footPosition;
            Vector3 to = BossVfx.Ground(from - direction * 10f, 4f, 10f);
            // A landing point more than 3 above or below the feet is dropped, and the boss slides
            // nowhere.
            if (Mathf.Abs(to.y - from.y) > 3f) to = from;
            outer.SetNextState(new BossRasenBacklash { target = target, from = from, to = to, facing = direction });
        }

        public override void OnExit()
        {
            if (orb) Destroy(orb);
            if (pose) pose.weight = 0f;
            foreach (ScenicClone helper in helpers) if (helper) helper.Vanish(true);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }

    public class BossRasenBacklash : BossState
    {
        /// <summary>
        /// These fields are set by BossRasenShuriken and written in OnSerialize, so every peer
        /// slides along the same path.
        /// </summary>
        public Vector3 from, to, facing;
        bool kneeling;

        public override void OnEnter()
        {
            base.OnEnter();
            Face(characterBody.footPosition + facing);
            Play("RasenShurikenHit", 0.8f, 0.04f, "RasenganMiss");
            Say(NarutoVoiceLines.Hurt, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            float step = Mathf.Clamp01(fixedAge / 0.45f);
            // The slide eases out over 0.45 s: at step 0.5 the boss has covered 1 − 0.25 = 75% of
            // the way from from to to.
            if (step < 1f) PlaceFeet(Vector3.Lerp(from, to, 1f - (1f - step) * (1f - step)));
            else Hold();
            if (!kneeling && fixedAge >= 0.8f) { kneeling = true; Play("BossKneel", 1f, 0.15f, "Land"); }
            if (isAuthority && fixedAge >= 2.65f) outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            Release(0.25f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;

        public override void OnSerialize(NetworkWriter writer) { base.OnSerialize(writer); writer.Write(from); writer.Write(to); writer.Write(facing); }
        public override void OnDeserialize(NetworkReader reader) { base.OnDeserialize(reader); from = reader.ReadVector3(); to = reader.ReadVector3(); facing = reader.ReadVector3(); }
    }

    public class BossCloneRasengans : BossState
    {
        const float firstOrder = 0.3f;
        /// <summary>
        /// The list is filled only on the server in OnEnter, so on other peers it stays empty.
        /// </summary>
        readonly List<CharacterBody> clones = new List<CharacterBody>();
        int ordered;
        float duration;

        public override void OnEnter()
        {
            base.OnEnter();
            Play("BossSeal", 1f, 0.1f, "ShadowSeal");
            Say(NarutoVoiceLines.Rasengan, true);
            CharacterBody prey = TargetBody;
            if (NetworkServer.active && prey)
            {
                foreach (CharacterBody clone in NarutoBossClones.Of(characterBody, BossCloneRole.Role.Army))
                {
                    if ((clone.corePosition - prey.corePosition).sqrMagnitude > NarutoBossValues.cloneRasenganReach * NarutoBossValues.cloneRasenganReach) continue;
                    clones.Add(clone);
                }
            }
            // firstOrder pads both ends, and at least one gap counts even when there are no
            // clones: 3 clones with a 0.4 gap give 0.3 + 1.2 + 0.3 = 1.8 s.
            duration = firstOrder + Mathf.Max(1, clones.Count) * NarutoBossValues.cloneRasenganGap + firstOrder;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();
            // Clone i is ordered at firstOrder + i × gap. The inner loop catches up on every order
            // whose time has passed, so a long tick skips none.
            if (NetworkServer.active)
            {
                while (ordered < clones.Count && fixedAge >= firstOrder + ordered * NarutoBossValues.cloneRasenganGap) Order(clones[ordered++]);
            }
            if (isAuthority && fixedAge >= duration) outer.SetNextStateToMain();
        }

        void Order(CharacterBody clone)
        {
            CharacterBody prey = TargetBody;
            EntityStateMachine machine = clone ? EntityStateMachine.FindByCustomName(clone.gameObject, "Body") : null;
            if (!prey || !machine || !clone.healthComponent || !clone.healthComponent.alive) return;
            Vector3 to = BossStrike.Flat(prey.footPosition - clone.footPosition);
            // The strike aims 2 past the target, capped at 18: a target 10 away gives 12, one 20
            // away gives 18.
            float reach = Mathf.Min(to.magnitude + 2f, 18f);
            to = to.sqrMagnitude > 0.01f ? to.normalized : Forward;
            // Death priority lets the order replace the clone's current Body state unless that
            // state demands a higher priority.
            machine.SetInterruptState(new Clones.CloneRasengan { target = clone.corePosition + to * reach, delay = 0.9f }, InterruptPriority.Death);
        }

        public override void OnExit()
        {
            Release(0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }
}
