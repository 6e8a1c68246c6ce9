using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Forms
{
	// A survivor's form energy: one bar per master, kept as a component on the server. Skills
	// bank charge with Add and entering the form spends it. `ranDry` is read by the unlock check.
	public class FormGauge : MonoBehaviour
	{
		public float value;
		public bool ranDry;

		public static bool RanDry(CharacterMaster master)
		{
			return master && master.GetComponent<FormGauge>() is FormGauge gauge && gauge.ranDry;
		}

		public static FormGauge Of(CharacterBody body)
		{
			// Server only: clients and masterless bodies get null. The component is created on
			// first access.
			if (!(body && body.master) || !NetworkServer.active)
				return null;

			if (!body.master.GetComponent<FormGauge>())
				return body.master.gameObject.AddComponent<FormGauge>();

			return body.master.GetComponent<FormGauge>();
		}

		public static void Add(CharacterBody body, float amount)
		{
			var gauge = Of(body);
			var definition = FormController.DefinitionOf(body);
			if (!gauge || definition == null || amount == 0)
				return;

			// Only gains are blocked while the form is up and scaled by mastery. Negative amounts
			// apply unscaled, form or not.
			if (amount > 0)
			{
				if (definition.formBuff && body.HasBuff(definition.formBuff))
					return;

				// mastery makes every gain fill the bar faster
				amount *= FormMastery.FillScale(body);
			}

			// For example, 90 plus a gain of 20 at scale 1.25 is 115, held at a gaugeMax of 100.
			gauge.value = Mathf.Clamp(gauge.value + amount, 0, definition.gaugeMax);
		}

		public static bool Spend(CharacterBody body, float amount)
		{
			var gauge = Of(body);
			// All or nothing: too little charge leaves the value untouched and returns false.
			if (!gauge || gauge.value < amount)
				return false;

			gauge.value -= amount;
			return true;
		}
	}
}
