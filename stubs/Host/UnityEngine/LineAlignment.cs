// Stand-in for the Unity engine: which way a line faces.

namespace UnityEngine
{
    public enum LineAlignment
    {
        View,
        TransformZ,
    }
}
