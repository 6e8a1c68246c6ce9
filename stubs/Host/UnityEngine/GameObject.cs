// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class GameObject : Object
    {
        public T[] GetComponents<T>() { return default; }
        public Transform transform { get; set; }
        public T AddComponent<T>() { return default; }
        public T GetComponent<T>() { return default; }
        public void SetActive(bool v) { }
        public GameObject(string name) { }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return default; }
        public T[] GetComponentsInChildren<T>() { return default; }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return default; }
        public bool activeSelf { get; set; }
        public bool activeInHierarchy { get; set; }
        public Component AddComponent(Type t) { return default; }
        public T GetComponentInChildren<T>() { return default; }
        public GameObject(string name, params Type[] components) { }
        public T GetComponentInChildren<T>(bool includeInactive) { return default; }
        public static GameObject CreatePrimitive(PrimitiveType type) { return default; }
        public int layer { get; set; }
        public Scene scene { get; set; }
        public Component GetComponent(Type t) { return default; }
    }
}
