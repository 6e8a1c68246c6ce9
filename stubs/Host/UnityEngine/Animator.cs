// Stand-in for the Unity engine: an animator that animates nothing. It keeps the parameters, layer
// weights, speed and played states set on it. Without a controller it has no layers and no states,
// as a placeholder model has none.

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        readonly Dictionary<int, string> playing = new Dictionary<int, string>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public float speed { get; set; } = 1f;

        /// <summary>The controller's parameters; none without a controller.</summary>
        public AnimatorControllerParameter[] parameters => runtimeAnimatorController ? runtimeAnimatorController.parameters : new AnimatorControllerParameter[0];

        /// <summary>A number for a name, the same each time (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;

        /// <summary>The index of a layer of the controller; -1 when there is no such layer.</summary>
        public int GetLayerIndex(string layerName)
        {
            return runtimeAnimatorController ? Array.IndexOf(runtimeAnimatorController.layers, layerName) : -1;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            if (layerIndex >= 0)
            {
                layerWeights[layerIndex] = weight;
            }
        }

        /// <summary>Whether the controller has that state; it never does, as no controller has states here.</summary>
        public bool HasState(int layerIndex, int stateID) => false;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            playing[Math.Max(0, layer)] = stateName;
        }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1)
        {
            playing[Math.Max(0, layer)] = stateName;
        }

        public void Update(float deltaTime)
        {
        }
    }
}
