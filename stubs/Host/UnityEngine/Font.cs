// Stand-in for the Unity engine: a font, with the material text is drawn with.

namespace UnityEngine
{
    public class Font : Object
    {
        public Material material;
    }
}
