// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls. Sounds
// are not played: they are kept in StandIn.Record (kind "sound").

namespace RoR2
{
    public static class Util
    {
        private static uint lastSoundId;

        /// <summary>Plays a sound event on an object; returns the playing id, or 0 for no event.</summary>
        public static uint PlaySound(string soundString, GameObject gameObject)
        {
            if (string.IsNullOrEmpty(soundString))
            {
                return 0;
            }
            StandIn.Record.Add("sound", soundString);
            return ++lastSoundId;
        }

        /// <summary>The same, at a pitch that follows the attack speed (there is no pitch here).</summary>
        public static uint PlayAttackSpeedSound(string soundString, GameObject gameObject, float attackSpeed)
        {
            return PlaySound(soundString, gameObject);
        }

        /// <summary>A random roll that succeeds `percentChance` times in 100 (luck is not counted).</summary>
        public static bool CheckRoll(float percentChance, CharacterMaster master)
        {
            if (percentChance <= 0f)
            {
                return false;
            }
            if (percentChance >= 100f)
            {
                return true;
            }
            return Random.Range(0f, 100f) < percentChance;
        }

        /// <summary>A look rotation that stays the identity for a zero direction.</summary>
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward)
        {
            return forward.sqrMagnitude > 0f ? Quaternion.LookRotation(forward) : Quaternion.identity;
        }

        public static GameObject FindNetworkObject(NetworkInstanceId networkInstanceId)
        {
            return NetworkServer.FindLocalObject(networkInstanceId);
        }
    }
}
