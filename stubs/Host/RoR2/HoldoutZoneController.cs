// Stand-in for the game (Risk of Rain 2): not the real code. The teleporter's zone: a sphere of 60 m that charges
// the teleporter in 90 s while a living player's body is inside it.

namespace RoR2
{
    public class HoldoutZoneController : NetworkBehaviour
    {
        private const float radius = 60f;
        private const float chargeDuration = 90f;
        private float charge;

        public bool IsBodyInChargingRadius(CharacterBody p0)
        {
            return p0 && (p0.corePosition - transform.position).sqrMagnitude <= radius * radius;
        }

        private void FixedUpdate()
        {
            TeleporterInteraction teleporter = GetComponent<TeleporterInteraction>();
            if (!teleporter || !teleporter.isCharging || !Run.LivingPlayerBodies().Any(IsBodyInChargingRadius))
                return;
            charge = Mathf.Min(1f, charge + Time.fixedDeltaTime / chargeDuration);
            if (charge >= 1f)
                teleporter.Charged();
        }
    }
}
