// Stand-in for the Unity engine: per-renderer material values, kept by property id.

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's block, this keeps no textures or matrices and has no getters or Clear.
    /// </summary>
    public class MaterialPropertyBlock
    {
        internal Dictionary<int, float> floats = new Dictionary<int, float>();
        internal Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        internal Dictionary<int, Color> colors = new Dictionary<int, Color>();

        public MaterialPropertyBlock()
        {
        }

        public void SetFloat(int nameID, float value)
        {
            floats[nameID] = value;
        }

        public void SetVector(int nameID, Vector4 value)
        {
            vectors[nameID] = value;
        }

        public void SetColor(int nameID, Color value)
        {
            colors[nameID] = value;
        }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            floats = new Dictionary<int, float>(other.floats);
            vectors = new Dictionary<int, Vector4>(other.vectors);
            colors = new Dictionary<int, Color>(other.colors);
        }
    }
}
