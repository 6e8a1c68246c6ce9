// Stand-in for the game (Risk of Rain 2): not the real code. Where a camera is and how it looks.

namespace RoR2
{
    public struct CameraState
    {
        public Vector3 position;
        public Quaternion rotation;
        public float fov;
    }
}
