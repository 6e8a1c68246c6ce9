using System;
using System.Collections.Generic;
using UnityEngine;

namespace NarutoShippudenMod.Modules
{
    /// <summary>
    /// The voice pack: the mod's own sound banks (voice lines and sound effects). Lines are
    /// spoken through VoiceBox, one at a time per speaker; sound effects fall back to the game's
    /// stock events when the pack isn't there.
    /// </summary>
    public static class StormVoice
    {
        /// <summary>Speakers for which this is true say nothing (the shadow clones).</summary>
        public static Func<GameObject, bool> silent;

        private static bool loaded;
        private static readonly Dictionary<string, int> turns = new Dictionary<string, int>();

        /// <summary>
        /// Loads the banks from the plug-in's folder. The pack counts as loaded only when every
        /// bank is.
        /// </summary>
        public static void Init(params string[] bankFiles)
        {
            AkSoundEngine.AddBasePath(NarutoShippudenPlugin.folder);
            loaded = bankFiles.Length > 0;
            foreach (string bankFile in bankFiles)
            {
                AKRESULT result = AkSoundEngine.LoadBank(bankFile, out _);
                if (result != AKRESULT.AK_Success)
                {
                    Log.Warning($"the voice pack's bank {bankFile} did not load ({result}): the game's own sounds play instead");
                    loaded = false;
                }
            }
        }

        /// <summary>One of the takes at random when the pack is loaded, else the stock event.</summary>
        public static string Sfx(string[] takes, string fallbackEvent)
        {
            return loaded && takes.Length > 0 ? takes[UnityEngine.Random.Range(0, takes.Length)] : fallbackEvent;
        }

        /// <summary>
        /// Says one of the lines at random, with this chance. An interrupting line cuts off what
        /// the speaker is saying; any other is dropped while the speaker still talks.
        /// </summary>
        public static void Say(GameObject speaker, string[] lines, float chance = 1f, bool interrupt = true)
        {
            if (!CanSpeak(speaker, lines) || (chance < 1f && UnityEngine.Random.value >= chance))
            {
                return;
            }
            VoiceBox.Speak(speaker, lines[UnityEngine.Random.Range(0, lines.Length)], interrupt);
        }

        /// <summary>
        /// Says the lines in turn, one each time: all callers with the same key share the turn,
        /// whoever speaks.
        /// </summary>
        public static void SayInTurn(GameObject speaker, string[] lines, string turnKey, bool interrupt)
        {
            if (!CanSpeak(speaker, lines))
            {
                return;
            }
            turns.TryGetValue(turnKey, out int turn);
            if (VoiceBox.Speak(speaker, lines[turn % lines.Length], interrupt))
            {
                turns[turnKey] = turn + 1;
            }
        }

        private static bool CanSpeak(GameObject speaker, string[] lines)
        {
            return speaker && lines != null && lines.Length > 0 && (silent == null || !silent(speaker));
        }
    }
}
