using System;
using System.Runtime.CompilerServices;
using NarutoShippudenMod.Modules;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Forms
{
    // Per-master mastery level of the transformation user. Mastery raises damage and makes the gauge fill faster;
    // it grows with the damage dealt during the run.
    public class FormMastery : MonoBehaviour
    {
        // The level cap, and the share of damage dealt that becomes experience.
        public const int maxLevel = 40;
        /// <summary>
        /// 1000 damage dealt gives 50 experience.
        /// </summary>
        public const float damageShare = 0.05f;

        // The first level takes 125, each next 75 more.
        public const float levelBase = 125f;
        /// <summary>
        /// Needed(0) = 125 and Needed(1) = 200. Reaching level 40 takes 63500 experience in total.
        /// </summary>
        public const float levelStep = 75f;

        /// <summary>
        /// At level 40 this is +1.6, so +160% damage.
        /// </summary>
        public const float damagePerLevel = 0.04f;

        // Gauge fill bonus per level, reaching maxFillBonus at the cap.
        public const float fillPerLevel = 0.0125f;
        /// <summary>
        /// 40 × 0.0125 = 0.5, so the cap is reached exactly at max level.
        /// </summary>
        public const float maxFillBonus = 0.5f;

        // Buff count is the level, replicated so every client reads the same tooltip and number.
        public static BuffDef levelBuff;

        public float experience;
        public int level;

        CharacterMaster master;

        public static void Init()
        {
            // Namespace as prefix.
            string nameNoDot = typeof(FormMastery).Namespace.Replace(".", "");
            Color color = Color.white;
            levelBuff = Content.CreateAndAddBuff(nameNoDot + "Mastery", null, color, true, false);
            // Hidden from the buff bar; it only carries the level.
            levelBuff.isHidden = true;
        }

        public static void AddHooks()
        {
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            RecalculateStatsAPI.GetStatCoefficients += OnGetStatCoefficients;
        }

        public static int Level(CharacterBody body)
        {
            if (!body || !levelBuff) return 0;
            return body.GetBuffCount(levelBuff);
        }

        // The multiplier applied to the gauge fill.
        public static float FillScale(CharacterBody body)
        {
            return 1f + Mathf.Min(maxFillBonus, Level(body) * fillPerLevel);
        }

        public static float DamageBonus(int level)
        {
            return level * damagePerLevel;
        }

        // Experience the next level costs.
        public static float Needed(int level)
        {
            return levelBase + levelStep * level;
        }

        // The master's mastery component, creating it on first use.
        public static FormMastery Of(CharacterBody body)
        {
            CharacterMaster master = body ? body.master : null;
            // Server only. Clients get null and read the level from the buff instead.
            if (!master || !NetworkServer.active) return null;

            FormMastery mastery = master.GetComponent<FormMastery>();
            if (!mastery)
            {
                mastery = master.gameObject.AddComponent<FormMastery>();
                mastery.master = master;
            }
            return mastery;
        }

        // The transformation user behind an attacker: the attacker itself or its minion owner.
        static CharacterBody FormOwner(CharacterBody attacker)
        {
            if (!attacker) return null;
            // A body with its own definition counts as the owner; otherwise the minion's owner is
            // checked.
            if (FormController.DefinitionOf(attacker) != null) return attacker;

            CharacterMaster direct = attacker.master;
            CharacterMaster owner = direct && direct.minionOwnership ? direct.minionOwnership.ownerMaster : null;
            CharacterBody body = owner ? owner.GetBody() : null;
            return FormController.DefinitionOf(body) != null ? body : null;
        }

        static void OnServerDamageDealt(DamageReport report)
        {
            if (!NetworkServer.active || report == null || report.damageDealt <= 0f || !report.victim) return;

            CharacterBody attacker = FormOwner(report.attackerBody);
            // Damage to oneself is skipped, whether dealt by the user or by one of its minions.
            if (!attacker || attacker == report.victimBody || report.attackerBody == report.victimBody) return;

            FormMastery mastery = Of(attacker);
            // Capped at the victim's full combined health, so overkill gives no extra experience.
            if (mastery) mastery.Gain(Mathf.Min(report.damageDealt, report.victim.fullCombinedHealth) * damageShare);
        }

        void Gain(float amount)
        {
            // At the cap, experience stops building up.
            if (level >= maxLevel) return;

            experience += amount;
            // The loop lets one large hit grant several levels, and the remainder carries over.
            while (level < maxLevel && experience >= Needed(level))
            {
                experience -= Needed(level);
                level++;
            }
        }

        void FixedUpdate()
        {
            if (!NetworkServer.active) return;
            if (!master) master = GetComponent<CharacterMaster>();

            CharacterBody body = master ? master.GetBody() : null;
            if (FormController.DefinitionOf(body) == null) return;

            // The server mirrors the level into the buff count, writing only when it differs.
            if (body.GetBuffCount(levelBuff) != level) body.SetBuffCount(levelBuff.buffIndex, level);
        }

        static void OnGetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (FormController.DefinitionOf(sender) == null) return;
            // An additive damage multiplier, so it applies to the whole kit whether transformed or
            // not.
            args.damageMultAdd += DamageBonus(Level(sender));
        }

        // A level marker for the key label, empty below one.
        public static string HudSuffix(CharacterBody body)
        {
            int level = Level(body);
            return level <= 0 ? "" : "  Lv" + level;
        }

        // The transformation's own description, then the mastery line, so the tooltip already explains the levelling.
        public static string Tooltip(CharacterBody body, FormDefinition definition)
        {
            int level = Level(body);
            // Any language name starting with "es" gets the Spanish line; every other language
            // gets English.
            bool isSpanish = Language.currentLanguageName != null && Language.currentLanguageName.StartsWith("es");

            string body0 = Language.GetString(definition.descriptionToken);
            int percent = Mathf.RoundToInt(100f * DamageBonus(level));
            // Level 20 shows 25.
            int fill = Mathf.RoundToInt(100f * (FillScale(body) - 1f));
            string line = isSpanish
                ? $"<style=cIsUtility>Maestría {level}/{maxLevel}</style>: <style=cIsDamage>+{percent}% de daño</style> en todo tu kit, transformado o no, y la barra se llena un {fill}% más rápido. Sube con el daño que haces en la partida."
                : $"<style=cIsUtility>Mastery {level}/{maxLevel}</style>: <style=cIsDamage>+{percent}% damage</style> in your whole kit, transformed or not, and the gauge fills {fill}% faster. It grows with the damage you deal this run.";
            return body0 + "\n\n" + line;
        }
    }
}
