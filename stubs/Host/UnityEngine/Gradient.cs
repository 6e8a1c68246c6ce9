// Stand-in for the Unity engine: a colour gradient, its colour and alpha keys kept in order of time (nothing blends them here).

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Gradient()
        {
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys.OrderBy(key => key.time).ToArray();
            this.alphaKeys = alphaKeys.OrderBy(key => key.time).ToArray();
        }
    }
}
