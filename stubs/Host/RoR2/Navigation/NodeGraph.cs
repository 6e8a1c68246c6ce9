// Stand-in for the game (Risk of Rain 2): not the real code. The plug-in imports this namespace and calls nothing in it.

namespace RoR2.Navigation
{
    public class NodeGraph
    {
    }
}
