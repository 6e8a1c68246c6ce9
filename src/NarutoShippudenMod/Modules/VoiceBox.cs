using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NarutoShippudenMod.Modules
{
    /// <summary>
    /// Who is talking: one line at a time per speaker, posted to the sound engine on the speaker.
    /// A line is taken to last lineLength seconds (the banks don't say).
    /// </summary>
    public static class VoiceBox
    {
        private const float lineLength = 2.5f;

        private struct Line
        {
            public uint playingId;
            public float until;
        }

        private static readonly Dictionary<GameObject, Line> speaking = new Dictionary<GameObject, Line>();

        /// <summary>
        /// Plays the line on the speaker unless it is still talking and the line doesn't
        /// interrupt. Returns whether it was played.
        /// </summary>
        internal static bool Speak(GameObject speaker, string line, bool interrupt)
        {
            if (speaking.TryGetValue(speaker, out Line current) && Time.time < current.until)
            {
                if (!interrupt)
                {
                    return false;
                }
                Hush(speaker);
            }

            Forget();
            uint playingId = AkSoundEngine.PostEvent(line, speaker);
            speaking[speaker] = new Line { playingId = playingId, until = Time.time + lineLength };
            return true;
        }

        /// <summary>Stops what the speaker is saying.</summary>
        public static void Hush(GameObject speaker)
        {
            if (speaker != null && speaking.TryGetValue(speaker, out Line current))
            {
                AkSoundEngine.StopPlayingID(current.playingId);
                speaking.Remove(speaker);
            }
        }

        // Speakers that are gone, or done talking, are dropped.
        private static void Forget()
        {
            foreach (GameObject speaker in speaking.Keys.ToList())
            {
                if (!speaker || Time.time >= speaking[speaker].until)
                {
                    speaking.Remove(speaker);
                }
            }
        }
    }
}
