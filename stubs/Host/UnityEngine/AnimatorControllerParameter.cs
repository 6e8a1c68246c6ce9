// Stand-in for the Unity engine: a parameter of an animator controller.

namespace UnityEngine
{
    public class AnimatorControllerParameter
    {
        public string name { get; set; }
    }
}
