// Stand-in for the game (Risk of Rain 2): not the real code. A sound event's place in the NetworkSoundEventCatalog.

namespace RoR2
{
    public enum NetworkSoundEventIndex
    {
        Invalid = -1,
    }
}
