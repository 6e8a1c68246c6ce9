/*
 * Leaps the boss in a planned arc to a grounded point near destination, lands with an area blast,
 * and holds for leapRecover before main. KizunaLeap.Plan builds the arc once, and FixedUpdate
 * samples it each frame by flight fraction. The four-tails form uses its own clips and also starts
 * a puddle run on landing.
 */
using EntityStates;
using KizunaMod;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
	public class BossLeap : BossState
	{
		public Vector3 destination;
		public int phase = 1;
		private Vector3 to;
		private KizunaLeap leap;
		private float duration;
		private bool landed;
		private bool falling;
		private float landedAt;

		public override void OnEnter()
		{
			base.OnEnter();
			// Short picks a grounded point one body clearance before the destination, or past it,
			// falling back to the destination itself.
			to = Short(base.characterBody.footPosition, BossVfx.Ground(destination, 6f, 30f));
			leap = KizunaLeap.Plan(base.characterBody.footPosition, to, NarutoBossValues.leapSpeed, NarutoBossValues.leapMinTime, NarutoBossValues.leapMaxTime, -1f);
			duration = leap.Duration;

			Face(to);
			// The four-tails clip spans the whole flight; the other form plays a 0.5 s jump and
			// switches to a fall clip once the arc descends.
			if (Four)
				Play("BossFourLeap", duration, 0.05f, "FourLeapStart");
			else
				Play("BossJump", 0.5f, 0.05f, "CloneArrive");

			Util.PlaySound("Play_acrid_shift_jump", base.gameObject);
			if (Four)
				Say(NarutoVoiceLines.FourLeap, false);

			if (base.isAuthority && base.characterMotor)
				base.characterMotor.Motor.ForceUnground(0.2f);
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();

			if (landed)
			{
				Hold();
				if (base.isAuthority && base.fixedAge - landedAt >= NarutoBossValues.leapRecover)
					outer.SetNextStateToMain();
				return;
			}

			var progress = Mathf.Clamp01(base.fixedAge / duration);
			// `progress` is the fraction of flight time, clamped so the last frame lands exactly.
			PlaceFeet(leap.At(progress));

			if (!falling && leap.Falling(progress))
			{
				falling = true;
				if (!Four)
					Play("BossFall", 1f, 0.15f, "DiveKickFall");
			}

			if (progress >= 1f)
				Land();
		}

		private void Land()
		{
			landed = true;
			landedAt = base.fixedAge;
			PlaceFeet(to);
			Play(Four ? "FourLand" : "Land", 0.45f, 0.05f);
			Util.PlaySound(ShippudenSounds.diveKickLand, base.gameObject);

			if (!NetworkServer.active)
				return;

			var reach = NarutoBossValues.leapRadius;
			BossStrike.Blast(base.characterBody, to, reach, NarutoBossValues.leapDamage, NarutoBossValues.leapForce, 400f,
				DamageTypeCombo.Generic, 1f);

			if (ShippudenAssets.impactEffect)
				EffectManager.SpawnEffect(ShippudenAssets.impactEffect,
					new EffectData { origin = to, scale = reach },
					true);
			BossStrike.Shake(to, 2f, 0.3f, 50f);

			if (Four)
				BossStrike.PuddleRun.Begin(base.characterBody, to, NarutoBossValues.puddleRadius);
		}

		public override void OnExit()
		{
			Release(0.15f);
			base.OnExit();
		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			// Only death-level interrupts can end the leap early.
			return InterruptPriority.Death;
		}

		/// <summary>
		/// Writes destination and phase in the same order OnDeserialize reads them; the two must
		/// stay in step.
		/// </summary>
		public override void OnSerialize(NetworkWriter writer)
		{
			base.OnSerialize(writer);
			writer.Write(destination);
			writer.Write(phase);
		}

		public override void OnDeserialize(NetworkReader reader)
		{
			base.OnDeserialize(reader);
			destination = reader.ReadVector3();
			phase = reader.ReadInt32();
		}
	}
}
