// Replacement of the KizunaMod framework, written from its callers in this plug-in: a rival's
// cinematic moment, a camera hold on him for a while. Nothing is drawn or kept here.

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

        public static void Play(CharacterBody boss, Kind kind, float seconds)
        {
        }

        public static void Stop(CharacterBody boss)
        {
        }
    }
}
