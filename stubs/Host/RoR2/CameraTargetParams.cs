// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class CameraTargetParams : MonoBehaviour
    {
        public CharacterCameraParams cameraParams;
        public CameraParamsOverrideHandle RemoveParamsOverride(CameraParamsOverrideHandle p0, float p1) { return default; }
        public CameraParamsOverrideHandle AddParamsOverride(CameraParamsOverrideRequest p0, float p1) { return default; }
        public struct CameraParamsOverrideRequest
        {
            public CharacterCameraParamsData cameraParamsData;
            public float priority;
        }
        public struct CameraParamsOverrideHandle
        {
        }
    }
}
