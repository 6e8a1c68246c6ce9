/*
 * Holds the voice soundbank's name and file name, along with arrays of Wwise play-event names. The
 * arrays are grouped by occasion, such as attacks, hurt and death, and by form prefix: none, Four,
 * Kurama and Link. Groups with several entries give callers a set of alternatives; single-entry
 * groups keep the same array shape.
 */
namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    // Wwise event names in the voice soundbank; each Play_ event picks a random child sound.
    public static class NarutoVoiceLines
    {
        /// <summary>
        /// This is the bank name without an extension, and resource is the same name with .bnk
        /// added, so the two must be renamed together.
        /// </summary>
        public const string bank = "NarutoShippuden_Voices";
        public const string resource = "NarutoShippuden_Voices.bnk";

        /// <summary>
        /// Every name follows Play_NarutoShippuden_&lt;Group&gt;_&lt;n&gt;, with n counting up from
        /// 0; an added sound needs an event in the bank under exactly that name. readonly fixes
        /// only the array reference, so the elements can still be overwritten and should be treated
        /// as constant.
        /// </summary>
        public static readonly string[] Grunt = { "Play_NarutoShippuden_Grunt_0", "Play_NarutoShippuden_Grunt_1", "Play_NarutoShippuden_Grunt_2", "Play_NarutoShippuden_Grunt_3" };
        public static readonly string[] Finisher = { "Play_NarutoShippuden_Finisher_0", "Play_NarutoShippuden_Finisher_1", "Play_NarutoShippuden_Finisher_2" };
        public static readonly string[] DiveKick = { "Play_NarutoShippuden_DiveKick_0" };
        public static readonly string[] Rasengan = { "Play_NarutoShippuden_Rasengan_0" };
        public static readonly string[] MultiClone = { "Play_NarutoShippuden_MultiClone_0" };
        public static readonly string[] RasenShuriken = { "Play_NarutoShippuden_RasenShuriken_0" };
        public static readonly string[] Fuma = { "Play_NarutoShippuden_Fuma_0" };
        public static readonly string[] Intro = { "Play_NarutoShippuden_Intro_0" };
        public static readonly string[] Lobby = { "Play_NarutoShippuden_Lobby_0", "Play_NarutoShippuden_Lobby_1", "Play_NarutoShippuden_Lobby_2" };
        public static readonly string[] BelieveIt = { "Play_NarutoShippuden_BelieveIt_0" };
        public static readonly string[] AwakenReady = { "Play_NarutoShippuden_AwakenReady_0" };
        public static readonly string[] Awaken = { "Play_NarutoShippuden_Awaken_0" };
        public static readonly string[] AwakenEnd = { "Play_NarutoShippuden_AwakenEnd_0" };
        public static readonly string[] Hurt = { "Play_NarutoShippuden_Hurt_0", "Play_NarutoShippuden_Hurt_1" };
        public static readonly string[] Death = { "Play_NarutoShippuden_Death_0" };

        /// <summary>
        /// The Four-prefixed events mirror the grunt, hurt and death groups and add roar and leap.
        /// </summary>
        public static readonly string[] FourGrunt = { "Play_NarutoShippuden_FourGrunt_0", "Play_NarutoShippuden_FourGrunt_1" };
        public static readonly string[] FourRoar = { "Play_NarutoShippuden_FourRoar_0" };
        public static readonly string[] FourLeap = { "Play_NarutoShippuden_FourLeap_0" };
        public static readonly string[] FourHurt = { "Play_NarutoShippuden_FourHurt_0" };
        public static readonly string[] FourDeath = { "Play_NarutoShippuden_FourDeath_0" };

        /// <summary>
        /// The Kurama-prefixed sets repeat the ready, awaken and awaken-end trio of the base groups
        /// and add attack groups.
        /// </summary>
        public static readonly string[] KuramaReady = { "Play_NarutoShippuden_KuramaReady_0" };
        public static readonly string[] KuramaAwaken = { "Play_NarutoShippuden_KuramaAwaken_0" };
        public static readonly string[] KuramaAwakenEnd = { "Play_NarutoShippuden_KuramaAwakenEnd_0" };
        public static readonly string[] KuramaFinisher = { "Play_NarutoShippuden_KuramaFinisher_0", "Play_NarutoShippuden_KuramaFinisher_1" };
        public static readonly string[] KuramaAir = { "Play_NarutoShippuden_KuramaAir_0", "Play_NarutoShippuden_KuramaAir_1" };
        public static readonly string[] KuramaRasengan = { "Play_NarutoShippuden_KuramaRasengan_0" };
        public static readonly string[] KuramaJutsu = { "Play_NarutoShippuden_KuramaJutsu_0" };
        public static readonly string[] KuramaDash = { "Play_NarutoShippuden_KuramaDash_0", "Play_NarutoShippuden_KuramaDash_1" };

        /// <summary>
        /// The Link-prefixed sets follow the same pattern: the ready, awaken and awaken-end trio
        /// first, then groups for its own attacks.
        /// </summary>
        public static readonly string[] LinkReady = { "Play_NarutoShippuden_LinkReady_0" };
        public static readonly string[] LinkAwaken = { "Play_NarutoShippuden_LinkAwaken_0" };
        public static readonly string[] LinkAwakenEnd = { "Play_NarutoShippuden_LinkAwakenEnd_0" };
        public static readonly string[] LinkFinisher = { "Play_NarutoShippuden_LinkFinisher_0", "Play_NarutoShippuden_LinkFinisher_1", "Play_NarutoShippuden_LinkFinisher_2" };
        public static readonly string[] LinkMini = { "Play_NarutoShippuden_LinkMini_0" };
        public static readonly string[] LinkHead = { "Play_NarutoShippuden_LinkHead_0", "Play_NarutoShippuden_LinkHead_1" };
        public static readonly string[] LinkBite = { "Play_NarutoShippuden_LinkBite_0", "Play_NarutoShippuden_LinkBite_1" };
        public static readonly string[] LinkBijuu = { "Play_NarutoShippuden_LinkBijuu_0" };
        public static readonly string[] LinkBijuuFire = { "Play_NarutoShippuden_LinkBijuuFire_0" };
    }
} // namespace NarutoShippudenMod.Survivors.NarutoShippuden
