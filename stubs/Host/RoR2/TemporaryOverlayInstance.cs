// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // A material laid over a model for a while. Nothing is drawn: the model only lists it until it is destroyed.
    public class TemporaryOverlayInstance
    {
        public GameObject gameObject;
        public Material originalMaterial;
        public bool animateShaderAlpha;
        private CharacterModel model;

        public void AddToCharacterModel(CharacterModel characterModel)
        {
            if (!characterModel || model == characterModel)
                return;
            model = characterModel;
            model.temporaryOverlays.Add(this);
        }

        public void Destroy()
        {
            if (model)
                model.temporaryOverlays.Remove(this);
            model = null;
        }
    }
}
