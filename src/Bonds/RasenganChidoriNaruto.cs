/*
 * Runs a paired combo part in which the player reappears at the negated standSide offset and grows
 * a hand-held orb held by a RasenganCast. The player then charges toward a clash point, a thrust
 * spawns a dome effect and a tremor, and a burst fires a stunning upward blast at the target.
 * FixedUpdate triggers each stage from the combo's charge, clash, thrust and burst marks and moves
 * the player, while Update rescales the orb every frame. The cast is begun on entry, cleared at
 * the thrust, and cleared again on exit.
 */
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using KizunaMod;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Bonds
{
    public class RasenganChidoriNaruto : KizunaPart, IRasenganCast
    {
        private const float orbStartScale = 0.3f;
        private const float orbClashScale = 1.6f;
        private const float formedAt = 1.2f;
        private const float launchForce = 3500f;
        private const float domeShare = 0.7f;

        private RasenganCast cast;
        private Vector3 clashPoint;
        private float chargeSpeed;
        private bool burst;

        /// <summary>
        /// Every orb size is this base times a stage factor: 1.4 × 0.3 = 0.42 at the start, 1.4
        /// once formed, and up to 1.4 × 1.6 = 2.24 at the thrust.
        /// </summary>
        private float orbScale { get { return 1.4f; } }

        public override void OnEnter()
        {
            base.OnEnter();
            cast = RasenganCast.Get(gameObject);
            // Begin runs before the combo check, so the cast is started even when there is no
            // combo; OnExit clears it either way.
            cast.Begin(1f);
            if (combo == null) return;

            float side = -combo["standSide"];
            clashPoint = Frame(side, -combo["clashDistance"], 0f);
            // Covers the distance from the stand point to the clash point over the charge-to-clash
            // window, 10% faster, with the window floored at 0.1. For example, distances of 8 and
            // 2 over 1.5 seconds give 6 / 1.5 × 1.1 = 4.4.
            chargeSpeed = (combo["standDistance"] - combo["clashDistance"]) / Mathf.Max(0.1f, combo["clash"] - combo["charge"]) * 1.1f;
            Puff(characterBody.corePosition);
            Vector3 from = Appear(Frame(side, -combo["standDistance"], 0f));
            Puff(from + Vector3.up);
            PlayCrossfade("FullBody, Override", "PairStart", "Roll.playbackRate", combo["charge"] - combo["form"], 0.05f);
            Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);
            Transform hand = FindModelChild("RasenganPoint");
            if (hand && ShippudenAssets.rasenganOrbPrefab)
            {
                // Parented to the hand so the orb follows it, starting at 0.3 of the base size.
                cast.orb = Instantiate(ShippudenAssets.rasenganOrbPrefab, hand);
                cast.orb.transform.localPosition = Vector3.zero;
                cast.orb.transform.localRotation = Quaternion.identity;
                cast.orb.transform.localScale = Vector3.one * orbScale * orbStartScale;
            }
        }

        private void Puff(Vector3 at)
        {
            if (ShippudenAssets.clonePuffEffect)
                EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect, new EffectData
                {
                    origin = at,
                    scale = 1.2f,
                    genericBool = true
                }, false);
        }

        public override void Update()
        {
            base.Update();
            if (!cast || !cast.orb || combo == null) return;
            float t = age / formedAt;
            float scale = Mathf.Lerp(orbStartScale, 1f, Mathf.Clamp01(t));
            // After the clash, the form value is replaced by a second ramp from 1 to 1.6 that ends
            // at the thrust; for example, clash 2, thrust 3 and age 2.5 give 1.3.
            if (age > combo["clash"])
                scale = Mathf.Lerp(1f, orbClashScale, Mathf.Clamp01((age - combo["clash"]) / (combo["thrust"] - combo["clash"])));
            cast.orb.transform.localScale = Vector3.one * orbScale * scale;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;

            if (Passed("charge"))
            {
                PlayCrossfade("FullBody, Override", "PairCharge", "Roll.playbackRate", (combo["clash"] - combo["charge"]) * 1.1f, 0.06f);
                Util.PlaySound(ShippudenSounds.rasenganDash, gameObject);
            }
            if (Passed("clash"))
            {
                PlayCrossfade("FullBody, Override", "PairClash", "Roll.playbackRate", (combo["thrust"] - combo["clash"]) * 36f / 30f, 0.05f);
                Util.PlaySound(ShippudenSounds.comboFinisherHit, gameObject);
            }
            if (Passed("thrust")) Thrust();
            if (Passed("burst")) Burst();

            // The player only moves between charge and clash; otherwise Hold is called.
            if (fixedAge >= combo["charge"] && fixedAge < combo["clash"]) MoveToward(clashPoint, chargeSpeed);
            else Hold();
            Face(forward);
        }

        private void Thrust()
        {
            PlayCrossfade("FullBody, Override", "PairHold", 0.1f);
            if (cast) cast.Clear();
            if (NarutoKizuna.domeEffect)
                EffectManager.SpawnEffect(NarutoKizuna.domeEffect, new EffectData
                {
                    origin = target + Vector3.up * 1.2f,
                    scale = combo.radius * domeShare
                }, false);
            Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);
            // The tremor lasts until the burst.
            ShakeEmitter.CreateSimpleShakeEmitter(target, new Wave { amplitude = 1.2f, frequency = 20f, cycleOffset = 0f }, combo["burst"] - combo["thrust"], combo.radius * 3f, true);
        }

        private void Burst()
        {
            // Read by OnExit to choose a 0.3 second blend after a burst instead of 0.2.
            burst = true;
            PlayCrossfade("FullBody, Override", "PairEnd", "Roll.playbackRate", combo.duration - combo["burst"] + 0.4f, 0.08f);
            // Only the authority fires damage; the effects, sound and shake play on every
            // instance.
            if (isAuthority)
            {
                DamageTypeCombo type = DamageTypeCombo.GenericSpecial;
                type.damageType |= DamageType.Stun1s;
                BlastAttack blast = FinalBlast(type);
                blast.baseForce = 1800f;
                blast.bonusForce = Vector3.up * launchForce;
                blast.Fire();
            }
            if (ShippudenAssets.rasenganBlastEffect)
                EffectManager.SpawnEffect(ShippudenAssets.rasenganBlastEffect, new EffectData
                {
                    origin = target + Vector3.up,
                    scale = combo.radius * 0.8f
                }, false);
            if (ShippudenAssets.impactEffect)
                EffectManager.SpawnEffect(ShippudenAssets.impactEffect, new EffectData { origin = target, scale = combo.radius * domeShare }, false);
            if (ShippudenAssets.rasenganBlastSoundEvent)
                EffectManager.SimpleSoundEffect(ShippudenAssets.rasenganBlastSoundEvent.index, target, false);
            ShakeEmitter.CreateSimpleShakeEmitter(target, new Wave { amplitude = 5f, frequency = 25f, cycleOffset = 0f }, 0.6f, combo.radius * 4f, true);
        }

        public override void OnExit()
        {
            // Clearing again covers exits that happen before the thrust.
            if (cast) cast.Clear();
            PlayCrossfade("FullBody, Override", "BufferEmpty", burst ? 0.3f : 0.2f);
            base.OnExit();
        }
    }
}
