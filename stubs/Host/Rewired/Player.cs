// Stand-in for the Rewired input library of the game: not the real code; it holds only the members this plug-in calls.

namespace Rewired
{
    public class Player
    {
        public bool GetButtonDown(string actionName) { return default; }
    }
}
