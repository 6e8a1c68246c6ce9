// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // Something a master has out (CharacterMaster.AddDeployable). onUndeploy runs when the master drops it.
    public class Deployable : MonoBehaviour
    {
        public CharacterMaster ownerMaster;
        public UnityEvent onUndeploy = new UnityEvent();

        // Gone, so no longer counted.
        private void OnDestroy()
        {
            if (ownerMaster)
                ownerMaster.RemoveDeployable(this);
        }
    }
}
