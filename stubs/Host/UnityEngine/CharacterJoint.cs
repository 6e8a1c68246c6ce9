// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class CharacterJoint : Joint
    {
        public Rigidbody connectedBody;
        public Vector3 axis;
        public Vector3 swingAxis;
        public SoftJointLimit lowTwistLimit;
        public SoftJointLimit highTwistLimit;
        public SoftJointLimit swing1Limit;
        public SoftJointLimit swing2Limit;
        public bool enableProjection;
    }
}
