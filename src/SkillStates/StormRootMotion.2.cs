using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates
{
    // The root's travel, read off a take's recorded path.
    internal static class StormRootMotion
    {
        // How far the root moved between two times of a take (30 frames a
        // second), laid along the ground onto the given facing: the path's x
        // goes forward, its y to the right.
        public static Vector3 Delta(string take, float from, float to, Vector3 forward)
        {
            // At least two frames (six floats, three per frame) are needed to interpolate.
            if (!ShippudenRootMotion.paths.TryGetValue(take, out float[] path) || path.Length < 6)
                return Vector3.zero;

            // Seconds become frames at 30 per second; 0.5 s is frame 15.
            Vector3 a = Sample(path, from * 30f);
            Vector3 b = Sample(path, to * 30f);

            forward.y = 0f;
            if (forward.sqrMagnitude < 0.0001f) return Vector3.zero;
            forward.Normalize();
            Vector3 right = Vector3.Cross(Vector3.up, forward);

            // The path's z is unused; only the ground-plane travel moves the body.
            return forward * (b.x - a.x) + right * (b.y - a.y);
        }

        static Vector3 Sample(float[] path, float frame)
        {
            int frames = path.Length / 3;
            frame = Mathf.Clamp(frame, 0f, frames - 1);
            // Held at frames-2 so that i+1 stays in range; at the last frame t becomes 1.
            int i = Mathf.Min(Mathf.FloorToInt(frame), frames - 2);
            float t = frame - i;
            var a = new Vector3(path[i * 3], path[i * 3 + 1], path[i * 3 + 2]);
            var b = new Vector3(path[i * 3 + 3], path[i * 3 + 4], path[i * 3 + 5]);
            return Vector3.Lerp(a, b, t);
        }
    }
}
