// Stand-in for the Unity engine: a UI graphic that can be masked (draws nothing).

namespace UnityEngine.UI
{
    public class MaskableGraphic : Graphic
    {
    }
}
