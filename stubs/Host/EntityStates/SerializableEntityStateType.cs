// Stand-in for the game (Risk of Rain 2): not the real code. An entity state type, as content and prefabs keep it.

namespace EntityStates
{
    public struct SerializableEntityStateType
    {
        public SerializableEntityStateType(Type stateType)
        {
            this.stateType = stateType;
        }

        public Type stateType { get; set; }
    }
}
