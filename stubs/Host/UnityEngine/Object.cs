// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class Object
    {
        public static implicit operator bool(Object o) { return default; }
        public static void Destroy(Object obj) { }
        public string name { get; set; }
        public static bool operator !=(Object a, Object b) { return default; }
        public static bool operator ==(Object a, Object b) { return default; }
        public static T Instantiate<T>(T original, Transform parent) { return default; }
        public static void Destroy(Object obj, float t) { }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) { return default; }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { }
        public static void DestroyImmediate(Object obj) { }
        public static T Instantiate<T>(T original) { return default; }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) { return default; }
        public static T[] FindObjectsOfType<T>() { return default; }
    }
}
