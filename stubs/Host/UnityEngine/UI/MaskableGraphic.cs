// Stand-in for the Unity engine: not the real code. A UI graphic; inert.

namespace UnityEngine.UI
{
    public class MaskableGraphic : Graphic
    {
    }
}
