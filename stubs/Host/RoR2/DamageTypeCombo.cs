// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public struct DamageTypeCombo
    {
        public DamageType damageType;
        public DamageSource damageSource;

        public DamageTypeCombo(DamageType damageType, DamageSource damageSource)
        {
            this.damageType = damageType;
            this.damageSource = damageSource;
        }

        public static DamageTypeCombo Generic => new DamageTypeCombo(DamageType.Generic, DamageSource.NoneSpecified);
        public static DamageTypeCombo GenericPrimary => new DamageTypeCombo(DamageType.Generic, DamageSource.Primary);
        public static DamageTypeCombo GenericSecondary => new DamageTypeCombo(DamageType.Generic, DamageSource.Secondary);
        public static DamageTypeCombo GenericUtility => new DamageTypeCombo(DamageType.Generic, DamageSource.Utility);
        public static DamageTypeCombo GenericSpecial => new DamageTypeCombo(DamageType.Generic, DamageSource.Special);

        public static implicit operator DamageTypeCombo(DamageType damageType)
        {
            return new DamageTypeCombo(damageType, DamageSource.NoneSpecified);
        }

        public static DamageTypeCombo operator |(DamageTypeCombo a, DamageType b)
        {
            return new DamageTypeCombo(a.damageType | b, a.damageSource);
        }
    }
}
