// Stand-in for the Unity engine: the one scene the stand-in world has.

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(bool isLoaded)
        {
            this.isLoaded = isLoaded;
        }

        public bool isLoaded { get; }
    }
}
