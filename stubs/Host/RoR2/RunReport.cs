// Stand-in for the game (Risk of Rain 2): not the real code. How a run ended: won or lost.

namespace RoR2
{
    public class RunReport
    {
        public GameEndingDef gameEnding;
    }
}
