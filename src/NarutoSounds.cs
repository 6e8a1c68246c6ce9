/*
 * Provides sound event names and a way to play them at a set loudness. Each static property asks
 * Modules.StormVoice.Sfx for a name, passing a NarutoSfx id and a Wwise event name. PlayQuiet
 * posts an event with its volume scaled for every listener. PuffSound uses this to play the clone
 * puff when an effect spawns, if the effect's data asks for it.
 */
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    public static class ShippudenSounds
    {
        /// <summary>
        /// Passed as the volume to PlayQuiet by PuffSound, so the puff plays at half of full
        /// output.
        /// </summary>
        public const float clonePuffVolume = 0.5f;

        /// <summary>
        /// Expression-bodied, so Sfx runs again on every read instead of once at load.
        /// </summary>
        public static string comboSwing => Modules.StormVoice.Sfx(NarutoSfx.ComboSwing, "Play_loader_m1_swing");
        public static string comboHit => Modules.StormVoice.Sfx(NarutoSfx.ComboHit, "Play_loader_m1_impact");
        public static string comboFinisherHit => Modules.StormVoice.Sfx(NarutoSfx.ComboFinisherHit, "Play_loader_m2_impact");
        public static string diveKickLand => Modules.StormVoice.Sfx(NarutoSfx.DiveKickLand, "Play_acrid_shift_land");
        public static string rasenganForm => Modules.StormVoice.Sfx(NarutoSfx.RasenganForm, "Play_mage_m2_charge");
        public static string rasenganDash => Modules.StormVoice.Sfx(NarutoSfx.RasenganDash, "Play_loader_shift_release");
        public static string rasenganBlast => Modules.StormVoice.Sfx(NarutoSfx.RasenganBlast, "Play_item_proc_vagrantNova_explode");
        public static string clonePuff => Modules.StormVoice.Sfx(NarutoSfx.ClonePuff, "Play_bandit2_shift_exit");
        public static string cloneExperience => Modules.StormVoice.Sfx(NarutoSfx.CloneExperience, "Play_item_proc_crit_cooldown");
        public static string fumaThrow => Modules.StormVoice.Sfx(NarutoSfx.FumaThrow, "Play_huntress_m2_throw");
        public static string fumaHit => Modules.StormVoice.Sfx(NarutoSfx.FumaHit, "Play_huntress_m2_impact");
        public static string hordeLanding => Modules.StormVoice.Sfx(NarutoSfx.HordeLanding, "Play_loader_m1_impact");
        public static string rasenShurikenForm => Modules.StormVoice.Sfx(NarutoSfx.RasenShurikenForm, "Play_mage_m2_charge");
        public static string rasenShurikenDash => Modules.StormVoice.Sfx(NarutoSfx.RasenShurikenDash, "Play_loader_shift_release");
        public static string rasenShurikenBurst => Modules.StormVoice.Sfx(NarutoSfx.RasenShurikenBurst, "Play_huntress_m2_throw");
        public static string rasenShurikenBlast => Modules.StormVoice.Sfx(NarutoSfx.RasenShurikenBlast, "Play_item_proc_vagrantNova_explode");

        /// <summary>
        /// Spawns a throwaway emitter at a world position, for callers that have no object to
        /// attach the sound to.
        /// </summary>
        public static void PlayQuiet(string soundEvent, Vector3 position, float volume)
        {
            GameObject emitter = new GameObject("NarutoQuietSound");
            emitter.transform.position = position;
            PlayQuiet(soundEvent, emitter, volume);
            // The emitter is destroyed 3 seconds later, so repeated calls do not leave objects
            // behind.
            Object.Destroy(emitter, 3f);
        }

        /// <summary>
        /// Scales one emitter's output for every listener, then posts the event on it.
        /// </summary>
        public static void PlayQuiet(string soundEvent, GameObject emitter, float volume)
        {
            foreach (AkAudioListener listener in AkAudioListener.DefaultListeners.ListenerList)
            {
                if ((bool)listener)
                {
                    // Null or destroyed listeners are skipped by the Unity bool check. Each
                    // listener gets its own bus volume for this emitter, so the sound is quieter
                    // for all of them.
                    AkSoundEngine.SetGameObjectOutputBusVolume(emitter, listener.gameObject, volume);
                }
            }
            // Posted after the volumes are set, so the event starts at the reduced level.
            AkSoundEngine.PostEvent(soundEvent, emitter);
        }

        /// <summary>
        /// Seven fixed bank names, a static readonly array whose elements can still be changed.
        /// </summary>
        public static readonly string[] soundbanks =
        {
            "char_loader",
            "char_Merc",
            "char_Mage",
            "char_Croco",
            "char_bandit2",
            "char_Huntress",
            "Boss_Brother",
		};
    }

    /// <summary>
    /// Sits on an effect prefab and decides once, on Start, whether that effect instance makes the
    /// puff sound.
    /// </summary>
    public class PuffSound : MonoBehaviour
    {
        private void Start()
        {
            EffectComponent effect = GetComponent<EffectComponent>();
            // The spawner of the effect opts in through effectData.genericBool. The sound is
            // skipped when the component, its data or that flag is missing.
            if ((bool)effect && effect.effectData != null && effect.effectData.genericBool)
            {
                ShippudenSounds.PlayQuiet(ShippudenSounds.clonePuff, base.gameObject, ShippudenSounds.clonePuffVolume);
            }
        }
    }
}
