// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class LocalUser
    {
        public Rewired.Player inputPlayer { get; set; }
        public MPEventSystem eventSystem { get; set; }
    }
}
