/*
 * Runs a timed combo step. Up to four clones appear and form spheres. The front two run in and
 * strike. The back two run off as Naruto swaps to a point above the target, drops onto it, grinds
 * it with repeated small blasts and finishes with a launching burst. FixedUpdate drives the
 * timeline from named combo timings, fires every blast on the authority only and moves Naruto by
 * phase. Update poses the running clones along paths from CloneAt and grows the spheres. The row
 * array is shared by both loops: a slot stays null where a spawn failed, and a clone reference is
 * cleared once it strikes or vanishes, so later steps skip it.
 */
using KizunaMod;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using R2API;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Bonds
{
    /// <summary>
    /// Shadow Swap: four clones seal and form rasengans. The front pair
    /// run in and strike the target; the back pair run to the stands on
    /// either side while Naruto swaps to a point above the target. He
    /// drops onto it, grinds it with a number of ticks, and ends with a
    /// launching burst.
    /// </summary>
    public class ShadowSwapNaruto : KizunaPart
    {
        /// <summary>
        /// Size of row. Indices 0 and 1 act as the front pair and 2 and 3 as the back pair.
        /// </summary>
        private const int clones = 4;

        /// <summary>
        /// About 0.467 s; Seal passes sealClip / 0.4, about 1.17, to each new clone's seal.
        /// </summary>
        private const float sealClip = 14f / 30f;

        /// <summary>
        /// The back pair turn to face the target this long before the swap.
        /// </summary>
        private const float readyLead = 0.12f;
        /// <summary>
        /// Naruto's sphere grows to 2.4 * 1.4 = 3.36 at 3.024 per second, so growing from 0.42
        /// takes about 0.97 s.
        /// </summary>
        private const float orbSize = 2.4f;
        /// <summary>
        /// Clone spheres grow from zero to 1.5 * 1.4 = 2.1 at 5.25 per second, which takes 0.4 s.
        /// </summary>
        private const float cloneOrbSize = 1.5f;
        /// <summary>
        /// Used in clone 2's hop as 4 * leapArc * f * (1 - f), which gives 2.25 at f = 0.25.
        /// </summary>
        private const float leapArc = 3f;

        /// <summary>
        /// How far to the right of the target the last clone bows on its
        /// run to the stand behind it.
        /// </summary>
        private const float runBow = 7f;
        /// <summary>
        /// Height above the target where Naruto ends his drop and stays through the grind; Clash
        /// also flashes there.
        /// </summary>
        private const float grindHeight = 1.4f;
        /// <summary>
        /// Upward bonus force of Burst; the front-pair strikes set none.
        /// </summary>
        private const float launchForce = 3200f;
        private const string cloneHand = "2nrt00t0 r hand";

        /// <summary>
        /// Indexed by clone number. A slot stays null if its spawn failed, and every reader checks
        /// for that.
        /// </summary>
        private readonly ShadowSwapNaruto.RowClone[] row = new ShadowSwapNaruto.RowClone[clones];
        /// <summary>
        /// Naruto's sphere, destroyed at Burst or OnExit.
        /// </summary>
        private GameObject orb;
        /// <summary>
        /// Gates sphere growth in Update.
        /// </summary>
        private bool formed;
        /// <summary>
        /// running and swapped bracket the window in which Update poses the clones.
        /// </summary>
        private bool running;
        private bool swapped;
        /// <summary>
        /// Naruto's stand from OnEnter, which clone 2 takes over at the swap.
        /// </summary>
        private Vector3 stand;
        private Vector3 overPoint;
        /// <summary>
        /// ticks is the grind count; ticksDone counts those already fired.
        /// </summary>
        private int ticks;
        private int ticksDone;

        public ShadowSwapNaruto()
        {
        }

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;
            // Rounds the tick count and forces at least one, so the grind gap never divides by
            // zero; 2.6 gives 3, and 0 gives 1.
            ticks = Mathf.Max(1, Mathf.RoundToInt(combo["ticks"]));
            Puff(characterBody.corePosition, 1.2f);
            stand = Appear(KizunaCombos.SwapStand(combo, target, forward, right: true));
            Puff(stand + Vector3.up, 1.2f);
            // Fixed at entry. Clone 2's run ends here, and Swap teleports Naruto to this point.
            overPoint = KizunaCombos.SwapOver(combo, target);
        }

        private static void Puff(Vector3 at, float scale)
        {
            if (ShippudenAssets.clonePuffEffect)
            {
                EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect, new EffectData
                {
                    origin = at,
                    scale = scale,
                    genericBool = true
                }, transmit: false);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;

            if (Passed("seal")) Seal();
            if (Passed("form")) Form();
            if (Passed("run")) Run();

            // Only the front pair strike here. Both strike on the first tick at or after run +
            // runTime, when their path has clamped to its end, and struck prevents repeats.
            for (int k = 0; k < 2; k++)
            {
                ShadowSwapNaruto.RowClone each = row[k];
                if (each != null && !each.struck && fixedAge >= combo["run"] + combo["runTime"])
                    CloneStrike(each, k);
            }

            if (Passed("swap")) Swap();
            if (Passed("clash")) Clash();

            // Ticks fall at the middle of equal slices of the clash-to-burst span. Clash 2.0,
            // burst 3.0 and four ticks give a gap of 0.25 and ticks at 2.125, 2.375, 2.625 and
            // 2.875 s. The while loop fires several ticks at once if one step passes them, and
            // ++ticksDone hands Grind a 1-based index.
            float gap = (combo["burst"] - combo["clash"]) / ticks;
            while (ticksDone < ticks && fixedAge >= combo["clash"] + gap * (ticksDone + 0.5f))
                Grind(++ticksDone);

            if (Passed("burst")) Burst();

            // Before the swap, swapped is false, so Naruto holds at his stand. After it he
            // descends until clash, then stays at grind height until burst.
            if (swapped && fixedAge < combo["clash"])
            {
                //Eased down from above the target to grind height.
                float descent = Mathf.Pow((fixedAge - combo["swap"]) / Mathf.Max(0.05f, combo["clash"] - combo["swap"]), 2f);
                // Because the time ratio is squared, halfway from swap to clash gives descent
                // 0.25, a quarter of the drop. The 0.05 floor guards against a zero span.
                Track(Vector3.Lerp(overPoint, target + Vector3.up * grindHeight, descent), 150f);
            }
            else if (swapped && fixedAge < combo["burst"])
            {
                Track(target + Vector3.up * grindHeight, 150f);
            }
            else
            {
                Hold();
            }
            Face(forward);
        }

        /// <summary>
        /// The seal, with the four clones puffing in at their stands.
        /// </summary>
        private void Seal()
        {
            PlayCrossfade("FullBody, Override", "CloneSeal", "Roll.playbackRate", 0.4f, 0.05f);
            Util.PlaySound(ShippudenSounds.clonePuff, gameObject);

            Transform model = GetModelTransform();
            // Clones spawn already sealing, each facing forward from its stand with a puff. from
            // records that stand as the start of its run.
            for (int k = 0; k < clones; k++)
            {
                Vector3 spot = KizunaCombos.SwapCloneStand(combo, target, forward, k);
                ScenicClone copy = ScenicClone.Spawn(model, "SealClone", 0f, sealClip / 0.4f, 0f);
                if (copy)
                {
                    copy.transform.SetPositionAndRotation(spot, Quaternion.LookRotation(forward));
                    Puff(spot + Vector3.up, 1f);
                    row[k] = new ShadowSwapNaruto.RowClone { clone = copy, from = spot };
                }
            }
        }

        private void Form()
        {
            // Clone spheres hang from the hand bone, so they travel with the run.
            formed = true;
            PlayCrossfade("FullBody, Override", "RasenganForm", "Roll.playbackRate", 0.5f, 0.08f);
            Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);
            Transform at = FindModelChild("RasenganPoint");
            if (at && ShippudenAssets.rasenganOrbPrefab)
            {
                orb = Object.Instantiate(ShippudenAssets.rasenganOrbPrefab, at);
                orb.transform.localPosition = Vector3.zero;
                orb.transform.localScale = Vector3.one * 1.4f * 0.3f;
            }

            foreach (ShadowSwapNaruto.RowClone each in row)
            {
                if (each == null || !each.clone) continue;
                each.clone.Play("RasenganFormClone", 1f, 0f);
                Transform hand = FindBone(each.clone.transform, cloneHand);
                if (hand && ShippudenAssets.rasenganOrbPrefab)
                {
                    each.orb = Object.Instantiate(ShippudenAssets.rasenganOrbPrefab, hand);
                    each.orb.transform.localPosition = Vector3.zero;
                    each.orb.transform.localScale = Vector3.zero;
                }
            }
        }

        /// <summary>As <see cref="RasenTarenganNaruto"/> finds the hand.</summary>
        private static Transform FindBone(Transform root, string name)
        {
            foreach (Transform bone in root.GetComponentsInChildren<Transform>(true))
                if (bone.name == name) return bone;
            return null;
        }

        /// <summary>All clones start their run.</summary>
        private void Run()
        {
            // running lets Update pose the clones; their run time is measured from the run timing,
            // not from this call.
            running = true;
            foreach (ShadowSwapNaruto.RowClone each in row)
                if (each != null && each.clone) each.clone.Play("RasenganDashClone", 1.2f, 0f);
            Util.PlaySound(ShippudenSounds.rasenganDash, gameObject);
            StormVoice.Say(gameObject, NarutoVoiceLines.Rasengan, 1f, true);
        }

        /// <summary>
        /// Clone k's place at <paramref name="time"/> seconds into the run.
        /// The front pair run straight to their strike spots; the back pair
        /// arrive at their stands shortly before the swap.
        /// </summary>
        private Vector3 CloneAt(int k, float time)
        {
            // Depends only on time since the run timing, so Update can sample it twice to get a
            // heading.
            ShadowSwapNaruto.RowClone each = row[k];
            if (k < 2)
            {
                Vector3 spot = KizunaCombos.SwapCloneSpot(combo, target, forward, k);
                // The front pair reach their strike spot at runTime and stay there while the clamp
                // holds at 1.
                return Vector3.Lerp(each.from, spot, Mathf.Clamp01(time / combo["runTime"]));
            }

            // The back pair spread their run over the span from run to swap minus readyLead, with
            // a 0.1 s floor, so they arrive readyLead seconds before the swap. Run 1.0 and swap
            // 2.0 give 0.88 s.
            float fly = Mathf.Clamp01(time / Mathf.Max(0.1f, combo["swap"] - readyLead - combo["run"]));
            // Clone 2 ends at overPoint, where Swap then puts Naruto while moving this clone to
            // his stand.
            if (k == 2)
            {
                //An arc up to the point above the target, peaking 3 m high.
                return Vector3.Lerp(each.from, overPoint, fly) + Vector3.up
                    * (4f * leapArc * fly * (1f - fly));
            }

            //k == 3: a quadratic Bezier from its spot, bowed out to the
            //right of the target, to the stand behind it.
            Vector3 behind = KizunaCombos.SwapBehind(combo, target, forward);
            // At fly 0.5 the point is a quarter of from, half of sideways and a quarter of behind.
            // The curve therefore bends toward sideways without passing through it unless the ends
            // lie there too.
            Vector3 sideways = target + right * runBow;
            float inv = 1f - fly;
            return Kizuna.Ground(
                each.from * (inv * inv) + sideways * (2f * inv * fly) + behind * (fly * fly),
                4f, 8f);
        }

        private void CloneStrike(ShadowSwapNaruto.RowClone each, int k)
        {
            each.struck = true;
            Vector3 spot = KizunaCombos.SwapCloneSpot(combo, target, forward, k);
            // The hit centre is 60% of the way from the strike spot to the target and one metre
            // up, while the puff stays at the spot.
            Vector3 at = Vector3.Lerp(spot, target, 0.6f) + Vector3.up;
            if (each.clone)
            {
                each.clone.Play("RasenganHitClone", 1.5f, 0f);
                if (each.orb) Object.Destroy(each.orb, 0.1f);
                Object.Destroy(each.clone.gameObject, 0.3f);
                // Clearing the reference while the object lives 0.3 s longer keeps Update, Place,
                // Burst and OnExit off a clone that is about to be destroyed.
                each.clone = null;
                Puff(spot + Vector3.up, 1f);
            }

            if (isAuthority)
            {
                DamageTypeCombo damage = DamageTypeCombo.GenericSpecial;
                damage.damageType |= DamageType.Stun1s;
                // A smaller blast with a one-second stun. Unlike Burst, it assigns no bonus force.
                BlastAttack blast = FinalBlast(damage);
                blast.position = at;
                blast.radius = combo["cloneRadius"];
                blast.baseDamage = damageStat * combo["cloneDamage"];
                blast.baseForce = 450f;
                blast.procCoefficient = 0.7f;
                blast.Fire();
            }
            if (ShippudenAssets.rasenganBlastEffect)
                EffectManager.SpawnEffect(ShippudenAssets.rasenganBlastEffect, new EffectData
                {
                    origin = at,
                    scale = combo["cloneRadius"] * 0.55f
                }, transmit: false);
            if (ShippudenAssets.rasenganBlastSoundEvent)
                EffectManager.SimpleSoundEffect(ShippudenAssets.rasenganBlastSoundEvent.index, at, transmit: false);
            // The shake reaches three times the combo radius.
            ShakeEmitter.CreateSimpleShakeEmitter(at, new Wave { amplitude = 1.8f, frequency = 25f, cycleOffset = 0f }, 0.2f, combo.radius * 3f, true);
        }

        /// <summary>
        /// Naruto teleports above the target, and the back pair take his
        /// stand and the one on the other side.
        /// </summary>
        private void Swap()
        {
            // Only the authority moves the body. Zeroing the velocity and ungrounding for 0.1 s
            // keep leftover motion or grounding from pulling Naruto off overPoint before the
            // descent takes over.
            swapped = true;
            if (isAuthority)
            {
                TeleportHelper.TeleportBody(characterBody, overPoint);
                if (characterMotor)
                {
                    characterMotor.velocity = Vector3.zero;
                    characterMotor.Motor.ForceUnground(0.1f);
                }
            }
            PlayCrossfade("FullBody, Override", "RasenganAirFall", 0.03f);
            Util.PlaySound(ShippudenSounds.rasenganDash, gameObject);

            // Clone 2 takes the stand Naruto just left and clone 3 the matching stand on the other
            // side. Update stops posing them now that swapped is set.
            Place(row[2], stand);
            Place(row[3], KizunaCombos.SwapStand(combo, target, forward, right: false));
        }

        /// <summary>
        /// Puts a clone at its stand, facing forward, with its sphere gone
        /// and sealing.
        /// </summary>
        private void Place(ShadowSwapNaruto.RowClone each, Vector3 spot)
        {
            // Skips a missing or already-cleared clone. The orb reference is nulled so Update
            // stops growing it.
            if (each == null || !each.clone) return;
            if (each.orb) Object.Destroy(each.orb);
            each.orb = null;
            each.clone.transform.SetPositionAndRotation(spot, Quaternion.LookRotation(forward));
            each.clone.Play("SealClone", 0.6f, 0f);
        }

        /// <summary>
        /// Start of the grind: a flash, a voice line and a shake lasting
        /// until the burst.
        /// </summary>
        private void Clash()
        {
            // The animation value is 1.1 times the grind span, and the shake below lasts exactly
            // that span, so the grind effects run until the burst.
            PlayCrossfade("FullBody, Override", "RasenganHit", "Roll.playbackRate",
                (combo["burst"] - combo["clash"]) * 1.1f, 0.03f);
            if (ShippudenAssets.rasenganBlastEffect)
                EffectManager.SpawnEffect(ShippudenAssets.rasenganBlastEffect, new EffectData
                {
                    origin = target + Vector3.up * grindHeight,
                    scale = 2f
                }, transmit: false);
            Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);
            StormVoice.Say(gameObject, NarutoVoiceLines.Rasengan, 1f, true);
            ShakeEmitter.CreateSimpleShakeEmitter(target, new Wave { amplitude = 2.5f, frequency = 25f, cycleOffset = 0f }, combo["burst"] - combo["clash"], combo.radius * 3f, true);
        }

        /// <summary>One grind tick, with no effect of its own.</summary>
        private void Grind(int index)
        {
            //Every other tick is heard.
            if (index % 2 == 1 && ShippudenAssets.rasenganBlastSoundEvent)
                EffectManager.SimpleSoundEffect(ShippudenAssets.rasenganBlastSoundEvent.index, target, transmit: false);
            // The sound plays on each instance that runs this; only the damage is left to the
            // authority. Ticks carry no stun, and the negative base force draws hit bodies toward
            // the blast centre.
            if (!isAuthority) return;
            BlastAttack blast = FinalBlast(DamageTypeCombo.GenericSpecial);
            blast.position = target + Vector3.up;
            blast.radius = combo["tickRadius"];
            blast.baseDamage = damageStat * combo["tickDamage"];
            blast.baseForce = -300f;
            blast.procCoefficient = 0.5f;
            blast.Fire();
        }

        public override void Update()
        {
            base.Update();
            if (combo == null) return;

            //The clones' runs, each turned along its path.
            if (running && !swapped)
            {
                float time = age - combo["run"];
                for (int k = 0; k < clones; k++)
                {
                    ShadowSwapNaruto.RowClone each = row[k];
                    if (each == null || !each.clone) continue;
                    Vector3 spot = CloneAt(k, time);
                    // The heading comes from the path point 0.05 s ahead, flattened. When that
                    // step is tiny, the clone keeps its current rotation.
                    Vector3 step = CloneAt(k, time + 0.05f) - spot;
                    step.y = 0f;
                    Quaternion facing = step.sqrMagnitude > 0.0001f ? Quaternion.LookRotation(step) : each.clone.transform.rotation;
                    //The back pair turn to the target shortly before the swap.
                    if (k >= 2 && time >= combo["swap"] - readyLead - combo["run"])
                        facing = Quaternion.LookRotation(Kizuna.Level(target - spot, forward));
                    each.clone.transform.SetPositionAndRotation(spot, facing);
                }
            }

            // Until Form runs there are no spheres to grow.
            if (!formed) return;

            if (orb)
            {
                float full = orbSize * 1.4f;
                orb.transform.localScale = Vector3.one * Mathf.MoveTowards(orb.transform.localScale.x, full, full * 0.9f * Time.deltaTime);
            }

            //The clones' spheres grow to their full size.
            float cloneFull = cloneOrbSize * 1.4f;
            foreach (ShadowSwapNaruto.RowClone each in row)
                if (each != null && each.orb)
                    each.orb.transform.localScale = Vector3.one * Mathf.MoveTowards(each.orb.transform.localScale.x, cloneFull, cloneFull * 2.5f * Time.deltaTime);
        }

        private void Burst()
        {
            // 0.3 / 0.333... is 0.9. As in the front strikes, position, radius and damage come
            // from FinalBlast, and only the forces are set here.
            PlayCrossfade("FullBody, Override", "RasenganAirLand", "Roll.playbackRate", 0.3f / 0.33333334f, 0.04f);
            if (orb) Object.Destroy(orb);

            if (isAuthority)
            {
                DamageTypeCombo damage = DamageTypeCombo.GenericSpecial;
                damage.damageType |= DamageType.Stun1s;
                BlastAttack blast = FinalBlast(damage);
                blast.baseForce = 1800f;
                blast.bonusForce = Vector3.up * launchForce;
                blast.Fire();
            }
            if (ShippudenAssets.rasenganBlastEffect)
                EffectManager.SpawnEffect(ShippudenAssets.rasenganBlastEffect, new EffectData
                {
                    origin = target + Vector3.up,
                    scale = combo.radius * 0.75f
                }, transmit: false);
            if (ShippudenAssets.impactEffect)
                EffectManager.SpawnEffect(ShippudenAssets.impactEffect, new EffectData
                {
                    origin = target,
                    scale = combo.radius * 0.65f
                }, transmit: false);
            if (ShippudenAssets.rasenganBlastSoundEvent)
                EffectManager.SimpleSoundEffect(ShippudenAssets.rasenganBlastSoundEvent.index, target, transmit: false);
            ShakeEmitter.CreateSimpleShakeEmitter(target, new Wave { amplitude = 5f, frequency = 25f, cycleOffset = 0f }, 0.6f, combo.radius * 4f, true);
            // Remaining clones vanish with a puff, and their references are cleared so OnExit does
            // not vanish them again.
            foreach (ShadowSwapNaruto.RowClone each in row)
            {
                if (each != null && each.clone) each.clone.Vanish(puff: true);
                if (each != null) each.clone = null;
            }
        }

        public override void OnExit()
        {
            // Catches the sphere and any clones still standing if the state ends before Burst.
            if (orb) Object.Destroy(orb);
            foreach (ShadowSwapNaruto.RowClone each in row)
                if (each != null && each.clone) each.clone.Vanish(puff: true);
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }

        /// <summary>
        /// from is the sealing stand where the run starts; struck keeps the front-pair strike to
        /// one; clone and orb are nulled once gone.
        /// </summary>
        private class RowClone
        {
            public ScenicClone clone;
            public GameObject orb;
            public Vector3 from;
            public bool struck;
        }
    }
}
