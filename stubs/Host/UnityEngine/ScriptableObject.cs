// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() { return default; }
    }
}
