// Stand-in for the Unity engine: not the real code. A physics joint; inert.

namespace UnityEngine
{
    public class Joint : Component
    {
    }
}
