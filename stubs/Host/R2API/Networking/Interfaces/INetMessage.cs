// Stand-in for the R2API modding library: not the real code. A network message: the receiver gets a fresh
// instance read from the bytes, then OnReceived.

namespace R2API.Networking.Interfaces
{
    public interface INetMessage : ISerializableObject
    {
        void OnReceived();
    }
}
