// Stand-in for the game (Risk of Rain 2): not the real code. Marks a master as a player's; the player's keys
// reach the body through StandIn.Player.

namespace RoR2
{
    public class PlayerCharacterMasterController : NetworkBehaviour
    {
        static readonly List<PlayerCharacterMasterController> list = new List<PlayerCharacterMasterController>();

        public static ReadOnlyCollection<PlayerCharacterMasterController> instances { get; } = list.AsReadOnly();

        public CharacterMaster master => GetComponent<CharacterMaster>();
        public NetworkUser networkUser { get; set; }

        void OnEnable()
        {
            list.Add(this);
        }

        void OnDisable()
        {
            list.Remove(this);
        }
    }
}
