// Stand-in for the Unity engine: an event that calls its listeners when invoked.

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        // listeners added at run time, not copied with the object that holds the event
        [NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();

        public UnityEvent()
        {
        }

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}
