// Stand-in for the game (Risk of Rain 2): not the real code. An ending of a run.

namespace RoR2
{
    public class GameEndingDef
    {
        public bool isWin;
    }
}
