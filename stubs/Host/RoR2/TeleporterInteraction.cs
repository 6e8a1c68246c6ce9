// Stand-in for the game (Risk of Rain 2): not the real code. The stage's teleporter: its event begins (the boss
// comes), its zone charges while a living player stands in it, and then it is charged.

namespace RoR2
{
    public class TeleporterInteraction : NetworkBehaviour
    {
        public static event Action<TeleporterInteraction> onTeleporterBeginChargingGlobal;
        public static event Action<TeleporterInteraction> onTeleporterChargedGlobal;
        public static TeleporterInteraction instance { get; set; }
        public bool isCharging { get; set; }
        public bool isCharged { get; set; }
        public BossGroup bossGroup { get; set; }
        public HoldoutZoneController holdoutZoneController { get; set; }

        internal void BeginCharging()
        {
            instance = this;
            isCharging = true;
            onTeleporterBeginChargingGlobal?.Invoke(this);
        }

        internal void Charged()
        {
            if (isCharged)
                return;
            isCharging = false;
            isCharged = true;
            onTeleporterChargedGlobal?.Invoke(this);
        }

        private void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }
    }
}
