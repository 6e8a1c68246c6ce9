// Stand-in for the Unity engine: the base of every engine object. A destroyed object compares equal
// to null and tests false; Destroy waits for the end of the frame (see StandIn.Engine).

using StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int lastInstanceId;
        int instanceId;
        string objectName = string.Empty;
        internal bool destroyed;

        public Object()
        {
            instanceId = ++lastInstanceId;
        }

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => objectName;

        internal virtual void SetName(string value)
        {
            objectName = value ?? string.Empty;
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => instanceId;

        static bool IsNull(Object o) => o is null || o.destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;

        public override int GetHashCode() => instanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj)
        {
            Engine.DestroyLater(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Engine.DestroyLater(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            Engine.DestroyNow(obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll<T>();

        /// <summary>A copy: a GameObject with its whole hierarchy (or the matching component of a copied hierarchy), else a plain copy.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Copier.Instantiate(original, null, true, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Copier.Instantiate(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Copier.Instantiate(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Copier.Instantiate(original, null, false, position, rotation);
        }

        /// <summary>A plain copy of an asset (not a GameObject or component): its fields, a new identity.</summary>
        internal virtual Object CopyAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.instanceId = ++lastInstanceId;
            copy.destroyed = false;
            return copy;
        }
    }
}
