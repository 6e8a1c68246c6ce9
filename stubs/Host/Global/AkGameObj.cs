// Stand-in for the Wwise sound engine (a game global): marks an object as a sound emitter (inert).

public class AkGameObj : MonoBehaviour
{
}
