// Stand-in for the game (Risk of Rain 2): not the real code. A body's input for this frame: buttons, where it
// aims and which way it wants to move. The player's input or its AI writes it; the states read it.

namespace RoR2
{
    public class InputBankTest : MonoBehaviour
    {
        public ButtonState skill1;
        public ButtonState skill2;
        public ButtonState skill3;
        public ButtonState skill4;
        public ButtonState jump;
        public ButtonState sprint;

        Vector3 aim = Vector3.forward;

        public Vector3 aimDirection
        {
            get => aim;
            set => aim = value.sqrMagnitude > 0f ? value.normalized : aim;
        }

        public Vector3 moveVector { get; set; }

        // The aim starts at the body's aim origin, or its middle without one.
        public Vector3 aimOrigin
        {
            get
            {
                CharacterBody body = GetComponent<CharacterBody>();
                if (!body)
                {
                    return transform.position;
                }
                return body.aimOriginTransform ? body.aimOriginTransform.position : body.corePosition;
            }
        }

        public Ray GetAimRay()
        {
            return new Ray(aimOrigin, aimDirection);
        }

        public struct ButtonState
        {
            public bool down;
            public bool wasDown;
            // A press a skill already took; cleared when the button is let go.
            public bool hasPressBeenClaimed;

            public bool justPressed => down && !wasDown;

            // The button's state for a new frame.
            public void PushState(bool newState)
            {
                hasPressBeenClaimed &= newState;
                wasDown = down;
                down = newState;
            }
        }
    }
}
