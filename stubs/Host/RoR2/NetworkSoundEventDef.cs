// Stand-in for the game (Risk of Rain 2): not the real code. A sound event that the server can play for everyone.

namespace RoR2
{
    public class NetworkSoundEventDef : ScriptableObject
    {
        /// <summary>The sound event's name, as Util.PlaySound takes it.</summary>
        public string eventName;
        /// <summary>Assigned by the NetworkSoundEventCatalog when the content is loaded.</summary>
        public NetworkSoundEventIndex index = NetworkSoundEventIndex.Invalid;
    }
}
