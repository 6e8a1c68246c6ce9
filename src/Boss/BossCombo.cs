/*
 * Runs a four-blow melee string as one state. Next sets up each blow: it re-aims, times the clip
 * to a set duration and spawns clone animations for that blow. FixedUpdate then moves the body by
 * the clip's root motion and calls Strike once at the hit time. It chains to the next blow, or
 * after the last blow to a recovery hold before main. The per-blow tables are indexed by blow, so
 * they must all be the same length.
 */
using EntityStates;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
	// the four-blow string
	public class BossCombo : BossState
	{
		/// <summary>
		/// Parallel per-blow tables indexed by blow; a null clone entry means that blow spawns no
		/// clone.
		/// </summary>
		static readonly string[] states = { "Uzumaki1", "Uzumaki2", "Uzumaki3", "Uzumaki4" };
		static readonly string[] takes = { "cmb00", "cmb01", "cmb02", "cmb09" };
		static readonly string[][] clones =
		{
			null, new[] { "Uzumaki2Clone" }, new[] { "Uzumaki3Clone" },
			new[] { "Uzumaki4Clone1", "Uzumaki4Clone2" }
		};

		int blow = -1;
		float blowStart;
		float duration;
		float hitAt;
		float rootTime;
		/// <summary>
		/// Clip seconds per real second, used for root-motion sampling and clone playback so both
		/// match the body's animation.
		/// </summary>
		float clipRate;
		bool struck;
		bool paced;
		bool recovering;

		public override void OnEnter()
		{
			base.OnEnter();
			Next();
		}

		void Next()
		{
			blow++;
			blowStart = base.fixedAge;
			struck = false;
			rootTime = 0;

			// The opener may turn fully toward the target; later blows turn at most comboTurn
			// degrees.
			var target = TargetBody;
			if (target)
				Turn(target.footPosition, blow == 0 ? 180f : NarutoBossValues.comboTurn);

			var clipLength = ShippudenAnimator.ClipLength(states[blow]);
			// The opener plays its clip so its hit fraction lands at comboWindup, then FixedUpdate
			// re-paces the rest. For example, windup 0.6, hit fraction 0.4 and duration 1.0 give a
			// clip played over 1.5 s that hits at 0.6 s. The remaining 60% then takes 0.6 s, so
			// duration is 1.2 s.
			if (blow == 0)
			{
				hitAt = NarutoBossValues.comboWindup;
				duration = NarutoBossValues.comboWindup + NarutoBossValues.comboDurations[0]
					* (1 - NarutoBossValues.comboHits[0]);
				clipRate = clipLength * NarutoBossValues.comboHits[0] / NarutoBossValues.comboWindup;
				Play(states[0], NarutoBossValues.comboWindup / NarutoBossValues.comboHits[0], 0.12f);
			}
			else
			{
				duration = NarutoBossValues.comboDurations[blow];
				hitAt = duration * NarutoBossValues.comboHits[blow];
				clipRate = clipLength / duration;
				Play(states[blow], duration, 0.06f);
				Util.PlaySound(ShippudenSounds.comboSwing, base.gameObject);
			}

			if (blow == states.Length - 1)
				Say(NarutoVoiceLines.Finisher, false);
			else
				StormVoice.Say(base.gameObject, NarutoVoiceLines.Grunt, 0.4f, false);

			if (clones[blow] != null)
				foreach (var take in clones[blow])
					Components.ScenicClone.Spawn(GetModelTransform(), take,
						ShippudenAnimator.ClipLength(take) / clipRate, clipRate, 0f);
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();
			var swing = base.fixedAge - blowStart;

			if (recovering)
			{
				Hold();
				if (base.isAuthority && swing >= NarutoBossValues.comboRecover)
					outer.SetNextStateToMain();
				return;
			}

			if (blow == 0 && !paced && swing >= hitAt)
			{
				paced = true;
				clipRate = ShippudenAnimator.ClipLength(states[0]) / NarutoBossValues.comboDurations[0];
				Pace(states[0], NarutoBossValues.comboDurations[0]);
				Util.PlaySound(ShippudenSounds.comboSwing, base.gameObject);
			}

			// Horizontal motion is cleared so the blow moves by root motion alone. That motion is
			// sampled from the take between rootTime and the advanced clip time, then scaled by
			// 2.5.
			if (base.isAuthority && base.characterMotor)
			{
				base.characterMotor.moveDirection = Vector3.zero;
				base.characterMotor.velocity = new Vector3(
					0, Mathf.Min(0, base.characterMotor.velocity.y), 0);

				var now = rootTime + Time.fixedDeltaTime * clipRate;
				base.characterMotor.rootMotion +=
					StormRootMotion.Delta(takes[blow], rootTime, now, Forward)
					* 2.5f;
				rootTime = now;
			}

			// Checked before the duration test, so a hit at the very end of a blow still lands
			// before the next blow starts.
			if (!struck && swing >= hitAt)
			{
				struck = true;
				Strike();
			}

			if (swing >= duration)
			{
				if (blow < states.Length - 1)
					Next();
				else
				{
					recovering = true;
					blowStart = base.fixedAge;
				}
			}
		}

		void Strike()
		{
			if (!NetworkServer.active)
				return;

			var last = blow == states.Length - 1;
			// The sector's apex sits 1.5 units behind the body core and reaches 8.5 units. The
			// finisher has its own half-angle and pushes 3600 forward plus 700 up; other blows
			// push 600 forward.
			var apex = base.characterBody.corePosition - Forward * 1.5f;
			var forward = Forward;
			var halfAngle = last ? NarutoBossValues.comboLastHalfAngle : NarutoBossValues.comboHalfAngle;

			const float ThudForce = 600f;
			const float FinisherForce = 3600f;
			const float FinisherLift = 700f;

			var hit = BossStrike.Hit(base.characterBody,
				body => BossStrike.InSector(apex, forward,
					8.5f,
					halfAngle, body, 6f),
				NarutoBossValues.comboDamages[blow],
				body => last ? forward * FinisherForce + Vector3.up * FinisherLift
					: forward * ThudForce,
				DamageTypeCombo.GenericPrimary,
				1f,
				null,
				ShippudenAssets.hitSparkEffect);

			if (hit > 0)
			{
				EffectManager.SimpleSoundEffect(
					(last ? ShippudenAssets.comboFinisherHitSoundEvent
						: ShippudenAssets.comboHitSoundEvent).index,
					base.characterBody.corePosition, true);
				if (last)
					BossStrike.Shake(base.characterBody.corePosition, 2f, 0.3f, 30f);
			}
		}

		public override void OnExit()
		{
			Release(0.15f);
			base.OnExit();
		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.PrioritySkill;
		}
	}
}
