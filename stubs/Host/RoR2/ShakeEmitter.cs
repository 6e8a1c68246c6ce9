// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class ShakeEmitter : MonoBehaviour
    {
        public static ShakeEmitter CreateSimpleShakeEmitter(Vector3 p0, Wave p1, float p2, float p3, bool p4) { return default; }
    }
}
