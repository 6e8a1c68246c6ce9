// Stand-in for the game (Risk of Rain 2): not the real code. A survivor of the character select: its body, its
// lobby display and its texts.

namespace RoR2
{
    public class SurvivorDef : ScriptableObject
    {
        public string cachedName;
        public GameObject bodyPrefab;
        public GameObject displayPrefab;
        public UnlockableDef unlockableDef;
        public string displayNameToken;
        public string descriptionToken;
        public string outroFlavorToken;
        public string mainEndingEscapeFailureFlavorToken;
        public Color primaryColor;
        public float desiredSortPosition;
    }
}
