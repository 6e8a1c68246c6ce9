// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls. (The
// stand-in is host and server at once, so ExecuteOnServer changes nothing.)

namespace RoR2
{
    public enum ConVarFlags
    {
        ExecuteOnServer,
    }
}
