// Stand-in for the game (Risk of Rain 2): not the real code. Sits on an effect prefab: how EffectManager places the
// spawned copy, and the EffectData it was spawned with.

namespace RoR2
{
    public class EffectComponent : MonoBehaviour
    {
        /// <summary>Set by EffectManager right after the copy is made, before its Start.</summary>
        public EffectData effectData;
        /// <summary>The copy's scale is the data's scale.</summary>
        public bool applyScale;
        /// <summary>The copy is placed at the data's rootObject.</summary>
        public bool positionAtReferencedTransform;
        /// <summary>The copy is parented to the data's rootObject.</summary>
        public bool parentToReferencedTransform;
        /// <summary>A sound event played when the copy starts.</summary>
        public string soundName;

        private void Start()
        {
            if (!string.IsNullOrEmpty(soundName))
            {
                Util.PlaySound(soundName, gameObject);
            }
        }
    }
}
