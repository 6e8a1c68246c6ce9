// Replacement of the KizunaMod framework, written from its callers in this plug-in: a leap's path, a
// level line from one point to the other under a parabola that peaks a set height above the higher
// end. It depends only on its inputs, so every peer plans the same leap.

namespace KizunaMod
{
    public class KizunaLeap
    {
        public Vector3 From { get; private set; }
        public Vector3 To { get; private set; }
        /// <summary>Seconds in the air: the distance over the speed, kept between the bounds.</summary>
        public float Duration { get; private set; }

        private float height;
        private float top;
        private float apex; // the fraction of the way at the top

        /// <summary>A height below zero is chosen from the distance: a quarter of the level run.</summary>
        public static KizunaLeap Plan(Vector3 from, Vector3 to, float speed, float minTime, float maxTime, float height)
        {
            float distance = (to - from).magnitude;
            var leap = new KizunaLeap
            {
                From = from,
                Duration = Mathf.Clamp(speed > 0f ? distance / speed : maxTime, minTime, maxTime),
            };
            if (height < 0f)
            {
                Vector3 run = to - from;
                run.y = 0f;
                height = run.magnitude * 0.25f;
            }
            leap.height = height;
            leap.Retarget(to);
            return leap;
        }

        /// <summary>Lands somewhere else; the start, the time and the height stay.</summary>
        public void Retarget(Vector3 to)
        {
            To = to;
            top = Mathf.Max(From.y, To.y) + height;
            float up = Mathf.Sqrt(Mathf.Max(0f, top - From.y));
            float down = Mathf.Sqrt(Mathf.Max(0f, top - To.y));
            // Both sides of the top lie on one parabola when the top falls at up / (up + down).
            apex = up + down > 1e-4f ? up / (up + down) : 0.5f;
        }

        /// <summary>The point a fraction t (0..1) of the way.</summary>
        public Vector3 At(float t)
        {
            if (t <= 0f) return From;
            if (t >= 1f) return To;
            Vector3 point = Vector3.Lerp(From, To, t);
            point.y = t <= apex
                ? top - (top - From.y) * Sq(1f - t / apex)
                : top - (top - To.y) * Sq((t - apex) / (1f - apex));
            return point;
        }

        /// <summary>Past the top.</summary>
        public bool Falling(float t)
        {
            return t > apex;
        }

        private static float Sq(float x)
        {
            return x * x;
        }
    }
}
