// Replacement of the KizunaMod framework, written from its callers in this plug-in: a rival's
// cinematic moment, a camera hold on him for a while. Nothing is drawn here; the hold is kept.

namespace KizunaMod
{
    public static class KizunaBossCinematic
    {
        public enum Kind
        {
            Arrival,
            Burst,
            Awakening,
        }

        private static readonly Dictionary<CharacterBody, (Kind kind, float until)> holds = new Dictionary<CharacterBody, (Kind kind, float until)>();

        public static void Play(CharacterBody boss, Kind kind, float seconds)
        {
            if (boss) holds[boss] = (kind, Time.time + seconds);
        }

        public static void Stop(CharacterBody boss)
        {
            if (boss) holds.Remove(boss);
        }

    }
}
