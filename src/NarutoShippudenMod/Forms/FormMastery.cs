using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Forms
{
	// Mastery over a form: the damage a survivor and its minions deal this run earns experience,
	// up to 40 levels, and each level adds damage to the whole kit and makes the gauge fill
	// faster. The level lives on the master and reaches the body as a hidden buff's count, which
	// the stat hook and the HUD read.
	public class FormMastery : MonoBehaviour
	{
		/// <summary>
		/// Reaching 40 from 0 takes 40 × 125 + 75 × 780 = 63,500 experience. At the 5% share that
		/// is 1,270,000 damage dealt.
		/// </summary>
		public const int maxLevel = 40;

		// the share of dealt damage that becomes experience
		public const float damageShare = 0.05f;

		// Level n + 1 is reached at levelBase + levelStep × n experience, so every level costs
		// more than the one before.
		public const float levelBase = 125, levelStep = 75;

		// The damage each level adds, multiplied with the form's power while it is up.
		public const float damagePerLevel = 0.04f;

		// The extra gauge fill each level brings.
		public const float fillPerLevel = 0.0125f;

		public static BuffDef levelBuff;

		public float experience;
		public int level;
		private CharacterMaster master;

		public static void Init()
		{
			levelBuff = Modules.Content.CreateAndAddBuff(typeof(FormMastery).Namespace.Replace(".", "") + "Mastery", null, Color.white, true, false);
			levelBuff.isHidden = true;
		}

		public static void AddHooks()
		{
			GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
			RecalculateStatsAPI.GetStatCoefficients += OnGetStatCoefficients;
		}

		public static int Level(CharacterBody body)
		{
			return body && levelBuff ? body.GetBuffCount(levelBuff) : 0;
		}

		// The level's coefficient as a flat add, shared by the stat hook and the tooltip so the two
		// never disagree on the number.
		public static float DamageBonus(int level) => level * damagePerLevel;

		/// <summary>
		/// Reached exactly at level 40, since 40 × 0.0125 = 0.5, so the cap and maxLevel land
		/// together. For example, level 20 fills the gauge 1.25 times as fast and the tooltip shows
		/// 25%.
		/// </summary>
		public const float maxFillBonus = 0.5f;

		// The level's share of the gauge as a rate multiplier, capped.
		public static float FillScale(CharacterBody body) => 1 + Mathf.Min(maxFillBonus, Level(body) * fillPerLevel);

		// The experience needed to leave the given level.
		public static float Needed(int level) => levelBase + levelStep * level;

		public static FormMastery Of(CharacterBody body)
		{
			var owner = body ? body.master : null;
			// Server only; clients get null. The component is created on first use and told its
			// master.
			if (!owner || !NetworkServer.active)
				return null;

			var mastery = owner.GetComponent<FormMastery>();
			if (!mastery)
			{
				mastery = owner.gameObject.AddComponent<FormMastery>();
				mastery.master = owner;
			}
			return mastery;
		}

		// Raises the level directly, up to the cap; returns how many levels were actually gained.
		// Experience is untouched.
		public static int AddLevels(CharacterMaster master, int levels)
		{
			// Clients, a missing master and zero or negative requests gain nothing. At the cap the
			// return is 0.
			if (!NetworkServer.active || !master || levels <= 0)
				return 0;

			var mastery = master.GetComponent<FormMastery>();
			if (!mastery)
			{
				mastery = master.gameObject.AddComponent<FormMastery>();
				mastery.master = master;
			}

			var before = mastery.level;
			// For example, level 38 plus 5 stops at 40 and returns 2.
			mastery.level = Mathf.Min(maxLevel, mastery.level + levels);
			return mastery.level - before;
		}

		// The survivor a body answers for: itself, or its master's owner when the body is a
		// minion's — damage its minions deal counts for its form.
		private static CharacterBody FormOwner(CharacterBody attacker)
		{
			if (!attacker)
				return null;

			if (FormController.DefinitionOf(attacker) != null)
				return attacker;

			var attackerMaster = attacker.master;
			// Only one hop: a minion whose owner is itself a minion earns nothing.
			var ownerMaster = attackerMaster && attackerMaster.minionOwnership ? attackerMaster.minionOwnership.ownerMaster : null;
			var body = ownerMaster ? ownerMaster.GetBody() : null;
			return FormController.DefinitionOf(body) != null ? body : null;
		}

		private static void OnServerDamageDealt(DamageReport report)
		{
			if (!NetworkServer.active || report == null || report.damageDealt <= 0 || !report.victim)
				return;

			var owner = FormOwner(report.attackerBody);
			// Hits on oneself earn nothing, whether dealt by the survivor or by its minion.
			if (!owner || owner == report.victimBody || report.attackerBody == report.victimBody)
				return;

			var mastery = Of(owner);
			// Overkill is capped at the victim's full combined health. For example, 10,000 dealt
			// to a 500-health victim earns 25.
			if (mastery)
				mastery.Gain(Mathf.Min(report.damageDealt, report.victim.fullCombinedHealth) * damageShare);
		}

		private void Gain(float amount)
		{
			// At the cap, experience stops accumulating.
			if (level >= maxLevel)
				return;

			experience += amount;
			// One big hit can cross several levels; what is left over carries into the next.
			while (level < maxLevel && experience >= Needed(level))
			{
				experience -= Needed(level);
				level++;
			}
		}

		private void FixedUpdate()
		{
			if (!NetworkServer.active)
				return;

			if (!master)
				master = GetComponent<CharacterMaster>();

			var body = master ? master.GetBody() : null;
			// Only bodies with a form get the buff, and it is rewritten only when the count
			// differs.
			if (FormController.DefinitionOf(body) == null)
				return;

			if (body.GetBuffCount(levelBuff) != level)
				body.SetBuffCount(levelBuff.buffIndex, level);
		}

		private static void OnGetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
		{
			var definition = FormController.DefinitionOf(sender);
			if (definition == null)
				return;

			var power = definition.formBuff && sender.HasBuff(definition.formBuff) ? definition.PowerOf(sender) : 1f;
			// For example, level 10 in a form of power 1.5 adds 1.4 × 1.5 − 1 = 1.1. Out of the
			// form it adds only 0.4.
			args.damageMultAdd += (1 + DamageBonus(Level(sender))) * power - 1;
		}

		public static string HudSuffix(CharacterBody body)
		{
			var level = Level(body);
			return level <= 0 ? "" : "  Lv" + level;
		}

		public static string Tooltip(CharacterBody body, FormDefinition definition)
		{
			var level = Level(body);
			// Any language name starting with "es" gets the Spanish line; every other language
			// gets English.
			var spanish = Language.currentLanguageName != null && Language.currentLanguageName.StartsWith("es");
			var description = Language.GetString(definition.DescriptionToken(body));
			var damage = Mathf.RoundToInt(100 * DamageBonus(level));
			var fill = Mathf.RoundToInt(100 * (FillScale(body) - 1));
			var line = spanish
				? string.Format("<style=cIsUtility>Maestría {0}/{1}</style>: <style=cIsDamage>+{2}% de daño</style> en todo tu kit, transformado o no, y la barra se llena un {3}% más rápido. Sube con el daño que haces en la partida.", level, maxLevel, damage, fill)
				: string.Format("<style=cIsUtility>Mastery {0}/{1}</style>: <style=cIsDamage>+{2}% damage</style> in your whole kit, transformed or not, and the gauge fills {3}% faster. It grows with the damage you deal this run.", level, maxLevel, damage, fill);
			return description + "\n\n" + line;
		}
	}
}
