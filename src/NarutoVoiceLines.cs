/*
 * Holds the voice soundbank's name, its file name and the voice event names, one array per spoken
 * cue. Arrays have different lengths, from one to four entries, so an index valid for one cue can
 * be out of range for another.
 */
namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    // Voice events of the NarutoShippuden_Voices soundbank.
    public static class NarutoVoiceLines
    {
        /// <summary>
        /// Name of the voice soundbank, separate from the sound effect bank.
        /// </summary>
        public const string bank = "NarutoShippuden_Voices";
        /// <summary>
        /// The bank name with the .bnk extension added.
        /// </summary>
        public const string resource = "NarutoShippuden_Voices.bnk";

        /// <summary>
        /// Four variants, while Finisher below has three, so one shared index cannot serve both
        /// arrays.
        /// </summary>
        public static readonly string[] Grunt = { "Play_NarutoShippuden_Grunt_0", "Play_NarutoShippuden_Grunt_1", "Play_NarutoShippuden_Grunt_2", "Play_NarutoShippuden_Grunt_3" };
        public static readonly string[] Finisher = { "Play_NarutoShippuden_Finisher_0", "Play_NarutoShippuden_Finisher_1", "Play_NarutoShippuden_Finisher_2" };
        public static readonly string[] DiveKick = { "Play_NarutoShippuden_DiveKick_0" };
        public static readonly string[] Rasengan = { "Play_NarutoShippuden_Rasengan_0" };
        public static readonly string[] MultiClone = { "Play_NarutoShippuden_MultiClone_0" };
        public static readonly string[] RasenShuriken = { "Play_NarutoShippuden_RasenShuriken_0" };
        public static readonly string[] Fuma = { "Play_NarutoShippuden_Fuma_0" };
        public static readonly string[] Intro = { "Play_NarutoShippuden_Intro_0" };
        /// <summary>
        /// Three lobby lines, which is more than most cues here have.
        /// </summary>
        public static readonly string[] Lobby = { "Play_NarutoShippuden_Lobby_0", "Play_NarutoShippuden_Lobby_1", "Play_NarutoShippuden_Lobby_2" };
        public static readonly string[] BelieveIt = { "Play_NarutoShippuden_BelieveIt_0" };
        public static readonly string[] AwakenReady = { "Play_NarutoShippuden_AwakenReady_0" };
        public static readonly string[] Awaken = { "Play_NarutoShippuden_Awaken_0" };
        public static readonly string[] AwakenEnd = { "Play_NarutoShippuden_AwakenEnd_0" };
        /// <summary>
        /// Two hurt variants, but FourHurt has only one.
        /// </summary>
        public static readonly string[] Hurt = { "Play_NarutoShippuden_Hurt_0", "Play_NarutoShippuden_Hurt_1" };
        public static readonly string[] Death = { "Play_NarutoShippuden_Death_0" };
        // Four-Tails form voice.
        public static readonly string[] FourGrunt = { "Play_NarutoShippuden_FourGrunt_0", "Play_NarutoShippuden_FourGrunt_1" };
        /// <summary>
        /// Every Four-Tails voice array has one entry except FourGrunt, which has two.
        /// </summary>
        public static readonly string[] FourRoar = { "Play_NarutoShippuden_FourRoar_0" };
        public static readonly string[] FourLeap = { "Play_NarutoShippuden_FourLeap_0" };
        public static readonly string[] FourHurt = { "Play_NarutoShippuden_FourHurt_0" };
        public static readonly string[] FourDeath = { "Play_NarutoShippuden_FourDeath_0" };
    }
}
