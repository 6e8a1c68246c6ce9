/*
 * Turns a recorded root-motion path into world displacement. The path is sampled at two times at
 * 30 frames per second, with linear interpolation between frames, and the difference is mapped
 * onto the flattened facing. Callers build up motion by passing the last sampled time and the
 * current one.
 */
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;

internal static class StormRootMotion
{
    // Stage x/y travel of a take between two times, turned into the given facing: x forward, y to the right.
    public static Vector3 Delta(string take, float from, float to, Vector3 forward)
    {
        // Paths are flat x, y, z triples. Fewer than 6 floats means fewer than two frames, and
        // interpolation needs at least two.
        if (!ShippudenRootMotion.paths.TryGetValue(take, out var p) || p.Length < 6)
            return Vector3.zero;
        var a = Sample(p, from * 30f);
        var b = Sample(p, to * 30f);
        forward.y = 0;
        if (forward.sqrMagnitude < 0.0001f) return Vector3.zero;
        forward.Normalize();
        // Cross(up, forward) gives the rightward direction. The path's z component is not used.
        return forward * (b.x - a.x) + Vector3.Cross(Vector3.up, forward) * (b.y - a.y);
    }

    private static Vector3 Sample(float[] path, float frame)
    {
        var frames = path.Length / 3;
        frame = Mathf.Clamp(frame, 0f, frames - 1);
        // i is capped at frames - 2 so that frame i + 1 exists. For example, with 10 frames, frame
        // 12.4 clamps to 9, giving i = 8 and t = 1, which returns frame 9 exactly.
        var i = Mathf.Min(Mathf.FloorToInt(frame), frames - 2);
        var t = frame - i;
        var a = new Vector3(path[i * 3], path[i * 3 + 1], path[i * 3 + 2]);
        var b = new Vector3(path[i * 3 + 3], path[i * 3 + 4], path[i * 3 + 5]);
        return Vector3.Lerp(a, b, t);
    }
}
