// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace TMPro
{
    public enum FontStyles
    {
        Bold,
    }
}
