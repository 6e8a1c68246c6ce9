// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class SurvivorDef : ScriptableObject
    {
        public string cachedName;
        public GameObject bodyPrefab;
        public UnlockableDef unlockableDef;
        public string displayNameToken;
        public string descriptionToken;
        public string outroFlavorToken;
        public string mainEndingEscapeFailureFlavorToken;
        public Color primaryColor;
        public float desiredSortPosition;
        public GameObject displayPrefab;
    }
}
