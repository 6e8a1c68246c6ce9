// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public struct DamageTypeCombo
    {
        public static DamageTypeCombo GenericSpecial { get; set; }
        public DamageType damageType;
        public static DamageTypeCombo Generic { get; set; }
        public static DamageTypeCombo GenericPrimary { get; set; }
        public static DamageTypeCombo GenericSecondary { get; set; }
        public static DamageTypeCombo GenericUtility { get; set; }
        public static implicit operator DamageTypeCombo(DamageType dt) { return default; }
        public DamageSource damageSource;
        public static DamageTypeCombo operator |(DamageTypeCombo a, DamageType b) { return default; }
    }
}
