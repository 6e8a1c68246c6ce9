// Stand-in for the Unity engine: a data asset. CreateInstance makes a plain instance and, as the
// engine does, calls its Awake and OnEnable.

using StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.Send(instance, "Awake");
            Engine.Send(instance, "OnEnable");
            return instance;
        }
    }
}
