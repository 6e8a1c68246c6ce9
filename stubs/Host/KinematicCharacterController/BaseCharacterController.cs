// Stand-in for the game (Risk of Rain 2, KinematicCharacterController): not the real code.

namespace KinematicCharacterController
{
    public class BaseCharacterController : MonoBehaviour
    {
    }
}
