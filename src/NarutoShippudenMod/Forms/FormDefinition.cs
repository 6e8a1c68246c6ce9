using BepInEx.Configuration;
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace NarutoShippudenMod.Forms
{
	// Everything that makes one form of one character: what it changes, what it swaps, and how.
	// Form controllers know this shape, not any one survivor, so forms share running code
	// instead of copying it.
	public class FormDefinition
	{
		public string bodyName;

		public SkillDef choice;

		// The buff the body carries while this form is up
		public BuffDef formBuff;

		// The buff whose count is the form's gauge as the HUD shows it
		public BuffDef gaugeBuff;

		// The damage multiplier per phase; a missing slot falls back to `power`
		public float[] phasePower;

		// The gauge's capacity
		public float gaugeMax = 100f;

		// What the gauge must hold to enter this form
		public float enterThreshold = 25f;
		public float drainPerSecond = 5f;

		/// <summary>
		/// A phase past the end of phasePower, a negative phase, or no array at all uses the flat
		/// `power`. For example, phase 2 with a two-entry array gets `power`.
		/// </summary>
		public float PowerOf(CharacterBody body)
		{
			int phase = Phase(body);
			return phasePower != null && phase >= 0 && phase < phasePower.Length ? phasePower[phase] : power;
		}

		// The form's damage multiplier while it is up
		public float power = 1f;

		public ConfigEntry<KeyboardShortcut> key;
		public SkillDef primary, secondary, utility, special;

		public System.Func<CharacterBody, string[]> skinRenderers;

		public string[] formRenderers = new string[0];

		public string[] normalRenderers = new string[0];

		public string nameToken, descriptionToken;
		public Sprite icon;
		public float modelScale = 1f;

		public System.Func<EntityState> enterState, exitState;

		public System.Action<CharacterBody> onServerEnter, onServerExit;
		public System.Action<CharacterBody, float> onServerLeftover;

		public Vector3 cameraPosition;

		public System.Func<CharacterBody, (Vector3 offset, float distance)> cameraOf;

		public float cameraPivotOffset = 1.37f;

		public GameObject auraPrefab;
		public string auraChild = "Chest";
		public Color color = Color.red;
		public System.Action<CharacterBody, Transform, bool> onVisuals;

		// The form's phase for a body, and the skill list each phase uses, in escalation order.
		// A form with neither stays in phase 0 with its four skills.
		public System.Func<CharacterBody, int> phaseOf;
		public SkillDef[][] phaseSkills;

		public int Phase(CharacterBody body)
		{
			// A null or destroyed body never reaches phaseOf and reads as phase 0.
			return phaseOf != null && body ? phaseOf(body) : 0;
		}

		public string animatorParameter;
		public System.Func<CharacterBody, float> animatorValueOf;

		public System.Action<CharacterBody, Transform, int> onPhaseChanged;

		public System.Func<CharacterBody, string[]> formSkinRenderers;

		// Per-phase icon, name and description; null or a null entry falls back to the single
		// field, so a form without phases is untouched.
		public Sprite[] phaseIcons;
        public string[] phaseNameTokens, phaseDescriptionTokens;

		public Sprite Icon(CharacterBody body)
		{
			var index = Phase(body);
			// Unity's bool test on the sprite means a destroyed entry falls back to `icon` too,
			// not only a null one.
			return phaseIcons != null && index >= 0 && index < phaseIcons.Length && phaseIcons[index] ? phaseIcons[index] : icon;
		}

		public string NameToken(CharacterBody body)
		{
			var index = Phase(body);
			return phaseNameTokens != null && index >= 0 && index < phaseNameTokens.Length && phaseNameTokens[index] != null
				? phaseNameTokens[index]
				: nameToken;
		}

		public string DescriptionToken(CharacterBody body)
		{
			var index = Phase(body);
			return phaseDescriptionTokens != null && index >= 0 && index < phaseDescriptionTokens.Length && phaseDescriptionTokens[index] != null
				? phaseDescriptionTokens[index]
				: descriptionToken;
		}

		public SkillDef[] Skills(int phase)
		{
			// Without a list for this phase, a new four-slot array is built on every call, in
			// primary, secondary, utility, special order. A listed phase returns the stored array
			// itself, so changing the result changes the definition.
			return phaseSkills != null && phase >= 0 && phase < phaseSkills.Length && phaseSkills[phase] != null
				? phaseSkills[phase]
				: new[] { primary, secondary, utility, special };
		}
	}
}
