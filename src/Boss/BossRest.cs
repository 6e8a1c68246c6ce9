/*
 * Holds the boss in place for duration seconds, optionally playing a pose clip stretched over that
 * time, then returns to main.
 */
using RoR2;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
	// the breathers between his moves
	public class BossRest : BossState
	{
		public float duration = 1f;
		public string pose = "";

		public override void OnEnter()
		{
			base.OnEnter();
			if (!string.IsNullOrEmpty(pose))
				Play(pose, duration, 0.12f);
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();
			Hold();
			if (base.isAuthority && base.fixedAge >= duration)
				outer.SetNextStateToMain();
		}

		public override void OnExit()
		{
			// The override layer is released only if a pose was played.
			if (!string.IsNullOrEmpty(pose))
				Release(0.25f);
			base.OnExit();
		}

		public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
		{
			return EntityStates.InterruptPriority.PrioritySkill;
		}

		public override void OnSerialize(NetworkWriter writer)
		{
			base.OnSerialize(writer);
			writer.Write(duration);
			// A null pose is sent as an empty string so the reader always gets a string.
			writer.Write(pose ?? "");
		}

		public override void OnDeserialize(NetworkReader reader)
		{
			base.OnDeserialize(reader);
			duration = reader.ReadSingle();
			pose = reader.ReadString();
		}
	}
}
