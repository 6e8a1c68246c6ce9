// Stand-in for the game (Risk of Rain 2): not the real code. A player's camera rig: where it looks and who
// overrides it. An inert holder; the host makes none unless it wants one.

namespace RoR2
{
    public class CameraRigController : MonoBehaviour
    {
        static readonly List<CameraRigController> list = new List<CameraRigController>();

        public static ReadOnlyCollection<CameraRigController> readOnlyInstancesList { get; } = list.AsReadOnly();

        public CameraState currentCameraState;
        // Read and written by name (reflection) by the plug-in.
        CameraState lerpCameraState;

        public NetworkUser viewer { get; set; }
        public GameObject target { get; set; }
        public bool enableFading;
        public Camera sceneCam;

        ICameraStateProvider overrideCam;

        public bool hasOverride => overrideCam != null;

        public void SetOverrideCam(ICameraStateProvider newOverrideCam, float lerpDuration)
        {
            overrideCam = newOverrideCam;
        }

        public bool IsOverrideCam(ICameraStateProvider cameraStateProvider)
        {
            return overrideCam == cameraStateProvider;
        }

        void OnEnable()
        {
            list.Add(this);
        }

        void OnDisable()
        {
            list.Remove(this);
        }
    }
}
