// Stand-in for the game (Risk of Rain 2): not the real code. A body's camera settings, as an asset.

namespace RoR2
{
    public class CharacterCameraParams : ScriptableObject
    {
        public CharacterCameraParamsData data;
    }
}
