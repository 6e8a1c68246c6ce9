// Stand-in for the game (Wwise sound engine): not the real code. The plug-in imports this namespace and calls nothing in it.

namespace AK.Wwise
{
    public class Bank
    {
    }
}
