// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2.UI
{
    public class SkillIcon : MonoBehaviour
    {
        public Image iconImage;
        public TooltipProvider tooltipProvider;
        public TMPro.TextMeshProUGUI stockText;
        public RawImage cooldownRemapPanel;
        public TMPro.TextMeshProUGUI cooldownText;
        public GameObject isReadyPanelObject;
        public GameObject flashPanelObject;
        public GenericSkill targetSkill;
    }
}
