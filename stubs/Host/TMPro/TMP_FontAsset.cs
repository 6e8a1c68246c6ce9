// Stand-in for TextMesh Pro (a library the game ships): text types, drawing nothing.

namespace TMPro
{
    public class TMP_FontAsset : Object
    {
    }
}
