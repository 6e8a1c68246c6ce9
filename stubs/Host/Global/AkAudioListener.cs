// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

public class AkAudioListener : MonoBehaviour
{
    public class DefaultListeners
    {
        public static List<AkAudioListener> ListenerList = new List<AkAudioListener>();
    }
}
