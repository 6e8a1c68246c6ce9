// Replacement of the KizunaMod bond framework, written from its callers in this plug-in.

namespace KizunaMod
{
    public static class KizunaCombos
    {
        public static Vector3 PrisonCenter(KizunaCombo p0, Vector3 p1) { return default; }
        public static float NineDiveStart(KizunaCombo p0, int p1) { return default; }
        public static Vector3 SwapStand(KizunaCombo p0, Vector3 p1, Vector3 p2, bool right) { return default; }
        public static Vector3 SwapCloneSpot(KizunaCombo p0, Vector3 p1, Vector3 p2, int p3) { return default; }
        public static int ReflectionMirror(int p0) { return default; }
        public static float ReflectionLeap(KizunaCombo p0, int p1) { return default; }
        public static Vector3 NineShurikenSpot(KizunaCombo p0, Vector3 p1, Vector3 p2, int p3) { return default; }
        public static Vector3 NineStrikeSpot(KizunaCombo p0, Vector3 p1, Vector3 p2, int p3) { return default; }
        public static Vector3 NineCloneSpot(KizunaCombo p0, Vector3 p1, Vector3 p2, int p3) { return default; }
        public static Vector3 TarenganCloneSpot(KizunaCombo p0, Vector3 p1, Vector3 p2, int p3) { return default; }
        public static Vector3 SwapOver(KizunaCombo p0, Vector3 p1) { return default; }
        public static Vector3 SwapCloneStand(KizunaCombo p0, Vector3 p1, Vector3 p2, int p3) { return default; }
        public static Vector3 SwapBehind(KizunaCombo p0, Vector3 p1, Vector3 p2) { return default; }
        public static Vector3 ReflectionOverhead(KizunaCombo p0, Vector3 p1) { return default; }
        public static Vector3 HakuMirror(KizunaCombo p0, Vector3 p1, Vector3 p2, int p3) { return default; }
    }
}
