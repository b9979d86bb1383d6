// Stand-in for Mirror's NetworkConnection, NetworkConnectionToClient and NetworkConnectionToServer (both ends of an in-process connection), not Mirror's code.
namespace Mirror
{
    public abstract class NetworkConnection
    {
        public readonly int connectionId;
        public NetworkIdentity identity { get; internal set; }
        public bool isReady;

        protected NetworkConnection(int connectionId) => this.connectionId = connectionId;

        public abstract void Send<T>(T message) where T : struct, NetworkMessage;
        public abstract void Disconnect();
    }

    // the server's end: the host's own client is connection 0, a joined client 1, 2, ...
    public class NetworkConnectionToClient : NetworkConnection
    {
        public readonly string address;

        public NetworkConnectionToClient(int connectionId, string address) : base(connectionId) => this.address = address;

        public override void Send<T>(T message)
        {
            if (this == NetworkClient.serverConnection) NetworkClient.Receive(message);
        }

        public override void Disconnect()
        {
            if (this == NetworkClient.serverConnection) NetworkClient.Disconnect();
            else NetworkServer.RemoveConnection(this);
        }
    }

    // the client's end
    public class NetworkConnectionToServer : NetworkConnection
    {
        public NetworkConnectionToServer() : base(0) { }

        public override void Send<T>(T message) => NetworkServer.Receive(NetworkClient.serverConnection, message);
        public override void Disconnect() => NetworkClient.Disconnect();
    }
}
