// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // The game's damage and death events, and the on-hit procs the attacks ask for. StandIn.Game makes the instance.
    public class GlobalEventManager : MonoBehaviour
    {
        public static GlobalEventManager instance { get; private set; }

        public static event Action<DamageReport> onServerDamageDealt;
        public static event Action<DamageReport> onCharacterDeathGlobal;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        // A hit landed on an enemy: IgniteOnHit sets it alight, a burn worth half the hit.
        public void OnHitEnemy(DamageInfo damageInfo, GameObject victim)
        {
            if (!NetworkServer.active || damageInfo == null || damageInfo.rejected || !victim)
                return;
            if ((damageInfo.damageType.damageType & DamageType.IgniteOnHit) != 0)
            {
                InflictDotInfo dot = new InflictDotInfo
                {
                    attackerObject = damageInfo.attacker,
                    victimObject = victim,
                    dotIndex = DotController.DotIndex.Burn,
                    totalDamage = damageInfo.damage * 0.5f,
                    damageMultiplier = 1f,
                };
                CharacterBody attackerBody = damageInfo.attacker ? damageInfo.attacker.GetComponent<CharacterBody>() : null;
                if (attackerBody && attackerBody.inventory)
                    StrengthenBurnUtils.CheckDotForUpgrade(attackerBody.inventory, ref dot);
                DotController.InflictDot(ref dot);
            }
        }

        // A hit landed on anything: no item here procs on it.
        public void OnHitAll(DamageInfo damageInfo, GameObject hitObject)
        {
        }

        internal static void ServerDamageDealt(DamageReport report)
        {
            onServerDamageDealt?.Invoke(report);
        }

        internal static void ServerCharacterDeath(DamageReport report)
        {
            onCharacterDeathGlobal?.Invoke(report);
        }
    }
}
