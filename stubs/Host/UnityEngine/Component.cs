// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; set; }
        public T GetComponent<T>() { return default; }
        public Transform transform { get; set; }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return default; }
        public T[] GetComponents<T>() { return default; }
        public T[] GetComponentsInChildren<T>() { return default; }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return default; }
        public T GetComponentInChildren<T>(bool includeInactive) { return default; }
        public T GetComponentInParent<T>() { return default; }
        public bool TryGetComponent<T>(out T component) { component = default; return default; }
    }
}
