// Stand-in for the R2API modding library: not the real code. Sends a network message (see NetworkingAPI).

namespace R2API.Networking.Interfaces
{
    public static class NetMessageExtensions
    {
        public static void Send(this INetMessage message, R2API.Networking.NetworkDestination destination)
        {
            R2API.Networking.NetworkingAPI.Send(message, destination);
        }
    }
}
