// Stand-in for the host: the engine's frame loop, which the example and the tests step, and the
// bookkeeping behind UnityEngine.Object (live objects, behaviours and their messages, destroys).
//
// A Step is one fixed frame of Time.fixedDeltaTime (1/60 s):
//   1. the clock advances (Time.time, Time.fixedTime; Time.deltaTime is the step), frameCount grows;
//   2. the event frameStarting is raised (for host parts with per-frame work: input, net messages);
//   3. Start for behaviours not started yet, then FixedUpdate of every live enabled behaviour;
//   4. Start for new ones, then Update; Start for new ones, then LateUpdate;
//   5. the destroys that are due take effect (Object.Destroy waits for this point of the frame).
// Behaviours run in order of their [DefaultExecutionOrder], then in the order they woke.
// Messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy) are found
// by name, at any access level, declared on the class or a base class. An exception thrown by one is
// recorded (Record kind "log") and the frame goes on, as in the engine.
// Prefabs and assets live under a hidden inactive root (prefabRoot), so they get no messages.

using System.Reflection;
using System.Runtime.CompilerServices;

namespace StandIn
{
    public static class Engine
    {
        /// <summary>The fixed step every Step advances.</summary>
        public const float step = 1f / 60f;

        /// <summary>How many frames have been stepped since the start or the last Reset.</summary>
        public static int frameCount { get; private set; }

        /// <summary>Raised at the start of every Step, after the clock advanced, before any behaviour runs.</summary>
        public static event Action frameStarting;

        /// <summary>Raised by Reset once every scene object is gone and the clock is back at zero.</summary>
        public static event Action resetDone;

        internal static readonly HashSet<GameObject> objects = new HashSet<GameObject>(ReferenceComparer.instance);
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static readonly Dictionary<Type, int> executionOrders = new Dictionary<Type, int>();
        static GameObject park;

        /// <summary>The hidden inactive root under which prefabs and assets are kept.</summary>
        public static Transform prefabRoot
        {
            get
            {
                if (park is null)
                {
                    park = new GameObject("Prefabs (hidden)");
                    park.SetActive(false);
                }
                return park.transform;
            }
        }

