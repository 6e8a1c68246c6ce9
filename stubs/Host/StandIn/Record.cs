// Stand-in for the host: what the game was asked to show or play (effects, sounds, voice, chat, damage,
// states, buffs, unlocks), kept in order so that a run can be read.

namespace StandIn
{
    public static class Record
    {
        public sealed class Entry
        {
            public string kind;
            public string text;
            public float time;

            public override string ToString() => kind + ": " + text;
        }

        public static readonly List<Entry> entries = new List<Entry>();

        public static event Action<Entry> added;

        public static void Add(string kind, string text) { }

        public static IEnumerable<Entry> Of(string kind) { return entries.Where(entry => entry.kind == kind); }

        public static void Clear() { entries.Clear(); }
    }
}
