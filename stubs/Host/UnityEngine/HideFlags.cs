// Stand-in for the Unity engine: how an object is kept and shown in the editor (held, no effect).

namespace UnityEngine
{
    public enum HideFlags
    {
        None,
        DontUnloadUnusedAsset,
    }
}
