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
            internal int id;
        }

        public CharacterCameraParams cameraParams;

        // The overrides in place, by handle. Made again in Awake, so that a copy of a prefab never shares it.
        Dictionary<int, CameraParamsOverrideRequest> overrides = new Dictionary<int, CameraParamsOverrideRequest>();
        int lastId;

        public CameraParamsOverrideHandle AddParamsOverride(CameraParamsOverrideRequest request, float transitionDuration)
        {
            lastId++;
            overrides[lastId] = request;
            return new CameraParamsOverrideHandle { id = lastId };
        }

        // Gives back an empty handle, for the caller to keep.
        public CameraParamsOverrideHandle RemoveParamsOverride(CameraParamsOverrideHandle handle, float transitionDuration)
        {
            overrides.Remove(handle.id);
            return default;
        }

        void Awake()
        {
            overrides = new Dictionary<int, CameraParamsOverrideRequest>();
        }
    }
}
