// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls. The heart
// of a projectile: its owner, its ghost, and its impacts. There are no collision callbacks here, so each frame it
// sweeps the path it moved along with physics queries, and tells the projectile's IProjectileImpactBehavior
// components about every collider it newly touches (world geometry and hurt boxes; not its owner's).

namespace RoR2.Projectile
{
    public class ProjectileController : NetworkBehaviour
    {
        public GameObject owner;
        public float procCoefficient = 1f;
        /// <summary>The look spawned with the projectile.</summary>
        public GameObject ghostPrefab;
        /// <summary>The game's own art address of a ghost; the plug-in empties it by reflection (it is not loaded here).</summary>
        public AssetReferenceT<GameObject> ghostPrefabReference;

        private Vector3 lastPosition;
        private HashSet<Collider> touching = new HashSet<Collider>();

        private void Start()
        {
            lastPosition = transform.position;
            if (ghostPrefab)
            {
                GameObject ghost = Instantiate(ghostPrefab, transform.position, transform.rotation);
                ProjectileGhostController ghostController = ghost.GetComponent<ProjectileGhostController>();
                if (!ghostController)
                {
                    ghostController = ghost.AddComponent<ProjectileGhostController>();
                }
                ghostController.authorityTransform = transform;
            }
        }

        private void FixedUpdate()
        {
            float radius = Radius();
            if (radius <= 0f)
            {
                return;
            }
            Vector3 from = lastPosition;
            Vector3 to = transform.position;
            lastPosition = to;

            // Spheres placed along the path no further apart than the radius, so nothing is passed over.
            int steps = Math.Max(1, (int)Math.Ceiling(Vector3.Distance(from, to) / radius));
            int mask = LayerIndex.world.mask | LayerIndex.entityPrecise.mask;
            HashSet<Collider> now = new HashSet<Collider>();
            List<ProjectileImpactInfo> impacts = new List<ProjectileImpactInfo>();
            for (int i = 1; i <= steps; i++)
            {
                Vector3 point = Vector3.Lerp(from, to, (float)i / steps);
                foreach (Collider collider in Physics.OverlapSphere(point, radius, mask, QueryTriggerInteraction.Collide))
                {
                    if (IsOwnOrOwners(collider) || !now.Add(collider) || touching.Contains(collider))
                    {
                        continue;
                    }
                    impacts.Add(new ProjectileImpactInfo { collider = collider, estimatedPointOfImpact = point });
                }
            }
            touching = now;

            foreach (ProjectileImpactInfo impact in impacts)
            {
                foreach (Component component in GetComponents<Component>())
                {
                    if (component is IProjectileImpactBehavior behavior)
                    {
                        behavior.OnProjectileImpact(impact);
                    }
                }
            }
        }

        /// <summary>How far from its centre the projectile touches things: its own collider's size.</summary>
        private float Radius()
        {
            SphereCollider sphere = GetComponent<SphereCollider>();
            Vector3 scale = transform.lossyScale;
            if (sphere)
            {
                return sphere.radius * Mathf.Max(scale.x, Mathf.Max(scale.y, scale.z));
            }
            Collider collider = GetComponent<Collider>();
            if (collider)
            {
                Vector3 extents = collider.bounds.extents;
                return Mathf.Max(extents.x, Mathf.Max(extents.y, extents.z));
            }
            return 0f;
        }

        private bool IsOwnOrOwners(Collider collider)
        {
            Transform other = collider.transform;
            if (other.IsChildOf(transform))
            {
                return true;
            }
            if (!owner)
            {
                return false;
            }
            HurtBox hurtBox = collider.GetComponent<HurtBox>();
            if (hurtBox && hurtBox.healthComponent && hurtBox.healthComponent.gameObject == owner)
            {
                return true;
            }
            return other.IsChildOf(owner.transform);
        }
    }
}
