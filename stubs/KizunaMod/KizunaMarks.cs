// Replacement of the KizunaMod framework, written from its callers in this plug-in: hit marks a bond
// part puts on its attacks, and what they do to the one hit (on the server).

namespace KizunaMod
{
    public static class KizunaMarks
    {
        /// <summary>Sets the one hit alight, as the blaze release would: a burn.</summary>
        public static readonly R2API.DamageAPI.ModdedDamageType enton;
        /// <summary>Stuns the one hit for a long time.</summary>
        public static readonly R2API.DamageAPI.ModdedDamageType longStun;

        public const float longStunSeconds = 3f;

        static KizunaMarks()
        {
            enton = R2API.DamageAPI.ReserveDamageType();
            longStun = R2API.DamageAPI.ReserveDamageType();
            GlobalEventManager.onServerDamageDealt += OnDamageDealt;
        }

        public static void Mark(BlastAttack attack, R2API.DamageAPI.ModdedDamageType mark)
        {
            R2API.DamageAPI.AddModdedDamageType(attack, mark);
        }

        public static void Mark(OverlapAttack attack, R2API.DamageAPI.ModdedDamageType mark)
        {
            R2API.DamageAPI.AddModdedDamageType(attack, mark);
        }

        private static void OnDamageDealt(DamageReport report)
        {
            if (report?.damageInfo == null || !report.victimBody || !report.victim || !report.victim.alive) return;
            if (R2API.DamageAPI.HasModdedDamageType(report.damageInfo, longStun))
            {
                var stun = report.victimBody.GetComponent<SetStateOnHurt>();
                if (stun && stun.canBeStunned) stun.SetStun(longStunSeconds);
            }
            if (R2API.DamageAPI.HasModdedDamageType(report.damageInfo, enton) && report.damageInfo.attacker)
            {
                var burn = new InflictDotInfo
                {
                    attackerObject = report.damageInfo.attacker,
                    victimObject = report.victimBody.gameObject,
                    dotIndex = DotController.DotIndex.Burn,
                    damageMultiplier = 1f,
                };
                DotController.InflictDot(ref burn);
            }
        }
    }
}
