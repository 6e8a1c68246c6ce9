/*
 * A timed combo move: the character reappears at an offset from the target, forms an orb in hand
 * beside a clone, runs to a grounded stop point, grinds the prison with a series of damage ticks
 * and ends with an upward-launching blast. OnEnter fixes the run target and speed once.
 * FixedUpdate then fires each phase as the combo's "form", "dash", "plunge" and "geyser" times
 * pass. The running flag hands movement between MoveToward and Hold. The orb field is shared by
 * Form, Update, Geyser and OnExit.
 */
using KizunaMod;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using R2API;
using Rewired;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Bonds
{
    public class WhirlpoolPrisonNaruto : KizunaPart
    {
        /// <summary>
        /// Full orb scale is this times 1.4, so 2.8.
        /// </summary>
        private const float orbSize = 2f;
        private const float launchForce = 3000f;

        private GameObject orb;
        private ScenicClone helper;
        /// <summary>
        /// Set by Form; Update grows the orb only after this is true.
        /// </summary>
        private bool formed;
        private bool running;
        private Vector3 plungeAt;
        private float runSpeed;
        /// <summary>
        /// Grind ticks fired so far; FixedUpdate compares it against the tick schedule to catch up.
        /// </summary>
        private int ticksDone;

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;

            Puff(characterBody.corePosition, 1.2f);

            // The appear point is framed from the combo's side and stand-distance values, behind
            // the reference by standDistance.
            Vector3 at = Appear(Frame(combo["narutoSide"], -combo["standDistance"], 0));
            Puff(at + Vector3.up, 1.2f);

            Vector3 center = KizunaCombos.PrisonCenter(combo, target);
            Vector3 run = Kizuna.Level(center - at, forward);
            // The stop point sits plungeShort short of the prison centre along the levelled run
            // direction, then is snapped to the ground.
            plungeAt = Kizuna.Ground(center - run * combo["plungeShort"], 3f, 6f);
            // The run must cover the distance between the dash and plunge times, so 12 units over
            // a 0.6 s window gives 20 units/s. The 0.1 floor keeps a zero or reversed window from
            // dividing by zero.
            runSpeed = Vector3.Distance(at, plungeAt) / Mathf.Max(0.1f, combo["plunge"] - combo["dash"]);
        }

        private static void Puff(Vector3 at, float scale)
        {
            if (ShippudenAssets.clonePuffEffect)
                EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect, new EffectData { origin = at, scale = scale, genericBool = true }, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;

            if (Passed("form")) Form();
            if (Passed("dash")) Dash();
            if (Passed("plunge")) Plunge();

            // Ticks are spread evenly from plunge to geyser and each fires mid-slot. With plunge
            // 1.0, geyser 2.0 and 4 ticks they land at 1.125, 1.375, 1.625 and 1.875. The while
            // loop fires every tick a long frame skipped, and Grind gets the 1-based index.
            int ticks = Mathf.Max(1, Mathf.RoundToInt(combo["whirlTicks"]));
            float spinStart = combo["plunge"];
            float spinSpan = (combo["geyser"] - combo["plunge"]) / ticks;
            while (ticksDone < ticks && fixedAge >= spinStart + spinSpan * (ticksDone + 0.5f))
                Grind(++ticksDone);

            if (Passed("geyser")) Geyser();

            if (running) MoveToward(plungeAt, runSpeed);
            else Hold();

            // The character keeps facing the prison centre every step, whether running or holding.
            Face(KizunaCombos.PrisonCenter(combo, target) - characterBody.footPosition);
        }

        private void Form()
        {
            formed = true;

            float hold = combo["dash"] - combo["form"];
            // The playback length equals the hold time, so the form animation ends as the dash
            // starts.
            PlayCrossfade("FullBody, Override", "RasenganForm", "Roll.playbackRate", hold, 0.05f);

            // The clone's speed is clip length over hold, which also stretches its animation to
            // the same window.
            helper = ScenicClone.Spawn(GetModelTransform(), "RasenganFormClone", 0, ShippudenAnimator.ClipLength("RasenganForm") / hold, 0f);
            RoR2.Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);
            RoR2.Util.PlaySound(ShippudenSounds.clonePuff, gameObject);

            Transform hand = FindModelChild("RasenganPoint");
            if (hand && ShippudenAssets.rasenganOrbPrefab)
            {
                orb = Object.Instantiate(ShippudenAssets.rasenganOrbPrefab, hand);
                orb.transform.localPosition = Vector3.zero;
                // The orb starts at 0.42 and Update grows it toward 2.8.
                orb.transform.localScale = Vector3.one * 1.4f * 0.3f;
            }
        }

        private void Dash()
        {
            // The clone is removed at the dash, so only the character runs.
            if (helper) helper.Vanish(true);
            helper = null;
            running = true;

            PlayCrossfade("FullBody, Override", "RasenganDash", 0.05f);
            RoR2.Util.PlaySound(ShippudenSounds.rasenganDash, gameObject);
            StormVoice.Say(gameObject, NarutoVoiceLines.Rasengan, 1f, true);
        }

        private void Plunge()
        {
            running = false;

            // The hit animation runs 2.5 times the grind window, so it is still playing when the
            // geyser arrives.
            PlayCrossfade("FullBody, Override", "RasenganHit", "Roll.playbackRate", (combo["geyser"] - combo["plunge"]) * 2.5f, 0.03f);

            if (ShippudenAssets.rasenganBlastEffect)
                EffectManager.SpawnEffect(ShippudenAssets.rasenganBlastEffect, new EffectData { origin = KizunaCombos.PrisonCenter(combo, target), scale = 1.6f }, false);
            if (ShippudenAssets.rasenganBlastSoundEvent)
                EffectManager.SimpleSoundEffect(ShippudenAssets.rasenganBlastSoundEvent.index, target, false);
        }

        private void Grind(int index)
        {
            Vector3 center = KizunaCombos.PrisonCenter(combo, target);

            // Only every other tick blooms and pops.
            if (index % 2 == 1)
            {
                if (ShippudenAssets.rasenganBlastEffect)
                    EffectManager.SpawnEffect(ShippudenAssets.rasenganBlastEffect, new EffectData { origin = center, scale = 1.2f }, false);
                RoR2.Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);
            }

            // Visuals play on every instance, but only the authority fires damage, so each tick
            // hits once.
            if (!isAuthority) return;

            BlastAttack blast = FinalBlast(DamageTypeCombo.GenericSpecial);
            blast.position = center;
            blast.radius = combo["prisonRadius"] + 1.5f;
            blast.baseDamage = damageStat * combo["whirlDamage"];
            // A negative force drags enemies toward the centre, holding them in the prison.
            blast.baseForce = -500f;
            blast.procCoefficient = 0.5f;
            blast.Fire();
        }

        // The launch: one blast that stuns the prisoner and knocks him upward.
        private void Geyser()
        {
            // The orb is removed here because the launch ends its use.
            if (orb) Destroy(orb);

            PlayCrossfade("FullBody, Override", "Land", "Roll.playbackRate", 0.6f, 0.05f);

            if (isAuthority)
            {
                BlastAttack blast = FinalBlast(DamageTypeCombo.GenericSpecial | DamageType.Stun1s);
                blast.baseForce = 900;
                blast.bonusForce = Vector3.up * launchForce;
                KizunaMarks.Mark(blast, KizunaMarks.longStun);
                blast.Fire();
            }

            if (ShippudenAssets.rasenganBlastEffect)
                EffectManager.SpawnEffect(ShippudenAssets.rasenganBlastEffect, new EffectData { origin = KizunaCombos.PrisonCenter(combo, target), scale = combo.radius * 0.6f }, false);
            if (ShippudenAssets.impactEffect)
                EffectManager.SpawnEffect(ShippudenAssets.impactEffect, new EffectData { origin = target, scale = combo.radius * 0.5f }, false);
            if (ShippudenAssets.rasenganBlastSoundEvent)
                EffectManager.SimpleSoundEffect(ShippudenAssets.rasenganBlastSoundEvent.index, target, false);
        }

        public override void Update()
        {
            base.Update();

            // A cap on the growth toward full size.
            if (!formed || !orb) return;

            float full = orbSize * 1.4f;
            // The orb grows at 90% of the full size per second, so it takes about 1.1 s to reach
            // full size from zero.
            orb.transform.localScale = Vector3.one * Mathf.MoveTowards(
                orb.transform.localScale.x, full, full * 0.9f * Time.deltaTime);
        }

        public override void OnExit()
        {
            // Cleanup runs even if the state ends before the dash or geyser, so no orb or clone
            // outlives it.
            if (orb) Destroy(orb);
            if (helper) helper.Vanish(true);
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
