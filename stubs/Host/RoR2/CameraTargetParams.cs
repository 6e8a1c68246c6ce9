// Stand-in for the game (Risk of Rain 2): not the real code. What a body asks of the camera that follows it: its
// camera parameters and the overrides states add for a while. An inert holder: there is no camera here.

namespace RoR2
{
    public class CameraTargetParams : MonoBehaviour
    {
        public struct CameraParamsOverrideRequest
        {
            public CharacterCameraParamsData cameraParamsData;
            public float priority;
        }

        public struct CameraParamsOverrideHandle
        {
        }

        public CharacterCameraParams cameraParams;

        // With no camera to move, an override is taken and let go without a trace.
        public CameraParamsOverrideHandle AddParamsOverride(CameraParamsOverrideRequest request, float transitionDuration)
        {
            return default;
        }

        // Gives back an empty handle, for the caller to keep.
        public CameraParamsOverrideHandle RemoveParamsOverride(CameraParamsOverrideHandle handle, float transitionDuration)
        {
            return default;
        }
    }
}
