using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Modules
{
    /// <summary>
    /// A damage meter in the log: what the counted bodies dealt over a stage, written when the
    /// next stage begins. tag gives a hit a label to be totalled apart (null: none), and
    /// stageNote adds its own text to each report.
    /// </summary>
    public static class DamageMeter
    {
        public static Func<DamageInfo, string> tag;
        public static Func<string> stageNote;

        private static string label;
        private static Func<CharacterBody, bool> include;

        private static float total;
        private static int hits;
        private static float stageStart;
        private static readonly Dictionary<string, float> tagged = new Dictionary<string, float>();

        public static void Init(string meterLabel, Func<CharacterBody, bool> counted)
        {
            label = meterLabel;
            include = counted;
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            Stage.onServerStageBegin += OnServerStageBegin;
        }

        private static void OnServerDamageDealt(DamageReport report)
        {
            CharacterBody attacker = report?.attackerBody;
            if (!attacker || attacker == report.victimBody || report.damageDealt <= 0f || !include(attacker))
            {
                return;
            }

            total += report.damageDealt;
            hits++;
            string name = tag?.Invoke(report.damageInfo);
            if (name != null)
            {
                tagged.TryGetValue(name, out float sum);
                tagged[name] = sum + report.damageDealt;
            }
        }

        private static void OnServerStageBegin(Stage stage)
        {
            if (hits > 0)
            {
                Log.Info(Report());
            }
            total = 0f;
            hits = 0;
            tagged.Clear();
            stageStart = Time.time;
        }

        // e.g. "[DamageMeter] Naruto: 5120 damage in 84 hits over 160 s (32.0/s); Experience M2 900 (17.6%)"
        private static string Report()
        {
            float seconds = Mathf.Max(1f, Time.time - stageStart);
            string report = $"[DamageMeter] {label}: {total:0} damage in {hits} hits over {seconds:0} s ({total / seconds:0.0}/s)";
            foreach (KeyValuePair<string, float> part in tagged.OrderByDescending(part => part.Value))
            {
                report += $"; {part.Key} {part.Value:0} ({100f * part.Value / total:0.0}%)";
            }
            return report + stageNote?.Invoke();
        }
    }
}
