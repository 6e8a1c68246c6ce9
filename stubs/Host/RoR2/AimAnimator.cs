// Stand-in for the game (Risk of Rain 2): not the real code. Points a model's head and arms along the aim; an
// inert holder here.

namespace RoR2
{
    public class AimAnimator : MonoBehaviour
    {
    }
}
