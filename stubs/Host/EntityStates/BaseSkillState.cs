// Stand-in for the game (Risk of Rain 2): not the real code. A state that a skill started.

namespace EntityStates
{
    public class BaseSkillState : BaseState
    {
    }
}
