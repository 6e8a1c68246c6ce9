// Stand-in for the R2API modding library: not the real code; it holds only the members this plug-in calls.

namespace R2API
{
    public static class DamageAPI
    {
        public static ModdedDamageType ReserveDamageType() { return default; }
        public static bool HasModdedDamageType(DamageInfo p0, ModdedDamageType p1) { return default; }
        public static void AddModdedDamageType(BlastAttack p0, ModdedDamageType p1) { }
        public enum ModdedDamageType
        {
        }
    }
}
