// Stand-in for the game (Risk of Rain 2): not the real code. The network sound events the content registered, by index.

namespace RoR2
{
    public static class NetworkSoundEventCatalog
    {
        private static NetworkSoundEventDef[] defs = new NetworkSoundEventDef[0];

        /// <summary>Called by StandIn.Game.LoadContent with the defs from ContentAddition.AddNetworkSoundEventDef, in order.</summary>
        internal static void SetNetworkSoundEventDefs(NetworkSoundEventDef[] soundEventDefs)
        {
            defs = soundEventDefs.ToArray();
            for (int i = 0; i < defs.Length; i++)
            {
                defs[i].index = (NetworkSoundEventIndex)i;
            }
        }

        internal static string GetEventName(NetworkSoundEventIndex index)
        {
            int i = (int)index;
            return i >= 0 && i < defs.Length && defs[i] ? defs[i].eventName : null;
        }
    }
}
