// Stand-in for the Unity engine: a setting kept by the object it is set on.

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32,
    }
}
