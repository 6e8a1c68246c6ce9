// Stand-in for the Unity engine: the base of the UI components, which sit on a RectTransform.

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}
