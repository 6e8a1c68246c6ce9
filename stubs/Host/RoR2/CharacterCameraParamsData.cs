// Stand-in for the game (Risk of Rain 2): not the real code. Where the camera sits behind a body.

namespace RoR2
{
    public struct CharacterCameraParamsData
    {
        public HG.BlendableTypes.BlendableVector3 idealLocalCameraPos;
        public HG.BlendableTypes.BlendableFloat pivotVerticalOffset;
    }
}
