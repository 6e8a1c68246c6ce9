// Stand-in for the game (Risk of Rain 2): not the real code. The skins a model can wear; as it starts it puts on
// the one its body was given (skinIndex), or the first.

namespace RoR2
{
    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
        public int currentSkinIndex = -1;

        private void Start()
        {
            if (currentSkinIndex >= 0)
                return;
            CharacterModel model = GetComponent<CharacterModel>();
            ApplySkin(model && model.body ? (int)model.body.skinIndex : 0);
        }

        /// <summary>The skins of the body's model, if it has any.</summary>
        internal static ModelSkinController Of(CharacterBody body)
        {
            return body && body.modelLocator && body.modelLocator.modelTransform ? body.modelLocator.modelTransform.GetComponent<ModelSkinController>() : null;
        }

        public void ApplySkin(int skinIndex)
        {
            if (skins == null || skinIndex < 0 || skinIndex >= skins.Length || !skins[skinIndex])
                return;
            currentSkinIndex = skinIndex;
            skins[skinIndex].Apply(gameObject);
        }
    }
}
