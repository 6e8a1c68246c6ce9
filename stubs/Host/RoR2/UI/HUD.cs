// Stand-in for the game (Risk of Rain 2): not the real code. A local player's HUD: an inert holder of its main
// container and its four skill icons, following the body its user plays. Its Awake runs through the On hook.

namespace RoR2.UI
{
    public class HUD : MonoBehaviour
    {
        public SkillIcon[] skillIcons;
        public GameObject targetBodyObject { get; set; }
        public GameObject mainContainer;
        public LocalUser localUser;

        private void Awake()
        {
            On.RoR2.UI.HUD.CallAwake(this, self => self.FindParts());
        }

        // The game's own Awake: the container and the icons among the HUD's children.
        private void FindParts()
        {
            if (!mainContainer)
            {
                Transform container = transform.Find("MainContainer");
                mainContainer = container ? container.gameObject : null;
            }
            if (skillIcons == null || skillIcons.Length == 0)
                skillIcons = GetComponentsInChildren<SkillIcon>(true);
        }

        private void Update()
        {
            CharacterBody body = localUser != null ? localUser.cachedBody : null;
            targetBodyObject = body ? body.gameObject : null;
            SkillLocator skills = body ? body.GetComponent<SkillLocator>() : null;
            GenericSkill[] slots = skills ? new[] { skills.primary, skills.secondary, skills.utility, skills.special } : new GenericSkill[4];
            for (int i = 0; skillIcons != null && i < skillIcons.Length && i < slots.Length; i++)
                if (skillIcons[i])
                    skillIcons[i].targetSkill = slots[i];
        }
    }
}
