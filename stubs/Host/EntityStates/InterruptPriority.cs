// Stand-in for the game (Risk of Rain 2): not the real code. How hard a state is to interrupt, lowest first.

namespace EntityStates
{
    public enum InterruptPriority
    {
        Any,
        Skill,
        PrioritySkill,
        Pain,
        Stun,
        Frozen,
        Death,
    }
}
