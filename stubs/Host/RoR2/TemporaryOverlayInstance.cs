// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class TemporaryOverlayInstance
    {
        public void Destroy() { }
        public Material originalMaterial;
        public bool animateShaderAlpha;
        public void AddToCharacterModel(CharacterModel p0) { }
    }
}
