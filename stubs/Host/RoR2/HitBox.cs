// Stand-in for the game (Risk of Rain 2): not the real code. One box of a HitBoxGroup: a unit box placed by its
// transform (world position and rotation), sized by the transform's lossyScale.

namespace RoR2
{
    public class HitBox : MonoBehaviour
    {
    }
}
