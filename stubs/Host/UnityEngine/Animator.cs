// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public void SetFloat(string p0, float p1) { }
        public int GetLayerIndex(string p0) { return default; }
        public float GetFloat(string p0) { return default; }
        public static int StringToHash(string p0) { return default; }
        public bool HasState(int p0, int p1) { return default; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; }
        public void SetLayerWeight(int p0, int p1) { }
        public void CrossFadeInFixedTime(string p0, float p1, int p2) { }
        public void Play(string p0, int p1, float p2) { }
        public void Update(float p0) { }
        public void SetLayerWeight(int p0, float p1) { }
        public AnimatorControllerParameter[] parameters { get; set; }
    }
}
