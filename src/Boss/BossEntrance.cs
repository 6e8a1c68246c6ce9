/*
 * Plays the boss's arrival: the hidden, invincible body drops from entranceHeight onto a ground
 * point and lands with a damaging blast. It then seals to summon a clone army before returning to
 * main. OnEnter hides the model and starts a cinematic. FixedUpdate shows the model after 0.12 s
 * and drives the fall, Land does the impact, and OnExit undoes the hiding, the invincibility buff
 * and the cinematic.
 */
using EntityStates;
using KizunaMod;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
	public class BossEntrance : BossState
	{
		private Vector3 landing;
		private bool landed;
		private bool sealed_;
		private bool shown;
		private float landedAt;
		private float clip;

		public override void OnEnter()
		{
			base.OnEnter();
			// The ground point is fixed here; the fall, the blast and the nearest-player test all
			// use it.
			landing = BossVfx.Ground(base.characterBody.footPosition, 3f, 10f);
			clip = 2f;

			if (NetworkServer.active)
				base.characterBody.AddBuff(RoR2Content.Buffs.HiddenInvincibility);

			if (base.modelLocator && base.modelLocator.modelTransform)
				base.modelLocator.modelTransform.gameObject.SetActive(false);

			if (base.isAuthority && base.characterMotor)
			{
				base.characterMotor.Motor.ForceUnground(0.2f);
				PlaceFeet(landing + Vector3.up * NarutoBossValues.entranceHeight);
			}

			var target = NearestPlayer();
			if (target)
				Face(target.footPosition);

			// The cinematic covers the fall, the 2 s arrival clip and 1.5 s more.
			KizunaBossCinematic.Play(base.characterBody, KizunaBossCinematic.Kind.Arrival,
				NarutoBossValues.entranceFall + clip + 1f + 0.5f);
		}

		/// <summary>
		/// Returns the living player-controlled body closest to the landing point by squared
		/// distance, or null when there is none, in which case no facing is set.
		/// </summary>
		private CharacterBody NearestPlayer()
		{
			CharacterBody best = null;
			var nearest = float.PositiveInfinity;
			foreach (var body in CharacterBody.readOnlyInstancesList)
			{
				if (!body.isPlayerControlled || !body.healthComponent || !body.healthComponent.alive)
					continue;
				var distance = (body.corePosition - landing).sqrMagnitude;
				if (distance >= nearest)
					continue;
				nearest = distance;
				best = body;
			}
			return best;
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();

			// one frame in the air before the model comes back
			if (!shown && base.fixedAge > 0.12f)
			{
				shown = true;
				if (base.modelLocator && base.modelLocator.modelTransform)
					base.modelLocator.modelTransform.gameObject.SetActive(true);
				Play("CloneArrive", clip, 0.02f, "BufferEmpty");
			}

			if (!landed)
			{
				var fall = Mathf.Clamp01(base.fixedAge / NarutoBossValues.entranceFall);
				// Squaring the fall fraction makes the drop start slow and speed up; the clamp
				// ends it exactly on the landing point.
				PlaceFeet(Vector3.Lerp(landing + Vector3.up * NarutoBossValues.entranceHeight, landing, fall * fall));
				if (fall >= 1)
					Land();
				return;
			}

			Hold();
			var landAge = base.fixedAge - landedAt;

			// The seal fires at 44% of the arrival clip after touchdown, which is 0.88 s with clip
			// at 2.
			if (!sealed_ && landAge >= clip * 0.55f * 0.8f)
			{
				sealed_ = true;
				Play("BossSeal", 1f, 0.1f, "ShadowSeal");
				Say(NarutoVoiceLines.MultiClone, true);
				if (NetworkServer.active)
				{
					// Each living player beyond the first adds armyPerPlayer clones. Without a Run
					// this counts as one player, so only armyClones spawn. Each clone is dropped
					// facing the spots' center.
					int count = NarutoBossValues.armyClones + NarutoBossValues.armyPerPlayer * Mathf.Max(0,
						(Run.instance ? Run.instance.livingPlayerCount : 1) - 1);
					var spots = NarutoBossClones.ArmySpots(base.characterBody, count, out var center);
					foreach (var spot in spots)
						NarutoBossClones.Drop(base.characterBody, spot, BossStrike.Flat(center - spot));
				}
			}

			// Main resumes one second after the seal, on the authority only.
			if (base.isAuthority && sealed_ && landAge
				>= clip * 0.55f * 0.8f + 1f)
				outer.SetNextStateToMain();
		}

		void Land()
		{
			landed = true;
			landedAt = base.fixedAge;
			PlaceFeet(landing);

			Util.PlaySound(ShippudenSounds.diveKickLand, base.gameObject);
			Util.PlaySound(FourTailsSounds.craterLand, base.gameObject);

			// Sounds play everywhere; damage, effects and shake are server-side.
			if (!NetworkServer.active)
				return;

			BossStrike.Blast(base.characterBody, landing,
				NarutoBossValues.entranceRadius, NarutoBossValues.entranceDamage,
				NarutoBossValues.entranceForce, 600f,
				DamageTypeCombo.Generic, 1f);

			if (ShippudenAssets.impactEffect)
				EffectManager.SpawnEffect(ShippudenAssets.impactEffect,
					new EffectData { origin = landing, scale = 8f },
					true);

			if (FourTailsContent.slamEffect)
				EffectManager.SpawnEffect(FourTailsContent.slamEffect,
					new EffectData { origin = landing, scale = 6.4f },
					true);

			BossStrike.Shake(landing, 3f, 0.5f, 80f);
		}

		public override void OnExit()
		{
			KizunaBossCinematic.Stop(base.characterBody);

			if (base.modelLocator && base.modelLocator.modelTransform)
				base.modelLocator.modelTransform.gameObject.SetActive(true);

			if (NetworkServer.active && base.characterBody.HasBuff(RoR2Content.Buffs.HiddenInvincibility))
				base.characterBody.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);

			Release();
			base.OnExit();
		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return (InterruptPriority)9;
		}
	}
}
