// Stand-in for the Unity engine: a material that draws nothing. It keeps the values set on it, by
// property name; it has a property once a value was set for it.

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        HashSet<string> keywords = new HashSet<string>();

        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>A copy of another material: its shader, name and values.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            CopyValues(source);
        }

        void CopyValues(Material source)
        {
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            textures = new Dictionary<string, Texture>(source.textures);
            keywords = new HashSet<string>(source.keywords);
        }

        internal override Object CopyAsset()
        {
            var copy = (Material)base.CopyAsset();
            copy.CopyValues(this);
            return copy;
        }

        public Shader shader { get; set; }

        public int renderQueue { get; set; } = 2000;

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public bool HasProperty(string name)
        {
            return floats.ContainsKey(name) || colors.ContainsKey(name) || vectors.ContainsKey(name) || textures.ContainsKey(name);
        }

        public bool HasProperty(int nameID) => HasProperty(Shader.NameOfID(nameID));

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;

        public float GetFloat(int nameID) => GetFloat(Shader.NameOfID(nameID));

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public Color GetColor(string name) => colors.TryGetValue(name, out Color value) ? value : new Color(0f, 0f, 0f, 0f);

        public Color GetColor(int nameID) => GetColor(Shader.NameOfID(nameID));

        public void SetVector(string name, Vector4 value)
        {
            vectors[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture value) ? value : null;

        /// <summary>The tiling of a texture property, kept as the vector "name_ST" (x, y); (1, 1) when unset.</summary>
        public Vector2 GetTextureScale(int nameID)
        {
            return vectors.TryGetValue(Shader.NameOfID(nameID) + "_ST", out Vector4 st) ? new Vector2(st.x, st.y) : Vector2.one;
        }

        /// <summary>The offset of a texture property, kept as the vector "name_ST" (z, w); zero when unset.</summary>
        public Vector2 GetTextureOffset(int nameID)
        {
            return vectors.TryGetValue(Shader.NameOfID(nameID) + "_ST", out Vector4 st) ? new Vector2(st.z, st.w) : Vector2.zero;
        }

        public void EnableKeyword(string keyword)
        {
            keywords.Add(keyword);
        }
    }
}
