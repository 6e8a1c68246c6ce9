// Stand-in for the Unity engine: an asset bundle read from a placeholder file. The file is plain
// text, one asset a line: its type (full name) and its name. Lines under a GameObject, indented,
// shape that prefab: a child's path ("." for the root), then optionally ":" and the components on
// it (full type names). A ChildLocator gets every listed child under its own name. Lines starting
// with # are comments. Each asset is made blank the first time it is loaded, and the same object is
// given on every later load; prefabs live under the hidden prefab root.

using System.IO;
using StandIn;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        sealed class Entry
        {
            public Type type;
            public string name;
            public readonly List<KeyValuePair<string, string[]>> parts = new List<KeyValuePair<string, string[]>>();
            public Object made;
        }

        static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();
        readonly List<Entry> entries = new List<Entry>();

        /// <summary>The bundle in the file, or null when there is no such file. A file loaded again gives the same bundle.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            string full = Path.GetFullPath(path);
            if (loaded.TryGetValue(full, out AssetBundle bundle))
            {
                return bundle;
            }
            if (!File.Exists(full))
            {
                Record.Add("log", "Unable to open archive file: " + path);
                return null;
            }
            bundle = new AssetBundle { name = Path.GetFileName(full) };
            bundle.Read(File.ReadAllLines(full));
            loaded[full] = bundle;
            return bundle;
        }

        void Read(string[] lines)
        {
            Entry current = null;
            foreach (string raw in lines)
            {
                string line = raw.TrimEnd();
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                if (char.IsWhiteSpace(line[0]))
                {
                    if (current == null || current.type != typeof(GameObject))
                    {
                        throw new InvalidDataException("A prefab part outside a GameObject: " + line);
                    }
                    string[] halves = line.Trim().Split(new[] { ':' }, 2);
                    string[] components = halves.Length > 1
                        ? halves[1].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                        : new string[0];
                    current.parts.Add(new KeyValuePair<string, string[]>(halves[0].Trim(), components));
                    continue;
                }
                string[] words = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2)
                {
                    throw new InvalidDataException("An asset line needs a type and a name: " + line);
                }
                current = new Entry { type = FindType(words[0]), name = words[1].Trim() };
                entries.Add(current);
            }
        }

        /// <summary>A type by its full name, from any loaded assembly.</summary>
        internal static Type FindType(string fullName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(fullName);
                if (type != null)
                {
                    return type;
                }
            }
            throw new InvalidDataException("No type named " + fullName);
        }

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        /// <summary>The listed asset of that name and type, or null.</summary>
        public Object LoadAsset(string name, Type type)
        {
            Entry entry = entries.FirstOrDefault(e => type.IsAssignableFrom(e.type) && string.Equals(e.name, name, StringComparison.OrdinalIgnoreCase));
            if (entry == null)
            {
                return null;
            }
            if (!entry.made)
            {
                entry.made = entry.type == typeof(GameObject) ? Build(entry) : Resources.Blank(entry.type, entry.name);
            }
            return entry.made;
        }

        static GameObject Build(Entry entry)
        {
            GameObject prefab = GameObject.CreateParked(entry.name);
            var children = new List<Transform>();
            foreach (var part in entry.parts)
            {
                Transform at = prefab.transform;
                if (part.Key != ".")
                {
                    foreach (string step in part.Key.Split('/'))
                    {
                        Transform next = at.Find(step);
                        if (next == null)
                        {
                            next = new GameObject(step).transform;
                            next.SetParent(at, false);
                        }
                        at = next;
                    }
                    children.Add(at);
                }
                foreach (string component in part.Value)
                {
                    at.gameObject.AddComponent(FindType(component));
                }
            }
            foreach (ChildLocator locator in prefab.GetComponentsInChildren<ChildLocator>(true))
            {
                locator.transformPairs = children
                    .Select(child => new ChildLocator.NameTransformPair { name = child.name, transform = child })
                    .ToArray();
            }
            return prefab;
        }
    }
}