        /// <summary>Whether the object is a prefab or asset kept under the hidden root.</summary>
        public static bool IsParked(GameObject gameObject)
        {
            for (Transform t = gameObject.transform; t != null; t = t.m_Parent)
            {
                if (t.m_Parent is object && ReferenceEquals(t.m_Parent.gameObject, park))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>One fixed frame: FixedUpdate, then Update and LateUpdate of every live behaviour, then due destroys.</summary>
        public static void Step()
        {
            frameCount++;
            Time.Advance(step);
            frameStarting?.Invoke();
            RunPhase("FixedUpdate");
            RunPhase("Update");
            RunPhase("LateUpdate");
            DestroyDue();
            behaviours.RemoveAll(b => b.destroyed);
        }

        /// <summary>Steps until this much game time has passed.</summary>
        public static void Run(float seconds)
        {
            int steps = (int)Math.Ceiling(seconds / step - 1e-3);
            for (int i = 0; i < steps; i++)
            {
                Step();
            }
        }

        /// <summary>Destroys every scene object and sets the clock back, for a fresh start. Prefabs stay.</summary>
        public static void Reset()
        {
            pendingDestroys.Clear();
            foreach (GameObject gameObject in objects.ToArray())
            {
                if (!gameObject.destroyed && gameObject.transform.m_Parent is null && !ReferenceEquals(gameObject, park))
                {
                    DestroyNow(gameObject);
                }
            }
            behaviours.RemoveAll(b => b.destroyed);
            frameCount = 0;
            Time.Restart();
            Keyboard.Release();
            resetDone?.Invoke();
        }

        static void RunPhase(string message)
        {
            MonoBehaviour[] snapshot = behaviours.ToArray();
            foreach (MonoBehaviour behaviour in snapshot)
            {
                if (!behaviour.started && Live(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in snapshot)
            {
                if (behaviour.started && Live(behaviour))
                {
                    Send(behaviour, message);
                }
            }
        }

        static bool Live(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        /// <summary>Calls a message on an object if its class has it; returns whether it had.</summary>
        internal static bool Send(object target, string message)
        {
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method == null)
            {
                return false;
            }
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException exception)
            {
                Exception inner = exception.InnerException ?? exception;
                string where = target is Object o ? o.name + " (" + target.GetType().Name + ")" : target.GetType().Name;
                Record.Add("log", "Exception in " + where + "." + message + ": " + inner);
            }
            return true;
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            if (!messageCache.TryGetValue(type, out var methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                messageCache[type] = methods;
            }
            if (!methods.TryGetValue(message, out MethodInfo method))
            {
                const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                for (Type t = type; t != null && t != typeof(Object) && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, flags, null, Type.EmptyTypes, null);
                    if (method != null && method.IsGenericMethodDefinition)
                    {
                        method = null;
                    }
                }
                methods[message] = method;
            }
            return method;
        }

        static int ExecutionOrder(Type type)
        {
            if (!executionOrders.TryGetValue(type, out int order))
            {
                var attribute = type.GetCustomAttribute<DefaultExecutionOrder>(true);
                order = attribute != null ? attribute.order : 0;
                executionOrders[type] = order;
            }
            return order;
        }

        /// <summary>Awake (once) and OnEnable for a behaviour whose object is now active.</summary>
        internal static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                behaviour.executionOrder = ExecutionOrder(behaviour.GetType());
                Register(behaviour);
                Send(behaviour, "Awake");
            }
            if (Live(behaviour))
            {
                Enable(behaviour);
            }
        }

        static void Register(MonoBehaviour behaviour)
        {
            int index = behaviours.Count;
            while (index > 0 && behaviours[index - 1].executionOrder > behaviour.executionOrder)
            {
                index--;
            }
            behaviours.Insert(index, behaviour);
        }

        internal static void Enable(MonoBehaviour behaviour)
        {
            if (!behaviour.enabledLive)
            {
                behaviour.enabledLive = true;
                Send(behaviour, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour behaviour)
        {
            if (behaviour.enabledLive)
            {
                behaviour.enabledLive = false;
                Send(behaviour, "OnDisable");
            }
        }

        /// <summary>After an object's activeInHierarchy flipped: wakes or disables the behaviours below it that follow it.</summary>
        internal static void ActivationChanged(GameObject root, bool nowActive)
        {
            foreach (GameObject gameObject in Subtree(root, true))
            {
                foreach (Component component in gameObject.components.ToArray())
                {
                    if (component is MonoBehaviour behaviour && !behaviour.destroyed)
                    {
                        if (nowActive)
                        {
                            Wake(behaviour);
                        }
                        else
                        {
                            Disable(behaviour);
                        }
                    }
                }
            }
        }

        /// <summary>The object and its descendants, depth first; with activeOnly, only those reached through children that are active themselves.</summary>
        static List<GameObject> Subtree(GameObject root, bool activeOnly)
        {
            var found = new List<GameObject>();
            void Walk(Transform transform)
            {
                found.Add(transform.gameObject);
                foreach (Transform child in transform.children.ToArray())
                {
                    if (!activeOnly || child.gameObject.activeSelf)
                    {
                        Walk(child);
                    }
                }
            }
            Walk(root.transform);
            return found;
        }

        /// <summary>Object.Destroy: takes effect at the end of the frame, or once the delay has passed.</summary>
        internal static void DestroyLater(Object obj, float delay)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        static void DestroyDue()
        {
            while (true)
            {
                var due = pendingDestroys.Where(pair => pair.Value <= Time.time + 1e-5f).ToList();
                if (due.Count == 0)
                {
                    return;
                }
                pendingDestroys.RemoveAll(pair => pair.Value <= Time.time + 1e-5f);
                foreach (var pair in due)
                {
                    DestroyNow(pair.Key);
                }
            }
        }

        /// <summary>Object.DestroyImmediate: an object with its children and components, a component, or an asset.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            switch (obj)
            {
                case GameObject gameObject:
                    DestroyGameObject(gameObject);
                    break;
                case Transform _:
                    // the engine does not destroy a transform on its own
                    break;
                case Component component:
                    DestroyComponent(component);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyGameObject(GameObject root)
        {
            List<GameObject> all = Subtree(root, false);
            foreach (GameObject gameObject in all)
            {
                foreach (Component component in gameObject.components.ToArray())
                {
                    if (component is MonoBehaviour behaviour)
                    {
                        Disable(behaviour);
                    }
                }
            }
            foreach (GameObject gameObject in all)
            {
                foreach (Component component in gameObject.components.ToArray())
                {
                    if (component is MonoBehaviour behaviour && behaviour.awoken && !behaviour.destroyed)
                    {
                        Send(behaviour, "OnDestroy");
                    }
                }
            }
            root.transform.DetachFromParent();
            foreach (GameObject gameObject in all)
            {
                foreach (Component component in gameObject.components)
                {
                    component.destroyed = true;
                    component.OnDetached();
                }
                gameObject.destroyed = true;
                objects.Remove(gameObject);
            }
        }

        static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                Disable(behaviour);
                if (behaviour.awoken)
                {
                    Send(behaviour, "OnDestroy");
                }
            }
            component.destroyed = true;
            component.gameObject.components.Remove(component);
            component.OnDetached();
        }

        /// <summary>Components of type T on active scene objects.</summary>
        internal static T[] FindAll<T>()
        {
            var found = new List<T>();
            foreach (GameObject gameObject in objects)
            {
                if (!gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in gameObject.components)
                {
                    if (component is T match)
                    {
                        found.Add(match);
                    }
                }
            }
            return found.ToArray();
        }
    }

    /// <summary>Compares by reference, for the engine's own sets (Object's == treats all destroyed objects as equal).</summary>
    internal sealed class ReferenceComparer : IEqualityComparer<object>
    {
        public static readonly ReferenceComparer instance = new ReferenceComparer();

        public new bool Equals(object a, object b) => ReferenceEquals(a, b);

        public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
    }
}
