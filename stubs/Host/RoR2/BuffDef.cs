// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class BuffDef : ScriptableObject
    {
        public BuffIndex buffIndex = BuffIndex.None;
        public Sprite iconSprite;
        public Color buffColor = Color.white;
        // A stackable buff counts its stacks; another is on or off.
        public bool canStack;
        public bool isDebuff;
        public bool isHidden;
    }
}
