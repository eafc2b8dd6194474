// Stands in for Forge Networking's NetWorker: the socket of this process, in process only.
using System.Collections.Generic;

namespace BeardedManStudios.Network
{
    public class NetWorker
    {
        public delegate void PlayerConnectionEvent(NetworkingPlayer player);
        public delegate void BasicEvent();

        public event PlayerConnectionEvent playerConnected;
        public event PlayerConnectionEvent playerDisconnected;
        // Never raised: an in-process socket is connected as soon as it is made.
        public event BasicEvent connected;

        public bool IsServer { get; private set; }
        public bool Connected { get; private set; }
        public NetworkingPlayer Me { get; private set; }
        public List<NetworkingPlayer> Players { get; private set; }

        ulong lastPlayerId;

        // The server is player 0; a client is given the next id.
        internal NetWorker(bool isServer)
        {
            IsServer = isServer;
            Connected = true;
            Me = new NetworkingPlayer(isServer ? 0ul : 1ul);
            Players = new List<NetworkingPlayer>();
            lastPlayerId = Me.NetworkId;
        }

        internal NetworkingPlayer Join()
        {
            NetworkingPlayer player = new NetworkingPlayer(++lastPlayerId);
            Players.Add(player);
            if (playerConnected != null)
                playerConnected(player);
            return player;
        }

        internal void Leave(NetworkingPlayer player)
        {
            Players.Remove(player);
            if (playerDisconnected != null)
                playerDisconnected(player);
        }
    }
}
