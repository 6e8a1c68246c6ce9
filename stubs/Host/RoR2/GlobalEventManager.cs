// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class GlobalEventManager : MonoBehaviour
    {
        public static event Action<DamageReport> onServerDamageDealt;
        public static event Action<DamageReport> onCharacterDeathGlobal;
        public static GlobalEventManager instance;
        public void OnHitEnemy(DamageInfo p0, GameObject p1) { }
        public void OnHitAll(DamageInfo p0, GameObject p1) { }
    }
}
