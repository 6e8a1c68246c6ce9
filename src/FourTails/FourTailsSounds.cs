using NarutoShippudenMod.Modules;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    public static class FourTailsSounds
    {
        // the Kyuubi roar that opens the transformation
        public const string roar = "Play_lemurianBruiser_spawn";
        // chakra hand thrown / caught
        public const string handThrow = "Play_loader_m2_launch";
        public const string handGrab = "Play_loader_m2_impact";
        // crater leap
        public const string leapJump = "Play_acrid_shift_jump";
        // ultimate: charge up, war-cry, shockwave ring
        public const string roarStart = "Play_beetle_queen_spawn";
        public const string roarWave = "Play_moonBrother_phaseJump_shockwave_single";

        // the transform's burst falls back to the game's cues for hosts without the Naruto SFX assets.
        public static string burst => StormVoice.Sfx(NarutoSfx.FourTransform, "Play_item_proc_igniteOnKill");
        // the change ending.
        public static string transformEnd => StormVoice.Sfx(NarutoSfx.FourRevert, "Play_item_proc_fireRingTornado_end");

        // the voice bank has its own claw cues to give
        public static string clawSwing => StormVoice.Sfx(NarutoSfx.FourClawSwing, "Play_acrid_m1_slash");
        public static string clawBigSwing => StormVoice.Sfx(NarutoSfx.FourBigSwing, "Play_acrid_m1_bigSlash");
        public static string clawHit => StormVoice.Sfx(NarutoSfx.FourClawHit, "Play_acrid_m1_hit");

        // ground slam + ultimate detonation
        public static string slam => StormVoice.Sfx(NarutoSfx.FourSlam, "Play_parent_attack1_slam");
        public static string craterLand => StormVoice.Sfx(NarutoSfx.FourCraterLand, "Play_moonBrother_phaseJump_land_impact");
        public static string explosion => StormVoice.Sfx(NarutoSfx.FourExplosion, "Play_item_use_meteor_impact");
    }
}
