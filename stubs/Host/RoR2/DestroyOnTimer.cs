// Stand-in for the game (Risk of Rain 2): not the real code. Destroys its object once it has lived `duration` seconds.

namespace RoR2
{
    public class DestroyOnTimer : MonoBehaviour
    {
        public float duration;
        private float age;

        private void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (age >= duration)
            {
                Destroy(gameObject);
            }
        }
    }
}
