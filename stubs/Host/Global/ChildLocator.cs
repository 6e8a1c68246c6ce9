// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

public class ChildLocator : MonoBehaviour
{
    public Transform FindChild(string p0) { return default; }
}
