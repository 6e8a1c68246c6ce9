// Stand-in for the Unity engine: physics queries against the colliders that exist (enabled, on
// objects active in the hierarchy), by layer mask. There is no simulation and no level geometry
// beyond what the host places. Triggers are found unless the query says Ignore. A cast does not
// report a collider it starts inside of, as in the engine.

namespace UnityEngine
{
    /// <summary>
    /// Every query filters a snapshot of the colliders set through Candidates, then tests each
    /// remaining collider's PhysicsShape: overlaps by distance or box intersection, casts through
    /// Cast, which gives at most one hit per collider and sorts the hits by distance, so Raycast,
    /// SphereCast and Linecast report the nearest.
    /// </summary>
    public class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        internal static readonly HashSet<Collider> colliders = new HashSet<Collider>(StandIn.ReferenceComparer.instance);

        /// <summary>The colliders a query may find: live, on a layer in the mask, triggers as asked.</summary>
        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction triggers)
        {
            foreach (Collider collider in colliders.ToArray())
            {
                if (collider.destroyed || !collider.enabled || !collider.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if ((layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (collider.isTrigger && triggers == QueryTriggerInteraction.Ignore)
                {
                    continue;
                }
                yield return collider;
            }
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Candidates(layerMask, queryTriggerInteraction)
                .Where(collider => collider.Shape().Closest(position, out _) <= radius)
                .ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Candidates(layerMask, queryTriggerInteraction)
                .Where(collider => collider.Shape().OverlapsBox(center, halfExtents, orientation))
                .ToArray();
        }

        /// <summary>Every collider the moving sphere (or ray, radius 0) touches, nearest first.</summary>
        static IEnumerable<RaycastHit> Cast(Vector3 origin, float castRadius, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction triggers)
        {
            Vector3 unit = direction.normalized;
            if (unit.sqrMagnitude < 0.5f)
            {
                return new RaycastHit[0];
            }
            var hits = new List<RaycastHit>();
            foreach (Collider collider in Candidates(layerMask, triggers))
            {
                PhysicsShape shape = collider.Shape();
                if (!shape.Cast(origin, unit, castRadius, maxDistance, out float distance))
                {
                    continue;
                }
                Vector3 at = origin + unit * distance;
                shape.Closest(at, out Vector3 contact);
                Vector3 away = at - contact;
                Vector3 normal = away.sqrMagnitude > 1e-8f ? away.normalized : shape.SurfaceNormal(contact, -unit);
                hits.Add(new RaycastHit { point = contact, normal = normal, distance = distance, collider = collider });
            }
            return hits.OrderBy(hit => hit.distance);
        }

        static bool First(IEnumerable<RaycastHit> hits, out RaycastHit hitInfo)
        {
            foreach (RaycastHit hit in hits)
            {
                hitInfo = hit;
                return true;
            }
            hitInfo = default;
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Cast(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The hits come back sorted nearest first here, while Unity returns RaycastAll hits in
            // no defined order.
            return Cast(ray.origin, 0f, ray.direction, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Cast(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 line = end - start;
            return Raycast(start, line, out hitInfo, line.magnitude, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Linecast(start, end, out _, layerMask, queryTriggerInteraction);
        }

    }
}
