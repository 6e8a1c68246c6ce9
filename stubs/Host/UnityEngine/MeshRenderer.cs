// Stand-in for the Unity engine: a renderer of its object's MeshFilter mesh (draws nothing).

namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
