// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class HoldoutZoneController : NetworkBehaviour
    {
        public bool IsBodyInChargingRadius(CharacterBody p0) { return default; }
    }
}
