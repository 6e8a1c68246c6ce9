// Stand-in for the R2API modding library: not the real code; it holds only the members this plug-in calls.

namespace R2API
{
    // Damage types of the mods' own, beyond the game's flags. An attack carries its set in an internal
    // field (moddedDamageTypes on DamageInfo, BlastAttack and OverlapAttack); the attacks copy it into the
    // DamageInfos they deal.
    public static class DamageAPI
    {
        private static int reserved;

        public enum ModdedDamageType
        {
        }

        public static ModdedDamageType ReserveDamageType()
        {
            return (ModdedDamageType)reserved++;
        }

        public static void AddModdedDamageType(DamageInfo damageInfo, ModdedDamageType type)
        {
            damageInfo.moddedDamageTypes.Add(type);
        }

        public static void AddModdedDamageType(BlastAttack blastAttack, ModdedDamageType type)
        {
            blastAttack.moddedDamageTypes.Add(type);
        }

        public static void AddModdedDamageType(OverlapAttack overlapAttack, ModdedDamageType type)
        {
            overlapAttack.moddedDamageTypes.Add(type);
        }

        public static bool HasModdedDamageType(DamageInfo damageInfo, ModdedDamageType type)
        {
            return damageInfo != null && damageInfo.moddedDamageTypes.Contains(type);
        }
    }
}
