// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public static class Util
    {
        public static uint PlaySound(string p0, GameObject p1) { return default; }
        public static GameObject FindNetworkObject(NetworkInstanceId p0) { return default; }
        public static Quaternion QuaternionSafeLookRotation(Vector3 p0) { return default; }
        public static bool CheckRoll(float p0, CharacterMaster p1) { return default; }
        public static uint PlayAttackSpeedSound(string p0, GameObject p1, float p2) { return default; }
    }
}
