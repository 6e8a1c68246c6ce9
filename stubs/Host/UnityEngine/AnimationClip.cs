// Stand-in for the Unity engine: an animation clip (no motion).

namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }
}
