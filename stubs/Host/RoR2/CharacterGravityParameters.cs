// Stand-in for the game (Risk of Rain 2): not the real code. What turns a body's gravity off: any channelled
// anti-gravity counted here.

namespace RoR2
{
    public struct CharacterGravityParameters
    {
        public int channeledAntiGravityGranterCount;
    }
}
