// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public static class EffectManager
    {
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit) { }
        public static void SimpleSoundEffect(NetworkSoundEventIndex soundEventIndex, Vector3 soundPosition, bool transmit) { }
    }
}
