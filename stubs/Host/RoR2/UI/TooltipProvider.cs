// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2.UI
{
    public class TooltipProvider : MonoBehaviour
    {
        public string titleToken;
        public string overrideBodyText;
        public string bodyToken;
        public Color titleColor;
    }
}
