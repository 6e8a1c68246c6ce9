// Stand-in for the game (Risk of Rain 2): not the real code. The Commando's death state, a plain death here.

namespace EntityStates.Commando
{
    public class DeathState : GenericCharacterDeath
    {
    }
}
