// Stand-in for the Unity engine: a texture, with no pixels drawn.

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }
}
