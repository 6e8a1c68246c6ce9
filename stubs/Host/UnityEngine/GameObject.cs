// Stand-in for the Unity engine: an object in the scene with its components; the first is always its
// Transform. A new GameObject is live at the scene's root. Components added to an object that is
// active in the hierarchy wake at once (Awake, then OnEnable); see StandIn.Engine for the loop.

using StandIn;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the components in a list with the Transform first and answers component lookups by
    /// walking that list and the Transform's children, counting objects under the hidden prefab
    /// root as active.
    /// </summary>
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        Transform m_Transform;
        bool m_ActiveSelf = true;

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        GameObject(string name, bool parked)
        {
            this.name = name;
            m_Transform = new Transform();
            Attach(m_Transform);
            Engine.objects.Add(this);
            if (parked)
            {
                m_Transform.AttachTo(Engine.prefabRoot);
            }
        }

        /// <summary>A new object already under the hidden prefab root, so nothing on it wakes.</summary>
        internal static GameObject CreateParked(string name) => new GameObject(name, true);

        public Transform transform => m_Transform;

        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = m_Transform.m_Parent;
                return m_ActiveSelf && !destroyed && (parent is null || parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>Active up to the hidden prefab root: what component lookups treat as active, so prefabs can be searched.</summary>
        internal bool activeForLookup
        {
            get
            {
                Transform parent = m_Transform.m_Parent;
                if (parent is null || parent == Engine.prefabRoot)
                {
                    return m_ActiveSelf;
                }
                return m_ActiveSelf && parent.gameObject.activeForLookup;
            }
        }

        /// <summary>The scene the object is in; a prefab's scene is not loaded.</summary>
        public Scene scene => new Scene(!destroyed && !Engine.IsParked(this));

        public void SetActive(bool value)
        {
            if (value == m_ActiveSelf)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now)
            {
                Engine.ActivationChanged(this, now);
            }
        }

        internal void Attach(Component component)
        {
            component.m_GameObject = this;
            components.Add(component);
            component.OnAttached();
        }

        /// <summary>Swaps the Transform for one of a derived type (a RectTransform), keeping its place and children.</summary>
        internal Transform ReplaceTransform(Type type)
        {
            Transform old = m_Transform;
            var made = (Transform)Activator.CreateInstance(type, true);
            made.m_GameObject = this;
            made.localPosition = old.localPosition;
            made.localRotation = old.localRotation;
            made.localScale = old.localScale;
            Transform parent = old.m_Parent;
            if (parent is object)
            {
                parent.children[parent.children.IndexOf(old)] = made;
                made.m_Parent = parent;
            }
            foreach (Transform child in old.children)
            {
                child.m_Parent = made;
                made.children.Add(child);
            }
            old.children.Clear();
            old.destroyed = true;
            components[0] = made;
            m_Transform = made;
            return made;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return componentType == m_Transform.GetType() ? null : ReplaceTransform(componentType);
            }
            // what the engine adds first for a component that requires it
            if (typeof(NetworkBehaviour).IsAssignableFrom(componentType) && GetComponent<NetworkIdentity>() is null)
            {
                // Required components come only from the hard-coded cases in this method, not from
                // a type's RequireComponent attributes as in Unity.
                AddComponent(typeof(NetworkIdentity));
            }
            if (typeof(UIBehaviour).IsAssignableFrom(componentType) && !(m_Transform is RectTransform))
            {
                ReplaceTransform(typeof(RectTransform));
            }
            var component = (Component)Copier.Create(componentType);
            Attach(component);
            // and what comes with it
            if (component is ParticleSystem && GetComponent<ParticleSystemRenderer>() is null)
            {
                AddComponent(typeof(ParticleSystemRenderer));
            }
            if (component is TextMesh && GetComponent<MeshRenderer>() is null)
            {
                AddComponent(typeof(MeshRenderer));
            }
            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                Engine.Wake(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T match)
                {
                    return match;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => Below(typeof(T), includeInactive).OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => Below(typeof(T), includeInactive).OfType<T>().ToArray();

        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => Below(type, includeInactive).ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t is object && t != Engine.prefabRoot; t = t.m_Parent)
            {
                if (t.gameObject.activeForLookup)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default;
        }

        /// <summary>Components of a type on this object and its descendants, depth first.</summary>
        IEnumerable<Component> Below(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            void Walk(GameObject gameObject)
            {
                if (!includeInactive && !gameObject.activeForLookup)
                {
                    return;
                }
                foreach (Component component in gameObject.components)
                {
                    if (type.IsInstanceOfType(component))
                    {
                        found.Add(component);
                    }
                }
                foreach (Transform child in gameObject.m_Transform.children)
                {
                    Walk(child.gameObject);
                }
            }
            Walk(this);
            return found;
        }

        /// <summary>A sphere like the engine's built-in primitive: 1 unit across, with a mesh, a renderer and a sphere collider.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Every primitive type gets a SphereCollider of radius 0.5 here, whereas Unity gives
            // each shape its own collider, such as a BoxCollider for a cube or a CapsuleCollider
            // for a capsule.
            var primitive = new GameObject(type.ToString());
            primitive.AddComponent<MeshFilter>().sharedMesh = Resources.Builtin<Mesh>(type.ToString());
            primitive.AddComponent<MeshRenderer>().sharedMaterial = Resources.Builtin<Material>("Default-Material");
            primitive.AddComponent<SphereCollider>().radius = 0.5f;
            return primitive;
        }
    }
}
