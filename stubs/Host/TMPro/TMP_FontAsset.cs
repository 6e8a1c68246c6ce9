// Stand-in for the Unity engine (TextMesh Pro): not the real code. A font; inert.

namespace TMPro
{
    public class TMP_FontAsset : Object
    {
    }
}
