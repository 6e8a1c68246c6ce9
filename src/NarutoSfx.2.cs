/*
 * Holds the sound effect soundbank's name, its file name and the event names it contains, grouped
 * by move. Each array lists one or more event names for the same cue, numbered from _0 upward. The
 * class only stores constants, so it keeps no state and needs no particular call order.
 */
namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    // Sound effect events of the NarutoShippuden_Sfx soundbank.
    public static class NarutoSfx
    {
        /// <summary>
        /// Name of the sound effect soundbank, kept separate from its file name on the next line.
        /// </summary>
        public const string bank = "NarutoShippuden_Sfx";
        /// <summary>
        /// The bank name with the .bnk extension added.
        /// </summary>
        public const string resource = "NarutoShippuden_Sfx.bnk";

        // Primary combo swings and hits.
        public static readonly string[] ComboSwing = { "Play_NarutoShippudenSfx_ComboSwing_0", "Play_NarutoShippudenSfx_ComboSwing_1", "Play_NarutoShippudenSfx_ComboSwing_2", "Play_NarutoShippudenSfx_ComboSwing_3" };
        /// <summary>
        /// Four entries, the same count as ComboSwing and ComboFinisherHit, so an index from 0 to 3
        /// is valid in all three arrays.
        /// </summary>
        public static readonly string[] ComboHit = { "Play_NarutoShippudenSfx_ComboHit_0", "Play_NarutoShippudenSfx_ComboHit_1", "Play_NarutoShippudenSfx_ComboHit_2", "Play_NarutoShippudenSfx_ComboHit_3" };
        /// <summary>
        /// Played on a finisher hit, with its own set of four variants instead of reusing ComboHit.
        /// </summary>
        public static readonly string[] ComboFinisherHit = { "Play_NarutoShippudenSfx_ComboFinisherHit_0", "Play_NarutoShippudenSfx_ComboFinisherHit_1", "Play_NarutoShippudenSfx_ComboFinisherHit_2", "Play_NarutoShippudenSfx_ComboFinisherHit_3" };
        // Dive kick touchdown.
        public static readonly string[] DiveKickLand = { "Play_NarutoShippudenSfx_DiveKickLand_0", "Play_NarutoShippudenSfx_DiveKickLand_1" };
        /// <summary>
        /// Only one variant, unlike the two of DiveKickLand above.
        /// </summary>
        public static readonly string[] HordeLanding = { "Play_NarutoShippudenSfx_HordeLanding_0" };
        // Rasengan.
        public static readonly string[] RasenganForm = { "Play_NarutoShippudenSfx_RasenganForm_0" };
        /// <summary>
        /// Two dash variants, while the form cue above has only one.
        /// </summary>
        public static readonly string[] RasenganDash = { "Play_NarutoShippudenSfx_RasenganDash_0", "Play_NarutoShippudenSfx_RasenganDash_1" };
        public static readonly string[] RasenganBlast = { "Play_NarutoShippudenSfx_RasenganBlast_0", "Play_NarutoShippudenSfx_RasenganBlast_1" };
        // Rasen-Shuriken.
        public static readonly string[] RasenShurikenForm = { "Play_NarutoShippudenSfx_RasenShurikenForm_0" };
        /// <summary>
        /// Two variants, the same count as RasenganDash.
        /// </summary>
        public static readonly string[] RasenShurikenDash = { "Play_NarutoShippudenSfx_RasenShurikenDash_0", "Play_NarutoShippudenSfx_RasenShurikenDash_1" };
        public static readonly string[] RasenShurikenBurst = { "Play_NarutoShippudenSfx_RasenShurikenBurst_0" };
        /// <summary>
        /// Kept apart from RasenShurikenBurst, so each of the two can play on its own.
        /// </summary>
        public static readonly string[] RasenShurikenBlast = { "Play_NarutoShippudenSfx_RasenShurikenBlast_0" };
        // Shadow clones.
        public static readonly string[] ClonePuff = { "Play_NarutoShippudenSfx_ClonePuff_0" };
        /// <summary>
        /// Only one entry, so index 0 is the only valid one.
        /// </summary>
        public static readonly string[] CloneExperience = { "Play_NarutoShippudenSfx_CloneExperience_0" };
        // Fuma Shuriken.
        public static readonly string[] FumaThrow = { "Play_NarutoShippudenSfx_FumaThrow_0", "Play_NarutoShippudenSfx_FumaThrow_1" };
        /// <summary>
        /// Two variants, the same count as FumaThrow.
        /// </summary>
        public static readonly string[] FumaHit = { "Play_NarutoShippudenSfx_FumaHit_0", "Play_NarutoShippudenSfx_FumaHit_1" };
        // Four-Tails form.
        public static readonly string[] FourTransform = { "Play_NarutoShippudenSfx_FourTransform_0" };
        public static readonly string[] FourRevert = { "Play_NarutoShippudenSfx_FourRevert_0" };
        /// <summary>
        /// Three claw swing variants, so an index into the four-entry combo arrays can overrun this
        /// one.
        /// </summary>
        public static readonly string[] FourClawSwing = { "Play_NarutoShippudenSfx_FourClawSwing_0", "Play_NarutoShippudenSfx_FourClawSwing_1", "Play_NarutoShippudenSfx_FourClawSwing_2" };
        public static readonly string[] FourBigSwing = { "Play_NarutoShippudenSfx_FourBigSwing_0", "Play_NarutoShippudenSfx_FourBigSwing_1" };
        public static readonly string[] FourClawHit = { "Play_NarutoShippudenSfx_FourClawHit_0" };
        public static readonly string[] FourSlam = { "Play_NarutoShippudenSfx_FourSlam_0" };
        public static readonly string[] FourCraterLand = { "Play_NarutoShippudenSfx_FourCraterLand_0" };
        /// <summary>
        /// Two explosion variants, while FourSlam and FourCraterLand each have only one.
        /// </summary>
        public static readonly string[] FourExplosion = { "Play_NarutoShippudenSfx_FourExplosion_0", "Play_NarutoShippudenSfx_FourExplosion_1" };
    }
}
