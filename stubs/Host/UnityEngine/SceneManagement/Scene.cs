// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public bool isLoaded { get; set; }
    }
}
