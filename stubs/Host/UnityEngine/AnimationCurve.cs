// Stand-in for the Unity engine: a curve of keys, evaluated as cubic Hermite segments, held flat
// past its ends.

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get => (Keyframe[])m_Keys.Clone();
            set => m_Keys = (value ?? new Keyframe[0]).OrderBy(key => key.time).ToArray();
        }

        public int length => m_Keys.Length;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0)
            {
                return 0f;
            }
            if (time <= m_Keys[0].time)
            {
                return m_Keys[0].value;
            }
            Keyframe last = m_Keys[m_Keys.Length - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            int index = 1;
            while (m_Keys[index].time < time)
            {
                index++;
            }
            Keyframe a = m_Keys[index - 1];
            Keyframe b = m_Keys[index];
            float span = b.time - a.time;
            if (span <= 0f)
            {
                return b.value;
            }
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
            {
                // a stepped key holds its value
                return a.value;
            }
            float s = (time - a.time) / span;
            float s2 = s * s;
            float s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * span * a.outTangent
                + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * span * b.inTangent;
        }
    }
}
