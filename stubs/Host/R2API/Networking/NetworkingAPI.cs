// Stand-in for the R2API modding library: not the real code; it holds only the members this plug-in calls.

namespace R2API.Networking
{
    public static class NetworkingAPI
    {
        public static void RegisterMessageType<T>() { }
    }
}
