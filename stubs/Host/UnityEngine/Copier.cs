// Stand-in for the Unity engine: how Object.Instantiate copies. A GameObject is copied with its whole
// hierarchy and every component; component fields are copied by reflection (base classes included),
// and references to objects inside the copied hierarchy (GameObject, Component, Transform, also in
// arrays, lists and [Serializable] classes and structs) point to the copies. Other engine objects
// (assets, ScriptableObjects, materials) are shared. Delegates, other classes that are not
// [Serializable] and the runtime's own collections other than lists keep the value the new
// component's constructor gave them, as the engine's serializer would. The copy wakes if active.

using System.Reflection;
using System.Runtime.Serialization;
using StandIn;

namespace UnityEngine
{
    internal static class Copier
    {
        const BindingFlags InstanceFields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        const int MaxDepth = 10;

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source;
            if (original is GameObject gameObject)
            {
                source = gameObject;
            }
            else if (original is Component component)
            {
                source = component.gameObject;
            }
            else
            {
                Object copy = original.CopyAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceComparer.instance);
            GameObject root = CopyShell(source, Engine.prefabRoot, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, pair.Value, map);
                }
            }
            root.name = source.name + "(Clone)";

            // place the copy while it is still parked, so that it wakes where it belongs
            Transform placed = root.transform;
            Transform from0 = source.transform;
            if (position.HasValue)
            {
                placed.localPosition = position.Value;
                placed.localRotation = rotation ?? Quaternion.identity;
            }
            else if (parent == null || worldPositionStays)
            {
                placed.localPosition = from0.position;
                placed.localRotation = from0.rotation;
                if (parent != null)
                {
                    placed.localScale = from0.lossyScale;
                    placed.SetParent(parent, true);
                    return Result(original, root, map);
                }
            }
            placed.SetParent(parent, false);
            return Result(original, root, map);
        }

        static Object Result(Object original, GameObject root, Dictionary<object, object> map)
        {
            return original is GameObject ? root : (Object)map[original];
        }

        /// <summary>The objects and components of a hierarchy, not yet filled in, under a parent that keeps them asleep.</summary>
        static GameObject CopyShell(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject copy = GameObject.CreateParked(source.name);
            copy.SetActive(source.activeSelf);
            copy.layer = source.layer;
            if (parent != Engine.prefabRoot)
            {
                copy.transform.SetParent(parent, false);
            }
            map[source] = copy;
            if (source.transform.GetType() != typeof(Transform))
            {
                copy.ReplaceTransform(source.transform.GetType());
            }
            Transform from = source.transform;
            Transform to = copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[from] = to;
            foreach (Component component in source.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                var made = (Component)Create(component.GetType());
                copy.Attach(made);
                map[component] = made;
            }
            foreach (Transform child in from.children.ToArray())
            {
                CopyShell(child.gameObject, to, map);
            }
            return copy;
        }

        /// <summary>A fresh instance: through its constructor without parameters, or blank when it has none.</summary>
        internal static object Create(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return FormatterServices.GetUninitializedObject(type);
        }

        /// <summary>Copies the fields a component's classes declare below Component (Transform's own are copied apart).</summary>
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                if (t == typeof(Transform))
                {
                    continue;
                }
                foreach (FieldInfo field in Fields(t))
                {
                    if (TryCopy(field.GetValue(from), map, 0, out object value))
                    {
                        field.SetValue(to, value);
                    }
                }
            }
        }

        static FieldInfo[] Fields(Type type)
        {
            if (!fieldCache.TryGetValue(type, out FieldInfo[] fields))
            {
                fields = type.GetFields(InstanceFields)
                    .Where(field => !field.IsNotSerialized && !field.IsLiteral && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    .ToArray();
                fieldCache[type] = fields;
            }
            return fields;
        }

        /// <summary>The value the copy gets; false when the copy keeps its own (fresh) value.</summary>
        static bool TryCopy(object value, Dictionary<object, object> map, int depth, out object copy)
        {
            copy = value;
            if (value is null || value is string)
            {
                return true;
            }
            if (value is Object obj)
            {
                if (map.TryGetValue(obj, out object mapped))
                {
                    copy = mapped;
                }
                return true;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
            {
                return true;
            }
            if (value is Delegate)
            {
                return false;
            }
            if (depth > MaxDepth)
            {
                return true;
            }
            if (value is Array array)
            {
                Array made = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element = array.GetValue(i);
                    made.SetValue(TryCopy(element, map, depth + 1, out object copied) ? copied : element, i);
                }
                copy = made;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                {
                    list.Add(TryCopy(element, map, depth + 1, out object copied) ? copied : element);
                }
                copy = list;
                return true;
            }
            if (type.IsValueType)
            {
                // a boxed copy, with the references inside it mended
                object boxed = value;
                foreach (FieldInfo field in AllFields(type))
                {
                    object inner = field.GetValue(boxed);
                    if (inner != null && !field.FieldType.IsPrimitive && TryCopy(inner, map, depth + 1, out object copied) && !ReferenceEquals(copied, inner))
                    {
                        field.SetValue(boxed, copied);
                    }
                }
                copy = boxed;
                return true;
            }
            if (IsRuntimeType(type))
            {
                // the runtime's collections start fresh; other runtime objects (a Type, ...) are shared
                return !(value is IEnumerable);
            }
            if (type.IsSerializable)
            {
                object made = Create(type);
                foreach (FieldInfo field in AllFields(type))
                {
                    if (TryCopy(field.GetValue(value), map, depth + 1, out object copied))
                    {
                        field.SetValue(made, copied);
                    }
                }
                copy = made;
                return true;
            }
            return false;
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo field in Fields(t))
                {
                    yield return field;
                }
            }
        }

        static bool IsRuntimeType(Type type)
        {
            return type.Assembly == typeof(object).Assembly || type.Namespace != null && type.Namespace.StartsWith("System");
        }
    }
}
