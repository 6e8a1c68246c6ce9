// Stand-in for the Unity engine: an animator controller, with the clips, layers and parameters it holds.

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

        internal string[] layers = new string[0];

        internal AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
    }
}
