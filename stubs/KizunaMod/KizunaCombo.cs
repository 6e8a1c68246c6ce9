// Replacement of the KizunaMod framework, written from its callers in this plug-in: a bond move's
// timeline (named times and lengths), its finisher radius and its length, and the table of moves.

namespace KizunaMod
{
    public class KizunaCombo
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        /// <summary>The finisher's radius.</summary>
        public float radius;
        /// <summary>How long the part lasts; it ends itself then.</summary>
        public float duration;

        /// <summary>A named time or length; 0 for a name the move doesn't have.</summary>
        public float this[string key]
        {
            get { return values.TryGetValue(key, out float value) ? value : 0f; }
            set { values[key] = value; }
        }

        public bool Has(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>
        /// The move's timeline, the same on every peer and for both partners; null for a move the
        /// framework doesn't know. "damage" is the finisher's coefficient of the body's damage.
        /// </summary>
        public static KizunaCombo Of(string move)
        {
            switch (move)
            {
                case "RasenganChidori":
                    return Make(2.8f, 9f, 12f,
                        ("form", 0f), ("charge", 0.5f), ("clash", 1f), ("thrust", 1.5f), ("burst", 2.2f),
                        ("standSide", 1.5f), ("standDistance", 10f), ("clashDistance", 4f));
                case "DoubleRasengan":
                    return Make(2.8f, 9f, 12f,
                        ("form", 0.1f), ("vanish", 0.6f), ("appear", 1f), ("clash", 1.5f), ("burst", 2.2f),
                        ("narutoSide", 3f), ("standDistance", 8f), ("kunaiSide", 8f), ("clashSide", 2f));
                case "NineBeasts":
                    // The clones dive from grab on, diveGap apart (index 8, the hero, last), each dive
                    // lasting "dive"; the hero's fall ends at impact.
                    return Make(3.6f, 8f, 10f,
                        ("clones", 0.2f), ("nine", 0.8f), ("leap", 1.2f), ("grab", 1.8f), ("diveGap", 0.12f),
                        ("dive", 0.3f), ("impact", 3.1f),
                        ("standSide", 2f), ("standDistance", 9f), ("strikeRadius", 4f), ("cloneDamage", 1.5f),
                        ("ringRadius", 7f), ("hangHeight", 9f), ("strikeRing", 1.5f));
                case "WhirlpoolPrison":
                    return Make(2.6f, 8f, 10f,
                        ("form", 0.2f), ("dash", 0.7f), ("plunge", 1f), ("geyser", 2f),
                        ("whirlTicks", 4f), ("plungeShort", 2f), ("prisonRadius", 3f), ("whirlDamage", 0.8f),
                        ("narutoSide", 3f), ("standDistance", 8f), ("prisonHeight", 1.5f));
                case "ShadowSwap":
                    return Make(3.4f, 8f, 10f,
                        ("seal", 0.1f), ("form", 0.5f), ("run", 0.8f), ("runTime", 0.4f), ("swap", 1.5f),
                        ("clash", 1.9f), ("burst", 2.9f),
                        ("ticks", 4f), ("tickRadius", 4f), ("tickDamage", 0.6f), ("cloneRadius", 4f), ("cloneDamage", 1.5f),
                        ("standSide", 4f), ("standDistance", 6f), ("overHeight", 8f), ("strikeShort", 1.5f), ("behind", 4f));
                case "TeamSevenFuma":
                    return Make(3.3f, 8f, 10f,
                        ("henge", 0.3f), ("release", 0.6f), ("drill", 1.6f), ("impact", 2f), ("burst", 2.8f),
                        ("loopRadius", 8f), ("loopTurns", 1.5f), ("flightHeight", 1.5f), ("drillHeight", 7f),
                        ("fumaDamage", 1.2f), ("maxHits", 12f), ("narutoSide", 2f), ("standDistance", 7f));
                case "ThousandReflections":
                    // Clone slot k leaps at leapStart + k × leapGap and strikes cloneFlight later.
                    return Make(3.4f, 8f, 10f,
                        ("seal", 0.1f), ("form", 0.5f), ("leapStart", 0.9f), ("leapGap", 0.2f), ("cloneFlight", 0.3f),
                        ("vanish", 2.3f), ("dive", 2.5f), ("impact", 2.9f),
                        ("cloneRadius", 3.5f), ("cloneDamage", 1.4f), ("narutoSide", 2f), ("standDistance", 9f),
                        ("mirrorRadius", 5f), ("overheadHeight", 12f));
                case "RasenTarengan":
                    // Pair k (outer first) starts its charge at waves + k × waveInterval and strikes
                    // cloneCharge later.
                    return Make(3.3f, 8f, 10f,
                        ("clones", 0.2f), ("sage", 0.7f), ("form", 0.9f), ("waves", 1f), ("waveInterval", 0.2f),
                        ("cloneCharge", 0.35f), ("leap", 1.8f), ("apex", 2.2f), ("dive", 2.5f), ("impact", 2.8f),
                        ("apexHeight", 8f), ("standSide", 2f), ("standDistance", 9f), ("cloneRadius", 3.5f),
                        ("cloneDamage", 1.4f), ("fanRadius", 7f), ("fanSpread", 150f));
                default:
                    return null;
            }
        }

        private static KizunaCombo Make(float duration, float radius, float damage, params (string key, float value)[] keys)
        {
            var combo = new KizunaCombo { duration = duration, radius = radius };
            combo["damage"] = damage;
            foreach (var (key, value) in keys) combo[key] = value;
            return combo;
        }
    }
}
