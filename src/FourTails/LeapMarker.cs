/*
 * Draws two rings on the ground at a leap's landing point using LineRenderers: an outer ring that
 * pulses at the full radius and an inner ring that grows from the centre to that radius over the
 * flight time. Create builds the object, tilts it to the ground normal found below the point and
 * draws the first frame. Update advances the age and redraws every frame. Fade narrows both lines
 * to nothing over 0.25 s and then destroys the object, and a timed Destroy set in Create removes
 * it anyway if Fade is never called.
 */
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    //Marks the ground under an incoming leap with glowing chakra circles, so the move can be dodged.
    public class LeapMarker : MonoBehaviour
    {
        /// <summary>
        /// Points per ring; at 48 points each step is 7.5 degrees.
        /// </summary>
        private const int segments = 48;

        private LineRenderer outer;
        private LineRenderer inner;
        private Vector3 center;
        private float radius;
        private float time;
        private float age;
        private Vector3 normal = Vector3.up;
        /// <summary>
        /// A negative value means not fading; from zero it counts up the seconds spent fading.
        /// </summary>
        private float fading = -1f;

        public static LeapMarker Create(Vector3 point, float radius, float time)
        {
            // Returns null without the material or with a non-positive radius, so callers must
            // check the result.
            if (!FourTailsContent.chakraArmMaterial || radius <= 0f)
            {
                return null;
            }

            GameObject holder = new GameObject("FourLeapMarker");
            LeapMarker marker = holder.AddComponent<LeapMarker>();

            // Lifted 0.15 m so the rings do not sink into the ground. The raycast below replaces
            // this with the ground hit when there is ground within 2 m under the point.
            marker.center = point + Vector3.up * 0.15f;
            if (Physics.Raycast(point + Vector3.up, Vector3.down, out RaycastHit hit, 3f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                marker.center = hit.point + hit.normal * 0.15f;
                marker.normal = hit.normal;
            }

            marker.radius = radius;
            // The minimum of 0.2 s keeps the progress division in Draw away from zero.
            marker.time = Mathf.Max(0.2f, time);
            marker.outer = marker.Ring("Outer", 0.35f);
            marker.inner = marker.Ring("Inner", 0.2f);
            marker.Draw();

            // A fallback lifetime of the flight time plus 4 s.
            Destroy(holder, marker.time + 4f);
            return marker;
        }

        private LineRenderer Ring(string name, float width)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(transform, false);
            LineRenderer line = child.AddComponent<LineRenderer>();

            line.sharedMaterial = FourTailsContent.chakraArmMaterial;
            line.useWorldSpace = true;
            // Loop joins the last point to the first so each ring closes.
            line.loop = true;
            line.positionCount = segments;
            line.widthMultiplier = width;
            line.numCornerVertices = 2;
            // View alignment turns the line ribbons toward the camera, so they stay visible from
            // any angle.
            line.alignment = LineAlignment.View;
            line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            line.receiveShadows = false;
            return line;
        }

        private void SetCircle(LineRenderer line, float r)
        {
            // Builds two unit axes perpendicular to the normal. Crossing with forward fails when
            // the normal is nearly parallel to it, so right is used instead.
            Vector3 axis = Vector3.Cross(normal, Vector3.forward);
            if (axis.sqrMagnitude < 0.01f)
            {
                axis = Vector3.Cross(normal, Vector3.right);
            }
            axis.Normalize();
            Vector3 other = Vector3.Cross(normal, axis);

            for (int i = 0; i < segments; i++)
            {
                float angle = i * Mathf.PI * 2f / segments;
                line.SetPosition(i, center + (axis * Mathf.Cos(angle) + other * Mathf.Sin(angle)) * r);
            }
        }

        private void Draw()
        {
            float progress = Mathf.Clamp01(age / time);

            // The outer ring pulses by ±4% of the radius.
            SetCircle(outer, radius * (1f + 0.04f * Mathf.Sin(age * 18f)));
            // The inner ring grows with progress, from at least 0.3 m. For example, with radius 9
            // and a 0.675 s flight, it is 4.5 m at age 0.3375 s.
            SetCircle(inner, Mathf.Max(0.3f, radius * progress));

            // The alpha falls from 1 to 0 over the 0.25 s fade and is applied by narrowing the
            // lines rather than changing colour.
            float alpha = fading < 0f ? 1f : Mathf.Clamp01(1f - fading / 0.25f);
            outer.widthMultiplier = 0.35f * alpha;
            inner.widthMultiplier = 0.2f * alpha;
        }

        public void Fade()
        {
            // Repeated calls do not restart a fade already under way.
            if (fading < 0f)
            {
                fading = 0f;
            }
        }

        private void Update()
        {
            age += Time.deltaTime;
            if (fading >= 0f)
            {
                fading += Time.deltaTime;
                if (fading >= 0.25f)
                {
                    // Destroying the holder also removes both ring children.
                    Destroy(gameObject);
                    return;
                }
            }
            Draw();
        }
    }
}
