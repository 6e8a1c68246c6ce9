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

        // The overrides in place, by handle. Made per object: a copied prefab would otherwise share it.
        Dictionary<int, CameraParamsOverrideRequest> overrides;
        int lastId;

        public CameraParamsOverrideHandle AddParamsOverride(CameraParamsOverrideRequest request, float transitionDuration)
        {
            if (overrides == null)
            {
                overrides = new Dictionary<int, CameraParamsOverrideRequest>();
            }
            lastId++;
            overrides[lastId] = request;
            return new CameraParamsOverrideHandle { id = lastId };
        }

        // Gives back an empty handle, for the caller to keep.
        public CameraParamsOverrideHandle RemoveParamsOverride(CameraParamsOverrideHandle handle, float transitionDuration)
        {
            overrides?.Remove(handle.id);
            return default;
        }

        void Awake()
        {
            overrides = new Dictionary<int, CameraParamsOverrideRequest>();
        }
    }
}
