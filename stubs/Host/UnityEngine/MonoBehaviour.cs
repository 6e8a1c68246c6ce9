// Stand-in for the Unity engine: a scripted component. Its messages (Awake, OnEnable, Start,
// FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy) are called by StandIn.Engine.

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // the engine's own bookkeeping, not copied by Instantiate
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool enabledLive;
        [NonSerialized] internal int executionOrder;
        [NonSerialized] internal int wakeSequence;
    }
}
