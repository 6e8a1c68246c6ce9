// Stand-in for the Unity engine: the host's own art, asked for by path or name. There is no art: each
// name gives a blank object of that type and name (a GameObject is an empty prefab under the hidden
// root), the same object every time it is asked for.

using StandIn;

namespace UnityEngine
{
    public class Resources
    {
        static readonly Dictionary<string, Object> hostArt = new Dictionary<string, Object>();

        /// <summary>The host asset at a path such as "Prefabs/CharacterBodies/CommandoBody", named after its last part.</summary>
        public static T Load<T>(string path) where T : Object => Builtin<T>(NameOf(path));

        public static T GetBuiltinResource<T>(string path) where T : Object => Builtin<T>(NameOf(path));

        /// <summary>The last part of a path or address, without its file extension.</summary>
        internal static string NameOf(string path)
        {
            string last = path.Substring(path.LastIndexOf('/') + 1);
            int dot = last.LastIndexOf('.');
            return dot > 0 ? last.Substring(0, dot) : last;
        }

        internal static T Builtin<T>(string name) where T : Object => (T)Builtin(typeof(T), name);

        internal static Object Builtin(Type type, string name)
        {
            string key = type.FullName + "|" + name;
            if (!hostArt.TryGetValue(key, out Object asset) || !asset)
            {
                asset = Blank(type, name);
                hostArt[key] = asset;
            }
            return asset;
        }

        /// <summary>A new blank object of a type: a parked GameObject (holding the component, for a component type), else a plain instance.</summary>
        internal static Object Blank(Type type, string name)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = GameObject.CreateParked(name);
                RoR2.Projectile.HostProjectileArt.Furnish(prefab);
                return type == typeof(GameObject) ? prefab : (Object)(prefab.GetComponent(type) ?? prefab.AddComponent(type));
            }
            Object made = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.CreateInstance(type)
                : (Object)Activator.CreateInstance(type, true);
            made.name = name;
            // A material is never without a shader: a blank one.
            if (made is Material material)
                material.shader = new Shader { name = "Standard" };
            return made;
        }
    }
}
