// Stand-in for the game (Risk of Rain 2): not the real code. The stage being played.

namespace RoR2
{
    public class Stage : NetworkBehaviour
    {
        public static Stage instance { get; set; }
        public static event Action<Stage> onServerStageBegin;

        internal void Begin()
        {
            instance = this;
            onServerStageBegin?.Invoke(this);
        }

        private void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }
    }
}
