// Stand-in for the host: the local player's hands on the keys and the mouse. It sits on the player's master;
// each fixed frame it pushes the held keys and the aim into the current body's input.

namespace StandIn
{
    // Before the bodies' states, so they read this frame's keys.
    [DefaultExecutionOrder(-100)]
    public class Player : MonoBehaviour
    {
        static readonly string[] keys = { "primary", "secondary", "utility", "special", "jump", "sprint", "forward", "back", "left", "right" };

        HashSet<string> held;
        float yaw;
        float pitch;

        void Awake()
        {
            held = new HashSet<string>();
        }

        /// <summary>Holds or releases a key: primary, secondary, utility, special, jump, sprint, or forward, back,
        /// left, right to walk (relative to the aim).</summary>
        public void Hold(string key, bool down)
        {
            if (Array.IndexOf(keys, key) < 0)
            {
                throw new ArgumentException("No such key: " + key, nameof(key));
            }
            if (down)
            {
                held.Add(key);
            }
            else
            {
                held.Remove(key);
            }
        }

        /// <summary>Points the aim: yaw and pitch in degrees (pitch below zero looks down).</summary>
        public void Aim(float yaw, float pitch)
        {
            this.yaw = yaw;
            this.pitch = pitch;
        }

        void FixedUpdate()
        {
            CharacterMaster master = GetComponent<CharacterMaster>();
            CharacterBody body = master ? master.GetBody() : null;
            InputBankTest bank = body ? body.GetComponent<InputBankTest>() : null;
            if (!bank)
            {
                return;
            }
            bank.aimDirection = Quaternion.Euler(-pitch, yaw, 0f) * Vector3.forward;
            Quaternion flat = Quaternion.Euler(0f, yaw, 0f);
            Vector3 move = flat * new Vector3(Axis("right", "left"), 0f, Axis("forward", "back"));
            bank.moveVector = Vector3.ClampMagnitude(move, 1f);
            bank.skill1.PushState(held.Contains("primary"));
            bank.skill2.PushState(held.Contains("secondary"));
            bank.skill3.PushState(held.Contains("utility"));
            bank.skill4.PushState(held.Contains("special"));
            bank.jump.PushState(held.Contains("jump"));
            bank.sprint.PushState(held.Contains("sprint"));
        }

        float Axis(string plus, string minus)
        {
            return (held.Contains(plus) ? 1f : 0f) - (held.Contains(minus) ? 1f : 0f);
        }
    }
}
