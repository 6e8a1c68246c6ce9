// Stand-in for the Unity engine: a colour gradient of colour and alpha keys, blended linearly.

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

        public Color Evaluate(float time)
        {
            Color color = Blend(colorKeys, key => key.time, key => key.color, time, (a, b, t) => Color.Lerp(a, b, t), Color.white);
            color.a = Blend(alphaKeys, key => key.time, key => key.alpha, time, Mathf.Lerp, 1f);
            return color;
        }

        static TValue Blend<TKey, TValue>(TKey[] keys, Func<TKey, float> timeOf, Func<TKey, TValue> valueOf, float time,
            Func<TValue, TValue, float, TValue> lerp, TValue none)
        {
            if (keys == null || keys.Length == 0)
            {
                return none;
            }
            if (time <= timeOf(keys[0]))
            {
                return valueOf(keys[0]);
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= timeOf(keys[i]))
                {
                    float start = timeOf(keys[i - 1]);
                    float span = timeOf(keys[i]) - start;
                    return lerp(valueOf(keys[i - 1]), valueOf(keys[i]), span > 0f ? (time - start) / span : 1f);
                }
            }
            return valueOf(keys[keys.Length - 1]);
        }
    }
}
