// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class PlayerCharacterMasterController : NetworkBehaviour
    {
        public static ReadOnlyCollection<PlayerCharacterMasterController> instances { get; set; }
        public CharacterMaster master { get; set; }
        public NetworkUser networkUser { get; set; }
    }
}
