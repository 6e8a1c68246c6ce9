// Stand-in for the game (Risk of Rain 2): not the real code. Flies its projectile straight ahead at
// `desiredForwardSpeed`, and destroys it after `lifetime` seconds.

namespace RoR2.Projectile
{
    public class ProjectileSimple : MonoBehaviour
    {
        public float desiredForwardSpeed;
        public float lifetime = 5f;
        private float age;

        private void FixedUpdate()
        {
            Vector3 velocity = transform.forward * desiredForwardSpeed;
            transform.position += velocity * Time.fixedDeltaTime;
            Rigidbody body = GetComponent<Rigidbody>();
            if (body)
            {
                body.velocity = velocity;
            }
            age += Time.fixedDeltaTime;
            if (age >= lifetime)
            {
                Destroy(gameObject);
            }
        }
    }
}
