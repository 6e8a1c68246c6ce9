// Stand-in for the Unity engine: how a line's texture is laid along it.

namespace UnityEngine
{
    public enum LineTextureMode
    {
        Stretch,
        Tile,
    }
}
