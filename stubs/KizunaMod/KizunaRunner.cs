// Replacement of the KizunaMod framework, written from its callers in this plug-in: the persistent
// runner behind Kizuna.Later.

namespace KizunaMod
{
    internal class KizunaRunner : MonoBehaviour
    {
        private static KizunaRunner instance;
        private readonly List<(float at, Action action)> due = new List<(float at, Action action)>();

        /// <summary>The live runner, made again if the scene lost it.</summary>
        public static KizunaRunner Get()
        {
            if (!instance) instance = new GameObject("KizunaRunner").AddComponent<KizunaRunner>();
            return instance;
        }

        public void Add(float at, Action action)
        {
            due.Add((at, action));
        }

        private void FixedUpdate()
        {
            if (due.Count == 0) return;
            float now = Time.fixedTime;
            var ready = due.FindAll(each => each.at <= now);
            due.RemoveAll(each => each.at <= now);
            foreach (var each in ready)
            {
                try
                {
                    each.action();
                }
                catch (Exception e)
                {
                    Debug.Log("[Kizuna] later: " + e);
                }
            }
        }
    }
}
