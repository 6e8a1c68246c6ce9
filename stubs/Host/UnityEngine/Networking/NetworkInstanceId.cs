// Stand-in for the Unity engine's networking: the id of a networked object (0 is none).

namespace UnityEngine.Networking
{
    public struct NetworkInstanceId
    {
        public NetworkInstanceId(uint value)
        {
            Value = value;
        }

        public uint Value { get; }

        public bool IsEmpty() => Value == 0;

        public override bool Equals(object other) => other is NetworkInstanceId id && id.Value == Value;

        public override int GetHashCode() => (int)Value;

        public override string ToString() => Value.ToString();
    }
}
