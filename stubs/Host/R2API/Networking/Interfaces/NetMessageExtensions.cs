// Stand-in for the R2API modding library: not the real code; it holds only the members this plug-in calls.

namespace R2API.Networking.Interfaces
{
    public static class NetMessageExtensions
    {
        public static void Send(this INetMessage message, R2API.Networking.NetworkDestination destination) { }
    }
}
