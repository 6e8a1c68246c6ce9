// Stand-in for the Unity engine: a camera (renders nothing).

namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }
}
