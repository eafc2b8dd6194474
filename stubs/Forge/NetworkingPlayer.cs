// Stands in for Forge Networking's NetworkingPlayer: one player of the game, this process or a remote one.
namespace BeardedManStudios.Network
{
    public class NetworkingPlayer
    {
        public ulong NetworkId { get; private set; }

        // A remote player has no object in this process: it is a bare behaviour that only knows its socket.
        public SimpleNetworkedMonoBehavior PlayerObject { get; private set; }

        internal NetworkingPlayer(ulong networkId)
        {
            NetworkId = networkId;
            PlayerObject = new SimpleNetworkedMonoBehavior();
        }
    }
}
