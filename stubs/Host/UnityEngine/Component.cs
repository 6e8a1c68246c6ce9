// Stand-in for the Unity engine: a part of a GameObject. Its lookups go through its object.

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject?.transform;

        internal override string GetName() => m_GameObject is null ? base.GetName() : m_GameObject.name;

        internal override void SetName(string value)
        {
            if (m_GameObject is null)
            {
                base.SetName(value);
            }
            else
            {
                m_GameObject.name = value;
            }
        }

        /// <summary>Called once the component is on its object (colliders join the physics world here).</summary>
        internal virtual void OnAttached()
        {
        }

        /// <summary>Called when the component is destroyed.</summary>
        internal virtual void OnDetached()
        {
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);

        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => m_GameObject.GetComponentsInChildren(type, includeInactive);

        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
    }
}
