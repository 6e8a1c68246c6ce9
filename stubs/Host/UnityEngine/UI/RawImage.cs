// Stand-in for the Unity engine: a UI image of a texture (draws nothing).

namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
    }
}
