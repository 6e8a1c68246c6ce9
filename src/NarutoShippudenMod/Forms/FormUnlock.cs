using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Forms
{
	// The unlock condition for a form: the player beat Mithrix without the form gauge ever
	// running dry.
	public static class FormUnlock
	{
		private static BodyIndex mithrix = BodyIndex.None;

		// Whether the victim is Mithrix's final body; its index is looked up once.
		public static bool IsMithrixDefeated(DamageReport report)
		{
			if (report == null || report.victimBodyIndex == BodyIndex.None)
				return false;

			// While the catalog has no such body, the lookup is repeated on every call.
			if (mithrix == BodyIndex.None)
				mithrix = BodyCatalog.FindBodyIndex("BrotherHurtBody");

			return mithrix != BodyIndex.None && report.victimBodyIndex == mithrix;
		}

		public static bool Met(DamageReport report, NetworkUser user)
		{
			var master = user ? user.master : null;
			// A null user, or one with no master, never meets the condition.
			return master && IsMithrixDefeated(report) && !FormGauge.RanDry(master);
		}
	}
}
