// Stand-in for the host: what the game does around the plug-in, for the example and the tests to call.

namespace StandIn
{
    public static class Game
    {
        /// <summary>The game takes the registered content: catalogs, tokens, console commands, then RoR2Application.onLoad.</summary>
        public static void LoadContent() { }

        public static Run StartRun(float difficultyCoefficient = 1f) { return default; }

        public static Stage StartStage() { return default; }

        /// <summary>Spawns a body of the catalog for a local player, with its master and input.</summary>
        public static CharacterBody SpawnPlayer(string bodyName, Vector3 position) { return default; }

        /// <summary>A plain body of the monster team with this much health.</summary>
        public static CharacterBody SpawnMonster(float health, Vector3 position) { return default; }

        /// <summary>A plain survivor body of another name on the player team (a partner for the bonds).</summary>
        public static CharacterBody SpawnAlly(string bodyName, Vector3 position) { return default; }

        /// <summary>Holds or releases a key on a player's body: primary, secondary, utility, special, jump, sprint.</summary>
        public static void Hold(CharacterBody body, string key, bool down) { }

        /// <summary>Points a player's aim: yaw and pitch in degrees (pitch below zero looks down).</summary>
        public static void Aim(CharacterBody body, float yaw, float pitch) { }

        /// <summary>Types a line into the game's console.</summary>
        public static void Command(string line) { }

        /// <summary>Ends the run: cleared (won) or lost.</summary>
        public static void EndRun(bool cleared) { }
    }
}
