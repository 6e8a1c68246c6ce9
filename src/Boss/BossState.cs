/*
 * Base for the boss's states. It provides shared helpers for animation on the full-body override
 * layer, facing, position control and voice, plus a network-synced target. Play and Pace drive the
 * same playback-rate parameter, so Pace can retime a clip that Play started. Hold and PlaceFeet
 * act only on the authority.
 */
using KizunaMod;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
	public abstract class BossState : EntityStates.BaseState
	{
		public GameObject target;

		protected CharacterBody TargetBody
		{
			get
			{
				if (!target)
					return null;
				return target.GetComponent<CharacterBody>();
			}
		}

		protected bool Four
		{
			get { return NarutoBoss.IsFourTails(base.characterBody); }
		}

		/// <summary>
		/// Resolves state to a playable clip, using fallback when needed, and plays it to span
		/// duration seconds, with a 0.05 s floor.
		/// </summary>
		protected void Play(string state, float duration, float crossfade = 0.08f, string fallback = "BufferEmpty")
		{
			var animator = base.GetModelAnimator();
			string clip = ShippudenAnimator.Resolve(animator, "FullBody, Override", state, fallback);
			PlayCrossfade("FullBody, Override", clip, "Roll.playbackRate",
				Mathf.Max(0.05f, duration), crossfade);
		}

		protected void Release(float crossfade = 0.2f)
		{
			PlayCrossfade("FullBody, Override", "BufferEmpty", crossfade);
		}

		protected void Face(Vector3 point)
		{
			var direction = BossStrike.Flat(point - base.transform.position);
			// Horizontal offsets under 0.1 units leave the facing unchanged.
			if (base.characterDirection && direction.sqrMagnitude > 0.01f)
				base.characterDirection.forward = direction.normalized;
		}

		/// <summary>
		/// Rotates toward point by at most the given degrees; with 30 and a target 90° away, facing
		/// ends 30° from where it was.
		/// </summary>
		protected void Turn(Vector3 point, float most)
		{
			var direction = BossStrike.Flat(point - base.transform.position);
			if (base.characterDirection && direction.sqrMagnitude > 0.01f)
			{
				var turned = Vector3.RotateTowards(
					Forward, direction.normalized, most * Mathf.Deg2Rad, 0);
				base.characterDirection.forward = turned;
			}
		}

		protected void Pace(string state, float duration)
		{
			var animator = base.GetModelAnimator();
			if (animator)
				animator.SetFloat("Roll.playbackRate",
					ShippudenAnimator.ClipLength(state) / Mathf.Max(0.05f, duration));
		}

		/// <summary>
		/// Horizontal facing, normalized; world forward is used if facing is vertical or unset.
		/// </summary>
		protected Vector3 Forward
		{
			get
			{
				var look = base.characterDirection
					? base.characterDirection.forward
					: base.transform.forward;
				look.y = 0;
				return look.sqrMagnitude > 0.001f ? look.normalized : Vector3.forward;
			}
		}

		protected void Hold()
		{
			if (!base.isAuthority || !base.characterMotor)
				return;

			base.characterMotor.moveDirection = Vector3.zero;
			// Horizontal motion is cleared but downward speed is kept, so a held boss still falls.
			base.characterMotor.velocity = new Vector3(
				0, Mathf.Min(0, base.characterMotor.velocity.y), 0);
		}

		protected void PlaceFeet(Vector3 feet)
		{
			if (!base.isAuthority || !base.characterMotor)
				return;

			base.characterMotor.moveDirection = Vector3.zero;
			base.characterMotor.velocity = Vector3.zero;
			// Keeps the offset from transform to feet so the feet, not the pivot, end on the
			// point.
			var offset = base.transform.position - base.characterBody.footPosition;
			base.characterMotor.Motor.SetPosition(feet + offset, false);
		}

		// far enough that he clears the body, near enough that he does the work
		protected Vector3 Short(Vector3 from, Vector3 to)
		{
			var along = BossStrike.Flat(to - from);
			// Clearance is body radius with a 1.5 floor, plus 2; radius 1 gives 3.5 units.
			var clears = Mathf.Max(base.characterBody.radius, 1.5f) + 2f;
			along = along.sqrMagnitude > 0.25f ? along.normalized : Forward;

			// Tries the near side first, then the far side, casting 8 units down from 4 above. A
			// hit within 3 units of the target's height is used; otherwise the target point itself
			// is returned.
			foreach (var sign in new[] { -1f, 1f })
			{
				var point = to + along * clears * sign + Vector3.up * 4f;
				RaycastHit hit;
				if (Physics.Raycast(point, Vector3.down, out hit, 8f,
					LayerIndex.world.mask, QueryTriggerInteraction.Ignore)
					&& Mathf.Abs(hit.point.y - to.y) < 3f)
					return hit.point;
			}

			return to;
		}

		protected Transform Child(string name)
		{
			return FindModelChild(name);
		}

		protected void Say(string[] lines, bool important = true)
		{
			StormVoice.Say(base.gameObject, lines, 1f, important);
		}

		protected Vector3 FloorCenter
		{
			get
			{
				var boss = base.characterBody;
				return KizunaArena.current != null
					? KizunaArena.current.center
					: boss.footPosition;
			}
		}

		public override void OnSerialize(NetworkWriter writer)
		{
			base.OnSerialize(writer);
			writer.Write(target);
		}

		public override void OnDeserialize(NetworkReader reader)
		{
			base.OnDeserialize(reader);
			target = reader.ReadGameObject();
		}
	}
}
