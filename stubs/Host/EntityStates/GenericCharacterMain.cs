// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace EntityStates
{
    public class GenericCharacterMain : BaseCharacterMain
    {
        public virtual void GatherInputs() { }
        public virtual void ProcessJump() { }
    }
}
