// Stand-in for the game (Risk of Rain 2): not the real code. There is no pause screen here.

namespace RoR2
{
    public static class PauseManager
    {
        public static bool PauseScreenIsOpen() { return false; }
    }
}
