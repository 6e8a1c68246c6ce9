// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // Points a body at its model (a child of the body's object).
    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform { get; set; }
    }
}
