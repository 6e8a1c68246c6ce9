// Stand-in for the game (Risk of Rain 2, KinematicCharacterController): not the real code. The base of a
// character's controller.

namespace KinematicCharacterController
{
    public class BaseCharacterController : MonoBehaviour
    {
    }
}
