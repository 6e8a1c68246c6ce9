// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // A hurt box as it crosses the network: its body's object and its index in the model's HurtBoxGroup.
    public struct HurtBoxReference
    {
        public GameObject rootObject;
        public int hurtBoxIndexPlusOne;

        public static HurtBoxReference FromHurtBox(HurtBox hurtBox)
        {
            if (!hurtBox || !hurtBox.healthComponent)
                return default;
            int index = hurtBox.hurtBoxGroup && hurtBox.hurtBoxGroup.hurtBoxes != null ? Array.IndexOf(hurtBox.hurtBoxGroup.hurtBoxes, hurtBox) : -1;
            return new HurtBoxReference { rootObject = hurtBox.healthComponent.gameObject, hurtBoxIndexPlusOne = index + 1 };
        }

        public HurtBox ResolveHurtBox()
        {
            if (!rootObject)
                return null;
            CharacterBody body = rootObject.GetComponent<CharacterBody>();
            if (!body)
                return null;
            Transform model = body.modelLocator ? body.modelLocator.modelTransform : null;
            HurtBoxGroup group = model ? model.GetComponent<HurtBoxGroup>() : null;
            int index = hurtBoxIndexPlusOne - 1;
            if (group && group.hurtBoxes != null && index >= 0 && index < group.hurtBoxes.Length)
                return group.hurtBoxes[index];
            return body.mainHurtBox;
        }

        public void Write(NetworkWriter writer)
        {
            writer.Write(rootObject);
            writer.Write(hurtBoxIndexPlusOne);
        }

        public void Read(NetworkReader reader)
        {
            rootObject = reader.ReadGameObject();
            hurtBoxIndexPlusOne = reader.ReadInt32();
        }
    }
}
