/*
 * Plays the double-Rasengan bond move as a timed entity state. On enter it starts a Rasengan cast
 * and, if there is a combo timing table, puffs the clone into a standing spot. FixedUpdate then
 * steps through the form, vanish, appear, clash and burst times read from combo, and dashes toward
 * clashPoint while charging. Update grows the orb: it starts small at form and grows again from
 * clash to burst. The orb lives on cast, and both Burst and OnExit clear it.
 */
using EntityStates;
using KizunaMod;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Bonds
{
    /// 双螺旋丸 (double Rasengan)
    /// The clone squares up to Naruto's kunai, and the two Rasengan clash
    /// and fold into one thing wider than either.
    public class DoubleRasenganNaruto : KizunaPart, IRasenganCast
    {
        /// <summary>
        /// Upward bonus force added in Burst on top of the blast's baseForce of 1800.
        /// </summary>
        private const float launchForce = 3500f;
        /// <summary>
        /// Fraction of combo.radius used as the dome's scale; a radius of 10 gives a dome of scale
        /// 5.5.
        /// </summary>
        private const float domeShare = 0.55f;

        /// <summary>
        /// Fetched in OnEnter; Form puts the orb on it, and Vanish, AtKunai and Update read it from
        /// there.
        /// </summary>
        private RasenganCast cast;
        /// <summary>
        /// Reapplied every FixedUpdate, so the body keeps this heading; it starts as forward and
        /// AtKunai switches it to right.
        /// </summary>
        private Vector3 facing;
        private Vector3 clashPoint;
        private float chargeSpeed;
        private bool charging;
        /// <summary>
        /// A value below zero means the clash has not happened yet; Clash sets it to age, which
        /// switches Update to the second growth phase.
        /// </summary>
        private float grownAt = -1;

        /// <summary>
        /// Base orb size that both growth phases multiply.
        /// </summary>
        private float orbScale => 1.4f;

        #region setup

        public override void OnEnter()
        {
            base.OnEnter();
            cast = RasenganCast.Get(gameObject);
            cast.Begin(1f);
            facing = forward;

            // Without combo there are no timings: only the cast starts, and Update and FixedUpdate
            // return early too.
            if (combo is null) return;

            clashPoint = Frame(-combo["clashSide"], 0, 0);
            // The dash must cover kunaiSide minus clashSide within the appear-to-clash window.
            // With kunaiSide 6, clashSide 1, appear 1.5 and clash 2.0, the speed is 5 / 0.5 = 10;
            // the 0.1 floor stops a zero or negative window from dividing by zero.
            chargeSpeed = (combo["kunaiSide"] - combo["clashSide"]) / Mathf.Max(0.1f, combo["clash"] - combo["appear"]);

            Puff(characterBody.corePosition);

            // The puff is raised one unit above the spot Appear returns.
            var standAt = Appear(Frame(combo["narutoSide"], -combo["standDistance"], 0));
            Puff(standAt + Vector3.up);
        }

        private void Puff(Vector3 at)
        {
            //the ninjutsu poof - 忍法
            if (ShippudenAssets.clonePuffEffect) EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect, new EffectData
            {
                origin = at,
                scale = 1.2f,
                genericBool = true,
            }, false);
        }

        /// <summary>
        /// Uses the shared "Minato.Flash" effect when another part has registered it, and otherwise
        /// falls back to the same puff that Puff spawns.
        /// </summary>
        private static void Flash(Vector3 at, float scale)
        {
            //Minato's flash - 黄色閃光
            var flash = Kizuna.Shared("Minato.Flash");
            if (flash) EffectManager.SpawnEffect(flash, new EffectData { origin = at, scale = scale }, false);
            else if (ShippudenAssets.clonePuffEffect) EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect, new EffectData
            {
                origin = at,
                scale = 1.2f,
                genericBool = true,
            }, false);
        }

        #endregion

        #region animation

        public override void Update()
        {
            base.Update();

            // There is no orb until Form makes one, and none at all if the model lacks
            // "RasenganPoint" or the prefab is missing.
            var orb = cast ? cast.orb : null;
            if (!orb || combo is null) return;

            //two sizes at once: it grows in the crossfade, then grows into the clash
            float grow = Mathf.Lerp(0.3f, 1f, Mathf.Clamp01((age - combo["form"]) / 0.6f));
            // With form at 0.5 and age 0.8, the first phase gives 0.3 + 0.7 * 0.5 = 0.65. After
            // the clash, with clash at 2.0, burst at 2.5 and age 2.25, this gives 1 + 0.8 * 0.5 =
            // 1.4.
            if (grownAt >= 0) grow = Mathf.Lerp(1f, 1.8f, Mathf.Clamp01((age - grownAt) / (combo["burst"] - combo["clash"])));

            // At full growth the scale is 1.4 * 1.8 = 2.52.
            orb.transform.localScale = Vector3.one * orbScale * grow;
        }

        #endregion

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (combo is null) return;

            // Each stage runs when its named combo time is passed, checked in this order every
            // tick.
            if (Passed("form")) Form();
            if (Passed("vanish")) Vanish();
            if (Passed("appear")) AtKunai();
            if (Passed("clash")) Clash();
            if (Passed("burst")) Burst();

            // The dash runs only between AtKunai and the clash time; at all other times Hold keeps
            // the body still.
            if (charging && fixedAge < combo["clash"]) MoveToward(clashPoint, chargeSpeed);
            else Hold();

            Face(facing);
        }

        private void Form()
        {
            // The crossfade lasts from form to vanish, so the forming animation fills that gap.
            PlayCrossfade("FullBody, Override", "RasenganForm", "Roll.playbackRate",
                combo["vanish"] - combo["form"], 0.05f);

            Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);

            // The orb is parented to this model child at zero offset, so it follows the hand.
            var point = FindModelChild("RasenganPoint");
            if (point && ShippudenAssets.rasenganOrbPrefab)
            {
                cast.orb = Object.Instantiate(ShippudenAssets.rasenganOrbPrefab, point);
                cast.orb.transform.localPosition = Vector3.zero;
                cast.orb.transform.localRotation = Quaternion.identity;
                // Starts at the same 0.3 growth that Update's first phase begins from.
                cast.orb.transform.localScale = Vector3.one * orbScale * 0.3f;
            }
        }

        private void Vanish()
        {
            Flash(characterBody.corePosition, 1.8f);
            // Hides the body and its orb together; AtKunai undoes both.
            SetHidden(true);
            if (cast && cast.orb) cast.orb.SetActive(false);
        }

        private void AtKunai()
        {
            Vector3 at = Appear(Frame(-combo["kunaiSide"] - 0.3f, 0, 0));

            facing = right; //square on, back to back with Naruto
            Face(facing);

            SetHidden(false);
            if (cast && cast.orb) cast.orb.SetActive(true);
            Flash(at + Vector3.up, 1.6f);

            PlayCrossfade("FullBody, Override", "RasenganDash", 0.05f);
            Util.PlaySound(ShippudenSounds.rasenganDash, gameObject);

            // Lets FixedUpdate move the body toward clashPoint until the clash time.
            charging = true;
        }

        private void Clash()
        {
            charging = false;
            // Uses age rather than fixedAge because Update measures growth against age.
            grownAt = age;
            // The hit animation is stretched to 1.3 times the clash-to-burst window.
            PlayCrossfade("FullBody, Override", "RasenganHit", "Roll.playbackRate",
                (combo["burst"] - combo["clash"]) * 1.3f, 0.03f);

            //the dome opens at the meeting point - 二つの螺旋丸のぶつかり
            if (NarutoKizuna.domeEffect)
            {
                EffectManager.SpawnEffect(NarutoKizuna.domeEffect, new EffectData
                {
                    origin = target + Vector3.up * 1.2f,
                    scale = combo.radius * domeShare,
                }, false);
            }

            Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);
            // The shake lasts the whole clash-to-burst window and reaches three times the combo
            // radius.
            ShakeEmitter.CreateSimpleShakeEmitter(target, new Wave { amplitude = 1.2f, frequency = 20f, cycleOffset = 0 },
                combo["burst"] - combo["clash"], combo.radius * 3, true);
        }

        private void Burst()
        {
            // Clears the cast before the blast; OnExit clears it again in case Burst never ran.
            if (cast) cast.Clear();
            PlayCrossfade("FullBody, Override", "RasenganMiss", "Roll.playbackRate", 0.8f, 0.06f);

            // Only the authority fires the damage; the effects below are spawned locally without
            // networking.
            if (isAuthority)
            {
                DamageTypeCombo damage = DamageTypeCombo.GenericSpecial;
                // Adds a one-second stun to the generic special damage.
                damage.damageType |= DamageType.Stun1s;

                //up and out - 散華のよう
                var blast = FinalBlast(damage);
                blast.baseForce = 1800;
                blast.bonusForce = Vector3.up * launchForce;
                blast.Fire();
            }

            //separating blast - 螺旋丸同士が別れて
            if (ShippudenAssets.rasenganBlastEffect) EffectManager.SpawnEffect(
                ShippudenAssets.rasenganBlastEffect, new EffectData { origin = target + Vector3.up, scale = combo.radius * 0.8f }, false);
            if (ShippudenAssets.impactEffect) EffectManager.SpawnEffect(
                ShippudenAssets.impactEffect, new EffectData { origin = target, scale = combo.radius * 0.7f }, false);
            if (ShippudenAssets.rasenganBlastSoundEvent) EffectManager.SimpleSoundEffect(
                ShippudenAssets.rasenganBlastSoundEvent.index, target, false);
        }

        /// <summary>
        /// Also sends the full-body override layer back to BufferEmpty over 0.3s, so no bond
        /// animation stays playing.
        /// </summary>
        public override void OnExit()
        {
            if (cast) cast.Clear();
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
