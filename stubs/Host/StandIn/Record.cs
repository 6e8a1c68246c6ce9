// Stand-in for the host: what the game was asked to show or play (effects, sounds, voice, chat, damage,
// states, buffs, unlocks, log lines), kept in order with the game time, so that a run can be read.

namespace StandIn
{
    public static class Record
    {
        public sealed class Entry
        {
            public string kind;
            public string text;
            public float time;

            public override string ToString() => $"[{time:F2}] {kind}: {text}";
        }

        public static readonly List<Entry> entries = new List<Entry>();

        /// <summary>Raised for every entry as it is added.</summary>
        public static event Action<Entry> added;

        public static void Add(string kind, string text)
        {
            var entry = new Entry { kind = kind, text = text, time = Time.time };
            entries.Add(entry);
            added?.Invoke(entry);
        }

        public static IEnumerable<Entry> Of(string kind) { return entries.Where(entry => entry.kind == kind); }

        public static void Clear() { entries.Clear(); }
    }
}
