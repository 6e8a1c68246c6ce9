// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class NetworkUser : NetworkBehaviour
    {
        public CharacterMaster master { get; set; }
        public CharacterBody GetCurrentBody() { return default; }
        public LocalUser localUser;
        public bool isLocalPlayer { get; set; }
    }
}
