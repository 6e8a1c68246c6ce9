// Stand-in for the R2API modding library: not the real code. Network messages: one process is host, server and
// client, so a message sent is written to bytes and, on the next frame, read into a fresh instance whose
// OnReceived runs: on the server for one sent to the server, on a remote client (NetworkServer.active false)
// for one sent to the clients. The receipt is recorded (kind "net") with the fields as they were read.

using System.Reflection;

namespace R2API.Networking
{
    public static class NetworkingAPI
    {
        private sealed class Sent
        {
            public Type type;
            public byte[] bytes;
            public NetworkDestination destination;
        }

        private static readonly HashSet<Type> registered = new HashSet<Type>();
        private static List<Sent> queue = new List<Sent>();

        static NetworkingAPI()
        {
            StandIn.Engine.frameStarting += DeliverQueued;
        }

        public static void RegisterMessageType<T>() where T : INetMessage
        {
            registered.Add(typeof(T));
        }

        internal static void Send(INetMessage message, NetworkDestination destination)
        {
            if (!registered.Contains(message.GetType()))
                throw new InvalidOperationException("network message type not registered: " + message.GetType().FullName);
            var writer = new NetworkWriter();
            message.Serialize(writer);
            queue.Add(new Sent { type = message.GetType(), bytes = writer.ToArray(), destination = destination });
        }

        // The message's fields as "name=value", an object by its name.
        private static string Fields(INetMessage message)
        {
            var fields = message.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return string.Join(", ", fields.Select(field =>
            {
                object value = field.GetValue(message);
                return field.Name + "=" + (value is Object unityObject ? (unityObject ? unityObject.name : "none") : value);
            }));
        }

        // At the start of each frame: what was sent before it.
        private static void DeliverQueued()
        {
            List<Sent> due = queue;
            queue = new List<Sent>();
            foreach (Sent sent in due)
            {
                var message = (INetMessage)Activator.CreateInstance(sent.type, true);
                message.Deserialize(new NetworkReader(sent.bytes));
                StandIn.Record.Add("net", sent.type.Name + " -> " + sent.destination + ": " + Fields(message));
                if (sent.destination == NetworkDestination.Clients)
                    StandIn.Game.AsClient(message.OnReceived);
                else
                    message.OnReceived();
            }
        }
    }
}
