// Stand-in for the Unity engine: not the real code. The base of the UI components; inert.

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}
