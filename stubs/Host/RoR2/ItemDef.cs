// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class ItemDef : ScriptableObject
    {
        public ItemIndex itemIndex { get; set; } = ItemIndex.None;
        public string nameToken;
        public string pickupToken;
        public string descriptionToken;
        public string loreToken;
        public Sprite pickupIconSprite;
        public GameObject pickupModelPrefab;
        public bool canRemove;
        public bool hidden;
        public ItemTag[] tags;
        public object requiredExpansion;
    }
}
