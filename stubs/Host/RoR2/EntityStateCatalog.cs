// Stand-in for the game (Risk of Rain 2): not the real code. The entity state types of the content, by index.

namespace RoR2
{
    public static class EntityStateCatalog
    {
        static readonly Dictionary<Type, int> indices = new Dictionary<Type, int>();

        // The game takes the state types registered with ContentAddition.AddEntityState, in order.
        internal static void SetStateTypes(Type[] types)
        {
            indices.Clear();
            for (int i = 0; i < types.Length; i++)
            {
                indices[types[i]] = i;
            }
        }

        // -1 for a type that was never registered.
        public static int GetStateIndex(Type stateType)
        {
            return stateType != null && indices.TryGetValue(stateType, out int index) ? index : -1;
        }

        public static EntityState InstantiateState(Type stateType)
        {
            return (EntityState)Activator.CreateInstance(stateType);
        }
    }
}
