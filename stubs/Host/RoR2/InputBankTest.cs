// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class InputBankTest : MonoBehaviour
    {
        public ButtonState skill4;
        public Vector3 aimDirection { get; set; }
        public ButtonState skill3;
        public ButtonState skill2;
        public Vector3 moveVector { get; set; }
        public ButtonState jump;
        public ButtonState skill1;
        public Vector3 aimOrigin { get; set; }
        public ButtonState sprint;
        public struct ButtonState
        {
            public bool down;
            public bool justPressed { get; set; }
            public bool hasPressBeenClaimed;
        }
    }
}
