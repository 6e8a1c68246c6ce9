// Stand-in for the Unity engine: whether a renderer casts shadows (held, nothing is drawn).

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
    }
}
