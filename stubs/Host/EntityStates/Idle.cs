// Stand-in for the game (Risk of Rain 2): not the real code. A state that does nothing (a weapon machine at rest).

namespace EntityStates
{
    public class Idle : EntityState
    {
    }
}
