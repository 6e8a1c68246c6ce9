/*
 * Each property asks StormVoice.Sfx for the mod's form sound, names a stock game event as the
 * fallback, and is worked out again on every read.
 */
using NarutoShippudenMod.Modules;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode {
    // her form's sounds, each with a stock fallback
    public static class KuramaSounds {
        public static string transform => StormVoice.Sfx(NarutoSfx.KuramaTransform, "Play_item_proc_igniteOnKill");
        public static string flash => StormVoice.Sfx(NarutoSfx.KuramaFlash, "Play_huntress_shift_mini_blink");
        public static string flashEnd => StormVoice.Sfx(NarutoSfx.KuramaFlashEnd, "Play_huntress_shift_end");
        public static string orbThrow => StormVoice.Sfx(NarutoSfx.KuramaOrbThrow, "Play_loader_shift_release");
    }
}
