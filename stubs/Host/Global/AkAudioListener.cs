// Stand-in for the Wwise sound engine (a game global): a listener; enabled ones are the default listeners.

public class AkAudioListener : MonoBehaviour
{
    public class DefaultListeners
    {
        public static List<AkAudioListener> ListenerList = new List<AkAudioListener>();
    }

    void OnEnable()
    {
        DefaultListeners.ListenerList.Add(this);
    }

    void OnDisable()
    {
        DefaultListeners.ListenerList.Remove(this);
    }
}
