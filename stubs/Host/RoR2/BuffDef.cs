// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class BuffDef : ScriptableObject
    {
        public Color buffColor;
        public bool canStack;
        public bool isDebuff;
        public Sprite iconSprite;
        public bool isHidden;
        public BuffIndex buffIndex;
    }
}
