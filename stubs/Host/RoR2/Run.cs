// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class Run : NetworkBehaviour
    {
        public static Run instance { get; set; }
        public int livingPlayerCount;
        public float compensatedDifficultyCoefficient;
        public static event Action<Run, RunReport> onClientGameOverGlobal;
        public float difficultyCoefficient;
    }
}
