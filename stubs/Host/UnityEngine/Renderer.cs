// Stand-in for the Unity engine: a renderer that draws nothing. It keeps its materials, switches and
// property block; its bounds come from its mesh, placed by its transform.

using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        MaterialPropertyBlock m_Block = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
        }

        /// <summary>The mesh the renderer draws, if it has one.</summary>
        internal virtual Mesh DrawnMesh()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            return filter ? filter.sharedMesh : null;
        }

        /// <summary>The world box around the mesh's bounds; a point at the object when there is no mesh.</summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = DrawnMesh();
                if (!mesh)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Bounds local = mesh.bounds;
                Matrix4x4 toWorld = transform.localToWorldMatrix;
                var box = new Bounds(toWorld.MultiplyPoint3x4(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var sign = new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f);
                    box.Encapsulate(toWorld.MultiplyPoint3x4(local.center + Vector3.Scale(local.extents, sign)));
                }
                return box;
            }
        }

        /// <summary>Fills the block with the values set on this renderer.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.CopyFrom(m_Block);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_Block = new MaterialPropertyBlock();
            m_Block.CopyFrom(properties);
        }
    }
}
