// Stand-in for the game (Risk of Rain 2): not the real code. Something a profile can unlock (a skin, a skill
// variant), found by its cachedName.

namespace RoR2
{
    public class UnlockableDef : ScriptableObject
    {
        public string cachedName;
        public string nameToken;
        public Sprite achievementIcon;
    }
}
