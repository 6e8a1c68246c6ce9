// Replacement of the KizunaMod framework, written from its callers in this plug-in: the geometry of
// the bond moves. Each function depends only on its inputs (and the floor), so both partners' parts
// and every peer get the same points.

namespace KizunaMod
{
    public static class KizunaCombos
    {
        private static Vector3 Right(Vector3 forward)
        {
            return Vector3.Cross(Vector3.up, forward);
        }

        /// <summary>The level direction at that many degrees around the up axis from the pair's side.</summary>
        private static Vector3 Around(Vector3 forward, float degrees)
        {
            return Quaternion.AngleAxis(degrees, Vector3.up) * -forward;
        }

        // Nine Beasts: a ground ring of eight clones, an overhead start for each dive (8 is the
        // hero's, over the target), a landing close around the target, and the dive times.
        public static Vector3 NineCloneSpot(KizunaCombo c, Vector3 target, Vector3 forward, int i)
        {
            return Kizuna.Ground(target + Around(forward, 22.5f + 45f * i) * c["ringRadius"], 3f, 6f);
        }

        public static Vector3 NineShurikenSpot(KizunaCombo c, Vector3 target, Vector3 forward, int i)
        {
            if (i >= 8) return target + Vector3.up * (c["hangHeight"] + 1f);
            return target + Around(forward, 22.5f + 45f * i) * (c["ringRadius"] * 0.5f) + Vector3.up * c["hangHeight"];
        }

        public static Vector3 NineStrikeSpot(KizunaCombo c, Vector3 target, Vector3 forward, int i)
        {
            if (i >= 8) return target;
            return Kizuna.Ground(target + Around(forward, 22.5f + 45f * i) * c["strikeRing"], 3f, 6f);
        }

        public static float NineDiveStart(KizunaCombo c, int i)
        {
            return c["grab"] + c["diveGap"] * i;
        }

        // Whirlpool Prison: the water prison's middle, above the target.
        public static Vector3 PrisonCenter(KizunaCombo c, Vector3 target)
        {
            return target + Vector3.up * c["prisonHeight"];
        }

        // Shadow Swap: the stands on either side of the approach, the point above the target, the
        // four clones' seal stands, the front pair's strike spots and the stand behind the target.
        public static Vector3 SwapStand(KizunaCombo c, Vector3 target, Vector3 forward, bool right)
        {
            Vector3 side = Right(forward) * (right ? c["standSide"] : -c["standSide"]);
            return Kizuna.Ground(target + side - forward * c["standDistance"], 3f, 6f);
        }

        public static Vector3 SwapOver(KizunaCombo c, Vector3 target)
        {
            return target + Vector3.up * c["overHeight"];
        }

        public static Vector3 SwapCloneStand(KizunaCombo c, Vector3 target, Vector3 forward, int k)
        {
            // 0 and 1 stand in front, 2 and 3 behind them; even ones to the left.
            float back = k < 2 ? c["standDistance"] - 1f : c["standDistance"] + 1.5f;
            float side = (k % 2 == 0 ? -1f : 1f) * (k < 2 ? 2f : 2.5f);
            return Kizuna.Ground(target - forward * back + Right(forward) * side, 3f, 6f);
        }

        public static Vector3 SwapCloneSpot(KizunaCombo c, Vector3 target, Vector3 forward, int k)
        {
            float side = k % 2 == 0 ? -1.2f : 1.2f;
            return Kizuna.Ground(target - forward * c["strikeShort"] + Right(forward) * side, 3f, 6f);
        }

        public static Vector3 SwapBehind(KizunaCombo c, Vector3 target, Vector3 forward)
        {
            return Kizuna.Ground(target + forward * c["behind"], 3f, 6f);
        }

        // Thousand Reflections: the drop point high over the target, the strike order, the leap
        // times and the six mirrors on a ring around the target.
        public static Vector3 ReflectionOverhead(KizunaCombo c, Vector3 target)
        {
            return target + Vector3.up * c["overheadHeight"];
        }

        private static readonly int[] mirrorOrder = { 0, 3, 1, 4, 2, 5 };

        public static int ReflectionMirror(int slot)
        {
            return mirrorOrder[((slot % 6) + 6) % 6];
        }

        public static float ReflectionLeap(KizunaCombo c, int slot)
        {
            return c["leapStart"] + c["leapGap"] * slot;
        }

        public static Vector3 HakuMirror(KizunaCombo c, Vector3 target, Vector3 forward, int slot)
        {
            return target + Around(forward, 30f + 60f * slot) * c["mirrorRadius"];
        }

        // Rasen Tarengan: eight clones on a fan on the pair's side; k and 7 - k mirror each other.
        public static Vector3 TarenganCloneSpot(KizunaCombo c, Vector3 target, Vector3 forward, int k)
        {
            float spread = c["fanSpread"];
            float angle = -spread * 0.5f + spread * k / 7f;
            return Kizuna.Ground(target + Around(forward, angle) * c["fanRadius"], 3f, 6f);
        }
    }
}
