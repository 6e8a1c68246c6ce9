/*
 * Holds the Wwise sound bank's name, its file name, and the event names in that bank, with one
 * string array per sound listing its alternate takes, numbered from 0 without gaps.
 */
namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
	// Wwise Event names in the mod's own sound bank; each array holds the takes of one sound.
	public static class NarutoSfx
	{
		/// <summary>
		/// The bank name without extension; resource is built from it, so renaming the bank here
		/// renames the file name as well.
		/// </summary>
		public const string bank = "NarutoShippuden_Sfx";
		/// <summary>
		/// Concatenated at compile time, so with the bank above this is "NarutoShippuden_Sfx.bnk".
		/// </summary>
		public const string resource = bank + ".bnk";

		// M1 swings and hits, and the finisher's hit
		public static readonly string[] ComboSwing =
		{
			"Play_NarutoShippudenSfx_ComboSwing_0",
			"Play_NarutoShippudenSfx_ComboSwing_1",
			"Play_NarutoShippudenSfx_ComboSwing_2",
			"Play_NarutoShippudenSfx_ComboSwing_3",
		};

		/// <summary>
		/// Four takes, the same count as ComboSwing and ComboFinisherHit, so an index from 0 to 3
		/// is valid in all three arrays.
		/// </summary>
		public static readonly string[] ComboHit =
		{
			"Play_NarutoShippudenSfx_ComboHit_0",
			"Play_NarutoShippudenSfx_ComboHit_1",
			"Play_NarutoShippudenSfx_ComboHit_2",
			"Play_NarutoShippudenSfx_ComboHit_3",
		};

		/// <summary>
		/// Also four takes, matching the swing and hit arrays above.
		/// </summary>
		public static readonly string[] ComboFinisherHit =
		{
			"Play_NarutoShippudenSfx_ComboFinisherHit_0",
			"Play_NarutoShippudenSfx_ComboFinisherHit_1",
			"Play_NarutoShippudenSfx_ComboFinisherHit_2",
			"Play_NarutoShippudenSfx_ComboFinisherHit_3",
		};

		/// <summary>
		/// Two takes, so only indexes 0 and 1 are valid.
		/// </summary>
		public static readonly string[] DiveKickLand =
		{
			"Play_NarutoShippudenSfx_DiveKickLand_0",
			"Play_NarutoShippudenSfx_DiveKickLand_1",
		};

		/// <summary>
		/// A single take, so index 0 is the only valid one.
		/// </summary>
		public static readonly string[] HordeLanding =
		{
			"Play_NarutoShippudenSfx_HordeLanding_0",
		};

		public static readonly string[] RasenganForm =
		{
			"Play_NarutoShippudenSfx_RasenganForm_0",
		};

		/// <summary>
		/// Two takes, as with RasenganBlast below.
		/// </summary>
		public static readonly string[] RasenganDash =
		{
			"Play_NarutoShippudenSfx_RasenganDash_0",
			"Play_NarutoShippudenSfx_RasenganDash_1",
		};

		public static readonly string[] RasenganBlast =
		{
			"Play_NarutoShippudenSfx_RasenganBlast_0",
			"Play_NarutoShippudenSfx_RasenganBlast_1",
		};

		/// <summary>
		/// The Rasenshuriken sounds are separate events from the Rasengan ones, even where the step
		/// name (Form, Dash, Blast) is the same.
		/// </summary>
		public static readonly string[] RasenShurikenForm =
		{
			"Play_NarutoShippudenSfx_RasenShurikenForm_0",
		};

		public static readonly string[] RasenShurikenDash =
		{
			"Play_NarutoShippudenSfx_RasenShurikenDash_0",
			"Play_NarutoShippudenSfx_RasenShurikenDash_1",
		};

		/// <summary>
		/// Burst and Blast are distinct events with one take each.
		/// </summary>
		public static readonly string[] RasenShurikenBurst =
		{
			"Play_NarutoShippudenSfx_RasenShurikenBurst_0",
		};

		public static readonly string[] RasenShurikenBlast =
		{
			"Play_NarutoShippudenSfx_RasenShurikenBlast_0",
		};

		public static readonly string[] ClonePuff =
		{
			"Play_NarutoShippudenSfx_ClonePuff_0",
		};

		public static readonly string[] CloneExperience =
		{
			"Play_NarutoShippudenSfx_CloneExperience_0",
		};

		/// <summary>
		/// Two takes for the throw and two for the hit, so one index from 0 to 1 fits both arrays.
		/// </summary>
		public static readonly string[] FumaThrow =
		{
			"Play_NarutoShippudenSfx_FumaThrow_0",
			"Play_NarutoShippudenSfx_FumaThrow_1",
		};

		public static readonly string[] FumaHit =
		{
			"Play_NarutoShippudenSfx_FumaHit_0",
			"Play_NarutoShippudenSfx_FumaHit_1",
		};

		public static readonly string[] FourTransform =
		{
			"Play_NarutoShippudenSfx_FourTransform_0",
		};

		public static readonly string[] FourRevert =
		{
			"Play_NarutoShippudenSfx_FourRevert_0",
		};

		/// <summary>
		/// Three takes, unlike ComboSwing's four, so index 3 is out of range here.
		/// </summary>
		public static readonly string[] FourClawSwing =
		{
			"Play_NarutoShippudenSfx_FourClawSwing_0",
			"Play_NarutoShippudenSfx_FourClawSwing_1",
			"Play_NarutoShippudenSfx_FourClawSwing_2",
		};

		public static readonly string[] FourBigSwing =
		{
			"Play_NarutoShippudenSfx_FourBigSwing_0",
			"Play_NarutoShippudenSfx_FourBigSwing_1",
		};

		/// <summary>
		/// One take only, so an index chosen for FourClawSwing does not carry over to this array.
		/// </summary>
		public static readonly string[] FourClawHit =
		{
			"Play_NarutoShippudenSfx_FourClawHit_0",
		};

		// The chakra arm's reach and grab
		public static readonly string[] ChakraArm =
		{
			"Play_NarutoShippudenSfx_ChakraArm_0",
		};

		/// <summary>
		/// Pairs with ChakraArm above, one take each.
		/// </summary>
		public static readonly string[] ChakraGrab =
		{
			"Play_NarutoShippudenSfx_ChakraGrab_0",
		};

		public static readonly string[] FourSlam =
		{
			"Play_NarutoShippudenSfx_FourSlam_0",
		};

		public static readonly string[] FourCraterLand =
		{
			"Play_NarutoShippudenSfx_FourCraterLand_0",
		};

		/// <summary>
		/// Two takes, so indexes 0 and 1.
		/// </summary>
		public static readonly string[] FourExplosion =
		{
			"Play_NarutoShippudenSfx_FourExplosion_0",
			"Play_NarutoShippudenSfx_FourExplosion_1",
		};

		// Kurama Mode
		public static readonly string[] TalkFlute =
		{
			"Play_NarutoShippudenSfx_TalkFlute_0",
		};

		/// <summary>
		/// The Kurama Mode sounds each hold a single take.
		/// </summary>
		public static readonly string[] KuramaTransform =
		{
			"Play_NarutoShippudenSfx_KuramaTransform_0",
		};

		public static readonly string[] KuramaFlash =
		{
			"Play_NarutoShippudenSfx_KuramaFlash_0",
		};

		public static readonly string[] KuramaFlashEnd =
		{
			"Play_NarutoShippudenSfx_KuramaFlashEnd_0",
		};

		public static readonly string[] KuramaOrbThrow =
		{
			"Play_NarutoShippudenSfx_KuramaOrbThrow_0",
		};

		// The beast's own voice
		public static readonly string[] BeastRoar =
		{
			"Play_NarutoShippudenSfx_BeastRoar_0",
		};

		public static readonly string[] BeastCry =
		{
			"Play_NarutoShippudenSfx_BeastCry_0",
		};

		public static readonly string[] LinkHeadRoar =
		{
			"Play_NarutoShippudenSfx_LinkHeadRoar_0",
		};

		/// <summary>
		/// The only two-take array among the Link sounds; the rest hold one take each.
		/// </summary>
		public static readonly string[] LinkBiteHit =
		{
			"Play_NarutoShippudenSfx_LinkBiteHit_0",
			"Play_NarutoShippudenSfx_LinkBiteHit_1",
		};

		public static readonly string[] LinkBijuuForm =
		{
			"Play_NarutoShippudenSfx_LinkBijuuForm_0",
		};

		public static readonly string[] LinkBijuuFull =
		{
			"Play_NarutoShippudenSfx_LinkBijuuFull_0",
		};

		public static readonly string[] LinkBijuuCry =
		{
			"Play_NarutoShippudenSfx_LinkBijuuCry_0",
		};

		/// <summary>
		/// Every name follows the pattern Play_NarutoShippudenSfx_&lt;Sound&gt;_&lt;take&gt;. A new
		/// take or sound must use a name that matches an event built into the bank named above.
		/// </summary>
		public static readonly string[] LinkBijuuThrow =
		{
			"Play_NarutoShippudenSfx_LinkBijuuThrow_0",
		};
	}
}
