// Stand-in for the game (Risk of Rain 2): not the real code. The state a body enters when it dies.

namespace EntityStates
{
    public class GenericCharacterDeath : BaseState
    {
    }
}
