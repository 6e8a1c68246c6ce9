// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class TeleporterInteraction : NetworkBehaviour
    {
        public static event Action<TeleporterInteraction> onTeleporterBeginChargingGlobal;
        public static TeleporterInteraction instance { get; set; }
        public bool isCharging { get; set; }
        public BossGroup bossGroup { get; set; }
        public static event Action<TeleporterInteraction> onTeleporterChargedGlobal;
        public bool isCharged { get; set; }
        public HoldoutZoneController holdoutZoneController { get; set; }
    }
}
