// Stand-in for the game (Risk of Rain 2): not the real code. A player of the run, on the network: its master,
// and its local user when it plays at this machine.

namespace RoR2
{
    public class NetworkUser : NetworkBehaviour
    {
        public CharacterMaster master { get; set; }
        public LocalUser localUser;
        public bool isLocalPlayer { get; set; }

        public CharacterBody GetCurrentBody()
        {
            return master ? master.GetBody() : null;
        }
    }
}
