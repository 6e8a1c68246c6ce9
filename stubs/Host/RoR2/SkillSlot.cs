// Stand-in for the game (Risk of Rain 2): not the real code. The four skill slots of a body.

namespace RoR2
{
    public enum SkillSlot
    {
        None = -1,
        Primary,
        Secondary,
        Utility,
        Special,
    }
}
