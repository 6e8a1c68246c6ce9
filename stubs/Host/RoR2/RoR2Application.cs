// Stand-in for the game (Risk of Rain 2): not the real code. The game's application object: each fixed frame it
// delivers the network messages sent before, then raises onFixedUpdate. onLoad is raised once the content is in.

namespace RoR2
{
    public class RoR2Application : MonoBehaviour
    {
        public static event Action onFixedUpdate;
        public static Action onLoad;
        public static RoR2Application instance { get; set; }

        private void Awake()
        {
            instance = this;
        }

        private void FixedUpdate()
        {
            R2API.Networking.NetworkingAPI.DeliverQueued();
            onFixedUpdate?.Invoke();
        }

        private void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }
    }
}
