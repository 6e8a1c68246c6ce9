// Stand-in for the game (Risk of Rain 2): not the real code. One box of a HitBoxGroup: its transform gives centre and size.

namespace RoR2
{
    public class HitBox : MonoBehaviour
    {
    }
}
