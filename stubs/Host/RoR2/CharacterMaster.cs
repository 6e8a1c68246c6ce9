// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // What stands behind a body: its team, its inventory, the body it spawned, and what it has deployed.
    public class CharacterMaster : NetworkBehaviour
    {
        private static readonly List<CharacterMaster> instancesList = new List<CharacterMaster>();

        public static IReadOnlyList<CharacterMaster> readOnlyInstancesList { get; } = instancesList.AsReadOnly();

        public GameObject bodyPrefab;
        // The master goes when its body dies.
        public bool destroyOnBodyDeath;

        public TeamIndex teamIndex { get; set; } = TeamIndex.None;

        private GameObject bodyInstanceObject;

        private class DeployableInfo
        {
            public Deployable deployable;
            public DeployableSlot slot;
        }

        // Made in Awake, so a copy never shares it with its original.
        private List<DeployableInfo> deployables;

        public Inventory inventory => GetComponent<Inventory>();
        public MinionOwnership minionOwnership => GetComponent<MinionOwnership>();
        public PlayerCharacterMasterController playerCharacterMasterController => GetComponent<PlayerCharacterMasterController>();

        private void Awake()
        {
            deployables = new List<DeployableInfo>();
        }

        private void OnEnable()
        {
            if (!instancesList.Contains(this))
                instancesList.Add(this);
        }

        private void OnDisable()
        {
            instancesList.Remove(this);
        }

        public CharacterBody GetBody()
        {
            return bodyInstanceObject ? bodyInstanceObject.GetComponent<CharacterBody>() : null;
        }

        // A copy of the body prefab, of this master's team, with its stats computed.
        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            if (!bodyPrefab)
                return null;
            GameObject bodyObject = Instantiate(bodyPrefab, position, rotation);
            bodyInstanceObject = bodyObject;
            CharacterBody body = bodyObject.GetComponent<CharacterBody>();
            if (!body)
                return null;
            body.master = this;
            // A player's body that asks for a first state of its own (an entrance) starts its Body machine in it, as a
            // player's entry does; other bodies (summons, monsters) start in their machine's own first state.
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(bodyObject, "Body");
            if (machine && body.preferredInitialStateType.stateType != null && playerCharacterMasterController)
                machine.initialStateType = body.preferredInitialStateType;
            if (body.teamComponent)
                body.teamComponent.teamIndex = teamIndex;
            body.RecalculateStats();
            if (inventory)
                body.OnInventoryChanged();
            return body;
        }

        internal void OnBodyDeath(CharacterBody body)
        {
            if (bodyInstanceObject == body.gameObject)
                bodyInstanceObject = null;
            if (destroyOnBodyDeath)
                Destroy(gameObject);
        }

        // Kills the body whatever protects it, and the master goes too.
        public void TrueKill()
        {
            CharacterBody body = GetBody();
            if (body && body.healthComponent)
                body.healthComponent.Suicide();
            if (this)
                Destroy(gameObject);
        }

        // Over the slot's limit, the oldest deployable of the slot is dropped.
        public void AddDeployable(Deployable deployable, DeployableSlot slot)
        {
            if (!deployable || deployables == null)
                return;
            deployable.ownerMaster = this;
            deployables.Add(new DeployableInfo { deployable = deployable, slot = slot });
            if (GetDeployableCount(slot) > GetDeployableSameSlotLimit(slot))
                RemoveDeployable(deployables.First(info => info.slot == slot).deployable);
        }

        // Drops it: no longer counted, and its onUndeploy runs.
        public void RemoveDeployable(Deployable deployable)
        {
            int i = deployables == null ? -1 : deployables.FindIndex(info => ReferenceEquals(info.deployable, deployable));
            if (i < 0)
                return;
            deployables.RemoveAt(i);
            deployable.ownerMaster = null;
            deployable.onUndeploy?.Invoke();
        }

        public int GetDeployableCount(DeployableSlot slot)
        {
            return deployables == null ? 0 : deployables.Count(info => info.slot == slot);
        }

        public int GetDeployableSameSlotLimit(DeployableSlot slot)
        {
            return R2API.DeployableAPI.GetLimit(slot, this);
        }
    }
}
