// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class CameraRigController : MonoBehaviour
    {
        public CameraState currentCameraState;
        public static ReadOnlyCollection<CameraRigController> readOnlyInstancesList { get; set; }
        public void SetOverrideCam(ICameraStateProvider newOverrideCam, float lerpDuration) { }
        public NetworkUser viewer { get; set; }
        public GameObject target { get; set; }
        public bool hasOverride { get; set; }
        public bool enableFading;
        public bool IsOverrideCam(ICameraStateProvider cameraStateProvider) { return default; }
        public Camera sceneCam;
    }
}
