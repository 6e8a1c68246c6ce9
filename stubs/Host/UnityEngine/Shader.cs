// Stand-in for the Unity engine: a shader, known by name only; nothing is drawn.

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly List<string> names = new List<string>();

        /// <summary>The shader of that name: a blank one, the same for every call.</summary>
        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                found[name] = shader;
            }
            return shader;
        }

        /// <summary>A number for a property name, the same each time it is asked for.</summary>
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
            {
                id = names.Count + 1;
                ids[name] = id;
                names.Add(name);
            }
            return id;
        }

        internal static string NameOfID(int id) => id > 0 && id <= names.Count ? names[id - 1] : "#" + id;
    }
}
