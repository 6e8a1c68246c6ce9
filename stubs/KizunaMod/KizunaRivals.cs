// Replacement of the KizunaMod framework, written from its callers in this plug-in: the rivals the
// framework's encounter can bring, and their spawning.

namespace KizunaMod
{
    public static class KizunaRivals
    {
        private class Rival
        {
            public bool side;
            public GameObject master;
        }

        private static readonly Dictionary<string, Rival> rivals = new Dictionary<string, Rival>();

        /// <summary>A rival under the key, on one side of the pair the key names.</summary>
        public static void Register(string key, bool side, GameObject masterPrefab)
        {
            rivals[key] = new Rival { side = side, master = masterPrefab };
        }

        public const float arenaRadius = 40f;

        /// <summary>
        /// What the encounter does: the rival's master comes in on the monster team, his body stands
        /// at the point with its rival component, and a ring arena is laid around him. Null for a key
        /// nobody registered. The rival is named by its key or by its body's name.
        /// </summary>
        public static CharacterBody Spawn(string key, Vector3 position)
        {
            if (!rivals.TryGetValue(key, out var rival))
                rival = rivals.Values.FirstOrDefault(each => each.master && BodyOf(each.master) == key);
            if (rival == null || !rival.master) return null;
            var master = Object.Instantiate(rival.master).GetComponent<CharacterMaster>();
            master.teamIndex = TeamIndex.Monster;
            var body = master.SpawnBody(position, Quaternion.identity);
            if (!body) return null;
            var boss = body.GetComponent<KizunaRivalBoss>();
            if (!boss) boss = body.gameObject.AddComponent<KizunaRivalBoss>();
            KizunaArena.Ring(position, arenaRadius, body.transform.forward).rival = boss;
            return body;
        }

        private static string BodyOf(GameObject masterPrefab)
        {
            var master = masterPrefab.GetComponent<CharacterMaster>();
            return master && master.bodyPrefab ? master.bodyPrefab.name : null;
        }
    }
}
