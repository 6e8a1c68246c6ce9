/*
 * Catapults the boss into the air, forms an orb at the peak, then dives at the target and blasts
 * the landing area. FixedUpdate steps through phases gated by flags set in order (launched,
 * formed, diving, landed), each with its own start time. Each phase returns early, so only one
 * runs per frame. The orb is made on forming and destroyed on landing, or on exit if the state
 * ends first.
 */
using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
	public class BossSkyJump : BossState, IRasenganCast
	{
		/// <summary>
		/// Seconds of ground windup before lift-off.
		/// </summary>
		private const float catapult = 0.9f;

		private Vector3 from;
		private Vector3 top;
		private Vector3 landing;
		private bool launched;
		private bool formed;
		private bool diving;
		private bool landed;
		private bool warned;
		private float launchAt;
		private float formAt;
		private float diveAt;
		private float landedAt;
		private GameObject orb;

		public override void OnEnter()
		{
			base.OnEnter();
			var target = TargetBody;
			if (target)
				Face(target.footPosition);

			from = base.characterBody.footPosition;
			Play("BossCatapult", 1.2f, 0.08f, "CloneArrive");
			ScenicClone.Spawn(GetModelTransform(), "BossCatapultClone", 1.2f, 1f, 0);
			Say(NarutoVoiceLines.Grunt, false);
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();

			if (landed)
			{
				Hold();
				if (base.isAuthority && base.fixedAge - landedAt >= NarutoBossValues.skyRest)
					outer.SetNextStateToMain();
				return;
			}

			if (!launched)
			{
				// still winding up on the ground; the body stays put
				Hold();
				if (base.fixedAge >= catapult)
				{
					launched = true;
					launchAt = base.fixedAge;

					var target = TargetBody;
					var aimFeet = target ? target.footPosition : from;
					// If the target is more than 6 units higher or lower, the peak moves 75% of
					// the way toward it; otherwise it sits over the start. Its height is skyHeight
					// above the higher of the two feet.
					top = Mathf.Abs(aimFeet.y - from.y) > 6f
						? Vector3.Lerp(from, aimFeet, 0.75f)
						: from;
					top.y = Mathf.Max(from.y, aimFeet.y) + NarutoBossValues.skyHeight;

					Play("BossFall", 1f, 0.1f, "DiveKickFall");
					Util.PlaySound("Play_acrid_shift_jump", base.gameObject);
					if (base.isAuthority && base.characterMotor)
						base.characterMotor.Motor.ForceUnground(0.2f);
				}
				return;
			}

			if (!formed)
			{
				var risen = Mathf.Clamp01((base.fixedAge - launchAt) / NarutoBossValues.skyRise);
				// The rise eases out: 1-(1-r)^2 reaches 0.75 at the halfway point and slows into
				// the peak.
				PlaceFeet(Vector3.Lerp(from, top, 1f - (1f - risen) * (1f - risen)));

				// On the first rising frame the server raises one warning circle at the target's
				// feet, locked to the target for skyLock.
				if (!warned && NetworkServer.active)
				{
					warned = true;
					var target = TargetBody;
					var aimFeet = target ? target.footPosition : from;
					BossVfx.Warn(BossVfx.Shape.Circle, aimFeet, Vector3.forward, 10f, 2.7f, BossVfx.red,
						0f, target ? target.gameObject : null, NarutoBossValues.skyLock);
				}

				if (risen >= 1f)
				{
					formed = true;
					formAt = base.fixedAge;
					Play("BossAirForm", 1f, 0.05f, "RasenganForm");
					ScenicClone.Spawn(GetModelTransform(), "BossAirFormClone",
						1f, 13f / 30f, 0);
					Util.PlaySound(ShippudenSounds.rasenganForm, base.gameObject);
					Say(NarutoVoiceLines.Rasengan, false);

					var point = FindModelChild("RasenganPoint");
					if (point && ShippudenAssets.rasenganOrbPrefab)
					{
						// Scale is reset to one so the measured mesh width is the orb's natural
						// size. Dividing 3 by it makes the orb about 3 units wide, and the 0.01
						// floor prevents division by zero. Without a mesh, width 1 gives scale 3.
						orb = Object.Instantiate(ShippudenAssets.rasenganOrbPrefab, point);
						orb.transform.localPosition = Vector3.zero;
						orb.transform.localScale = Vector3.one;
						var mesh = orb.GetComponentInChildren<MeshRenderer>();
						var width = mesh ? Mathf.Max(0.01f, mesh.bounds.size.x) : 1f;
						orb.transform.localScale = Vector3.one * 3f / width;
					}
				}
				return;
			}

			if (!diving)
			{
				PlaceFeet(top);
				if (base.fixedAge - formAt >= NarutoBossValues.skyForm)
				{
					diving = true;
					diveAt = base.fixedAge;
					var target = TargetBody;
					// The landing is chosen only after the hover, so it follows where the target
					// is then; with no target he comes down near his start.
					landing = Short(top, BossVfx.Ground(target ? target.footPosition : from, 4f, 60f));
					Face(landing);
					Play("RasenganAirFall", NarutoBossValues.skyDive, 0.05f);
					Util.PlaySound(ShippudenSounds.rasenganDash, base.gameObject);
				}
				return;
			}

			// The dive lasts 0.7 s and eases in, speeding up toward the ground.
			var falling = Mathf.Clamp01((base.fixedAge - diveAt) / 0.7f);
			PlaceFeet(Vector3.Lerp(top, landing, falling * falling));

			if (falling >= 1f)
				Land();
		}

		private void Land()
		{
			landed = true;
			landedAt = base.fixedAge;

			Play("RasenganAirLand", 0.8f, 0.03f);

			if (orb)
				Object.Destroy(orb);

			if (!NetworkServer.active)
				return;

			const float knock = NarutoBossValues.skyForce;
			const float lift = 800f;

			// Damage, knockback away from the landing with 800 lift, effects and shake are
			// server-only.
			BossStrike.Hit(base.characterBody,
				body => BossStrike.InCircle(landing, NarutoBossValues.skyRadius, body, 8f, 4f),
				NarutoBossValues.skyDamage,
				BossStrike.Away(landing, knock, lift),
				DamageTypeCombo.GenericSecondary,
				1f);

			if (ShippudenAssets.rasenganBlastEffect)
				EffectManager.SpawnEffect(ShippudenAssets.rasenganBlastEffect,
					new EffectData { origin = landing, scale = NarutoBossValues.skyRadius }, true);
			if (FourTailsContent.craterEffect)
				EffectManager.SpawnEffect(FourTailsContent.craterEffect,
					new EffectData { origin = landing, scale = 4f * 2f }, true);
			EffectManager.SimpleSoundEffect(ShippudenAssets.rasenganBlastSoundEvent.index, landing, true);

			BossStrike.Shake(landing, 4f, 0.6f, 90f);
		}

		public override void OnExit()
		{
			if (orb)
				Object.Destroy(orb);
			Release();
			base.OnExit();
		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.Death;
		}
	}
}
