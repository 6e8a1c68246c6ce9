// Stand-in for the game (Risk of Rain 2): not the real code. The run: its difficulty, its players;
// at its end, the game-over report.

namespace RoR2
{
    public class Run : NetworkBehaviour
    {
        public static Run instance { get; set; }
        /// <summary>The run ended, won or lost: what the achievements that grant at the end read.</summary>
        public static event Action<Run, RunReport> onClientGameOverGlobal;

        /// <summary>The difficulty chosen (1 Drizzle, 2 Rainstorm, 3 Monsoon).</summary>
        public float difficultyCoefficient;
        public float compensatedDifficultyCoefficient;

        /// <summary>The players whose body is alive.</summary>
        public int livingPlayerCount => LivingPlayerBodies().Count();

        /// <summary>The living bodies of the players (the teleporter's zone charges while one is inside it).</summary>
        internal static IEnumerable<CharacterBody> LivingPlayerBodies()
        {
            foreach (PlayerCharacterMasterController player in PlayerCharacterMasterController.instances)
            {
                CharacterBody body = player && player.master ? player.master.GetBody() : null;
                if (body && body.healthComponent && body.healthComponent.alive)
                    yield return body;
            }
        }

        internal void Begin(float difficulty)
        {
            instance = this;
            difficultyCoefficient = difficulty;
            compensatedDifficultyCoefficient = difficulty;
        }

        internal void GameOver(bool cleared)
        {
            onClientGameOverGlobal?.Invoke(this, new RunReport { gameEnding = new GameEndingDef { isWin = cleared } });
        }

        private void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }
    }
}
