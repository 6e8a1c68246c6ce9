using System;
using RoR2;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Modules
{
    /// <summary>
    /// The ignite of the counted bodies burns the full hit. The game's ignite burns half of the
    /// hit's damage; the other half is added here as a burn of its own, upgraded by the
    /// attacker's items as the game's is.
    /// </summary>
    public static class FullIgnite
    {
        private static Func<CharacterBody, bool> include;

        public static void Init(Func<CharacterBody, bool> counted)
        {
            include = counted;
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
        }

        private static void OnServerDamageDealt(DamageReport report)
        {
            DamageInfo damageInfo = report?.damageInfo;
            CharacterBody attacker = report?.attackerBody;
            if (!NetworkServer.active || damageInfo == null || !attacker || !report.victim || !report.victim.alive)
            {
                return;
            }
            // Only a direct hit that ignites: never a burn tick, nor a hit that can't proc.
            if ((damageInfo.damageType.damageType & DamageType.IgniteOnHit) == 0 || report.dotType != DotController.DotIndex.None
                || damageInfo.procCoefficient <= 0f || !include(attacker))
            {
                return;
            }

            InflictDotInfo dot = new InflictDotInfo
            {
                attackerObject = attacker.gameObject,
                victimObject = report.victim.gameObject,
                totalDamage = damageInfo.damage * 0.5f,
                dotIndex = DotController.DotIndex.Burn,
                damageMultiplier = 1f
            };
            if (attacker.inventory)
            {
                StrengthenBurnUtils.CheckDotForUpgrade(attacker.inventory, ref dot);
            }
            DotController.InflictDot(ref dot);
        }
    }
}
