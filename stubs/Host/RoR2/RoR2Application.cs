// Stand-in for the game (Risk of Rain 2): not the real code. The game's application object: it raises
// onFixedUpdate each fixed frame. onLoad is raised once the content is in.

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
            onFixedUpdate?.Invoke();
        }

        private void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }
    }
}
