// Stand-in for the game (Risk of Rain 2): not the real code. Spawns effects and plays network sounds; what it was
// asked is kept in StandIn.Record (kinds "effect" and "sound"). One process is host and client, so `transmit`
// changes nothing.

namespace RoR2
{
    public static class EffectManager
    {
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            if (!effectPrefab || effectData == null)
            {
                return;
            }
            StandIn.Record.Add("effect", effectPrefab.name);

            GameObject effect = Object.Instantiate(effectPrefab, effectData.origin, effectData.rotation);
            EffectComponent component = effect.GetComponent<EffectComponent>();
            if (!component)
            {
                return;
            }
            Transform referenced = effectData.rootObject ? effectData.rootObject.transform : null;
            if (component.positionAtReferencedTransform && referenced)
            {
                effect.transform.SetPositionAndRotation(referenced.position, referenced.rotation);
            }
            if (component.parentToReferencedTransform && referenced)
            {
                effect.transform.SetParent(referenced, true);
            }
            if (component.applyScale)
            {
                effect.transform.localScale = Vector3.one * effectData.scale;
            }
            component.effectData = effectData.Clone();
        }

        /// <summary>Plays the sound event of the NetworkSoundEventDef with this index.</summary>
        public static void SimpleSoundEffect(NetworkSoundEventIndex soundEventIndex, Vector3 soundPosition, bool transmit)
        {
            string eventName = NetworkSoundEventCatalog.GetEventName(soundEventIndex);
            if (!string.IsNullOrEmpty(eventName))
            {
                StandIn.Record.Add("sound", eventName);
            }
        }
    }
}
