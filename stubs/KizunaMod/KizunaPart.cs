// Replacement of the KizunaMod framework, written from its callers in this plug-in: the base of a
// character's half of a bond move, an entity state on the move's timeline that ends itself.

namespace KizunaMod
{
    public abstract class KizunaPart : BaseSkillState
    {
        /// <summary>The move's name; every peer rebuilds the combo from it.</summary>
        public string move;
        public KizunaCombo combo;
        /// <summary>The enemy's ground point, frozen when the move started.</summary>
        public Vector3 target;
        /// <summary>Level unit vector from the pair toward the target, and the one to its right.</summary>
        public Vector3 forward;
        public Vector3 right => Vector3.Cross(Vector3.up, forward);
        /// <summary>The other half's body.</summary>
        public CharacterBody partner;

        private readonly HashSet<string> passed = new HashSet<string>();
        private bool hidden;

        public override void OnEnter()
        {
            base.OnEnter();
            combo = KizunaCombo.Of(move);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The part is over when its combo has run, or at once without one.
            if (isAuthority && (combo == null || fixedAge >= combo.duration)) outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            SetHidden(false);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Frozen;
        }

        /// <summary>True once: on the first tick at or past the named time.</summary>
        public bool Passed(string key)
        {
            if (combo == null || !combo.Has(key) || passed.Contains(key) || fixedAge < combo[key]) return false;
            passed.Add(key);
            return true;
        }

        /// <summary>A point in the move's frame: to the right, toward the target, and up.</summary>
        public Vector3 Frame(float side, float along, float up = 0f)
        {
            return target + right * side + forward * along + Vector3.up * up;
        }

        /// <summary>The point on the floor; the authority puts the body there, still.</summary>
        public Vector3 Appear(Vector3 at)
        {
            Vector3 spot = Kizuna.Ground(at, 3f, 6f);
            if (isAuthority)
            {
                TeleportHelper.TeleportBody(characterBody, spot);
                if (characterMotor) characterMotor.velocity = Vector3.zero;
            }
            return spot;
        }

        /// <summary>Walks the feet toward the point at that speed, stopping on it.</summary>
        public void MoveToward(Vector3 point, float speed)
        {
            if (!isAuthority || !characterMotor) return;
            Place(Vector3.MoveTowards(characterBody.footPosition, point, speed * Time.fixedDeltaTime), false);
        }

        /// <summary>Puts the feet on the point this tick, at most maxSpeed away, off the ground.</summary>
        public void Track(Vector3 feet, float maxSpeed)
        {
            if (!isAuthority || !characterMotor) return;
            characterMotor.Motor.ForceUnground(0.1f);
            Place(Vector3.MoveTowards(characterBody.footPosition, feet, maxSpeed * Time.fixedDeltaTime), true);
        }

        private void Place(Vector3 feet, bool still)
        {
            characterMotor.moveDirection = Vector3.zero;
            characterMotor.velocity = still ? Vector3.zero : new Vector3(0f, Mathf.Min(0f, characterMotor.velocity.y), 0f);
            characterMotor.Motor.SetPosition(feet + (transform.position - characterBody.footPosition), false);
        }

        public void Hold()
        {
            if (!isAuthority || !characterMotor) return;
            characterMotor.moveDirection = Vector3.zero;
            characterMotor.velocity = Vector3.zero;
        }

        /// <summary>Turns the body along the direction, made level; too short a direction is ignored.</summary>
        public void Face(Vector3 direction)
        {
            direction.y = 0f;
            if (characterDirection && direction.sqrMagnitude > 1e-4f) characterDirection.forward = direction.normalized;
        }

        /// <summary>The point a fraction t along from a to b, lifted by an arc h high in the middle.</summary>
        public static Vector3 Arc(Vector3 a, Vector3 b, float t, float h)
        {
            return Vector3.Lerp(a, b, t) + Vector3.up * (4f * h * t * (1f - t));
        }

        /// <summary>Hides or shows the body's model on this peer.</summary>
        public void SetHidden(bool hide)
        {
            if (hide == hidden) return;
            Transform model = GetModelTransform();
            CharacterModel look = model ? model.GetComponent<CharacterModel>() : null;
            if (look) look.invisibilityCount += hide ? 1 : -1;
            hidden = hide;
        }

        /// <summary>The finisher, not yet fired: on the target, the combo's radius and damage.</summary>
        public BlastAttack FinalBlast(DamageTypeCombo type)
        {
            return new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                position = target + Vector3.up,
                radius = combo != null ? combo.radius : 0f,
                baseDamage = damageStat * (combo != null ? combo["damage"] : 0f),
                crit = RollCrit(),
                falloffModel = BlastAttack.FalloffModel.None,
                procCoefficient = 1f,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                damageType = type
            };
        }

        /// <summary>A child of the partner's model by its ChildLocator name, or null.</summary>
        public Transform PartnerChild(string name)
        {
            Transform model = partner && partner.modelLocator ? partner.modelLocator.modelTransform : null;
            ChildLocator locator = model ? model.GetComponent<ChildLocator>() : null;
            return locator ? locator.FindChild(name) : null;
        }

        public Vector3 PartnerCore(Vector3 fallback)
        {
            return partner ? partner.corePosition : fallback;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(move ?? "");
            writer.Write(target);
            writer.Write(forward);
            writer.Write(partner ? partner.gameObject : null);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            move = reader.ReadString();
            target = reader.ReadVector3();
            forward = reader.ReadVector3();
            GameObject other = reader.ReadGameObject();
            partner = other ? other.GetComponent<CharacterBody>() : null;
        }
    }
}
