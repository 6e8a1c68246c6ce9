/*
 * Plays sounds at a reduced volume. Play finds or creates a child emitter for each volume level
 * under the source, sets that child's output bus volume through SetVolume, and plays the sound on
 * the child at the given attack speed. QuietEffectSound sets the volume on its own object each
 * time it is enabled, and throttles repeats of a sound name through a dictionary shared by every
 * instance.
 */
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Modules
{
    // plays sounds through a child emitter whose output volume is scaled, so they can be quieter than the game's default
    public static class QuietSound
    {
        static bool reportedSuccess;
        static int reportedFailures;

        public static uint Play(string soundString, GameObject source, float volume, float attackSpeed = 1)
        {
            // Returns 0 without creating an emitter when the name is empty or the source is null
            // or destroyed.
            if (string.IsNullOrEmpty(soundString)
                || !source)
            {
                return 0;
            }
            return Util.PlayAttackSpeedSound(soundString, Emitter(source, volume), attackSpeed);
        }

        public static void SetVolume(GameObject gameObject, float volume)
        {
            if (!gameObject.GetComponent<AkGameObj>())
            {
                gameObject.AddComponent<AkGameObj>();
            }
            var result = AkSoundEngine.SetGameObjectOutputBusVolume(AkSoundEngine.GetAkGameObjectID(gameObject), ulong.MaxValue, volume);
            // Worked: a success, another success, then a failure logs only the first success and
            // the failure; from the sixth failure on, nothing more is logged.
            if (result == AKRESULT.AK_Success ? !reportedSuccess : reportedFailures < 5)
            { // keep an eye on the log without flooding it
                if (result == AKRESULT.AK_Success)
                    reportedSuccess = true;
                else reportedFailures++;
                Log.Info($"[{nameof(QuietSound)}] {gameObject.name} set to {volume:0.00} of the game's volume: {result}");
            }
        }

        static GameObject Emitter(GameObject source, float volume)
        {
            // The name uses the volume rounded to whole percent, so 0.35 gives "QuietSound35" and
            // 0.351 reuses that same child, which keeps the bus volume set when it was first
            // created.
            static string Label(float v) => $"{nameof(QuietSound)}{Mathf.RoundToInt(v * 100f)}";
            // one child per volume level on the source, reused once created
            Transform emitter = source.transform.Find(Label(volume));
            if (emitter)
                return emitter.gameObject;
            GameObject result = new(Label(volume));
            result.transform.SetParent(source.transform, false);
            SetVolume(result, volume);
            return result;
        }
    }

    public class QuietEffectSound : MonoBehaviour
    {
        public string soundName;
        public float volume = 1;
        public float minInterval = 0.1f;
        private static readonly Dictionary<string, float> lastPlayed = new();

        void OnEnable()
        {
            if (string.IsNullOrEmpty(soundName))
            {
                return;
            }
            // A stored time later than now does not block, so the sound still plays if unscaled
            // time has gone back.
            if (lastPlayed.TryGetValue(soundName, out float last) && Time.unscaledTime - last < minInterval && Time.unscaledTime >= last)
            {
                return;
            }
            lastPlayed[soundName] = Time.unscaledTime;

            QuietSound.SetVolume(gameObject, volume);
            Util.PlaySound(soundName, gameObject);
        }
    }
}
