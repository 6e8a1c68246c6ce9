// Stand-in for the game (Risk of Rain 2): not the real code. The look of a projectile: a separate object that follows
// the projectile and goes away with it.

namespace RoR2.Projectile
{
    public class ProjectileGhostController : MonoBehaviour
    {
        public bool inheritScaleFromProjectile;
        /// <summary>The projectile followed; set by its ProjectileController.</summary>
        internal Transform authorityTransform;

        private void Update()
        {
            if (!authorityTransform)
            {
                Destroy(gameObject);
                return;
            }
            transform.SetPositionAndRotation(authorityTransform.position, authorityTransform.rotation);
            if (inheritScaleFromProjectile)
            {
                transform.localScale = authorityTransform.localScale;
            }
        }
    }
}
