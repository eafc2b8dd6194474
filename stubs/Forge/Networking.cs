// Stands in for Forge Networking's Networking: hosting, joining, instantiating and destroying, all in this process.
using System;
using BeardedManStudios.Network.Unity;
using UnityEngine;

namespace BeardedManStudios.Network
{
    public static class Networking
    {
        // Null until a game is hosted or joined: the offline game.
        public static NetWorker PrimarySocket { get; private set; }

        static NetworkingDriver driver;

        // Makes this process the server and a player (id 0) of its own game.
        public static NetWorker Host()
        {
            return Open(new NetWorker(true));
        }

        // Joins the game of a server that the host (a test) plays: this process becomes a client with id 1.
        public static NetWorker Connect()
        {
            return Open(new NetWorker(false));
        }

        static NetWorker Open(NetWorker socket)
        {
            Disconnect();
            PrimarySocket = socket;
            driver = new GameObject("Forge Networking").AddComponent<NetworkingDriver>();
            driver.socket = socket;
            UnityEngine.Object.DontDestroyOnLoad(driver);
            return socket;
        }

        public static void Disconnect()
        {
            if (PrimarySocket == null)
                return;
            PrimarySocket = null;
            UnityEngine.Object.Destroy(driver.gameObject);
        }

        internal static void Closed(NetWorker socket)
        {
            if (PrimarySocket == socket)
                PrimarySocket = null;
        }

        // Telling a remote client to load a scene: no remote client runs in this process.
        public static void ChangeClientScene(NetWorker socket, string sceneName)
        {
        }

        // The copy is made in this scene, owned by this process, and handed to the callback at once.
        public static void Instantiate(GameObject prefab, Vector3 position, Quaternion rotation, NetworkReceivers receivers, Action<SimpleNetworkedMonoBehavior> callback)
        {
            GameObject copy = UnityEngine.Object.Instantiate(prefab, position, rotation);
            SimpleNetworkedMonoBehavior behaviour = copy.GetComponent<SimpleNetworkedMonoBehavior>();
            behaviour.OwnerId = PrimarySocket == null ? 0 : PrimarySocket.Me.NetworkId;
            behaviour.TakeNetworkedId();
            if (callback != null)
                callback(behaviour);
        }

        public static void Destroy(SimpleNetworkedMonoBehavior behaviour)
        {
            UnityEngine.Object.Destroy(behaviour.gameObject);
        }

        // The host's part (tests), which Forge has no call for: remote players exist only when the host
        // says that one joined or left, and their RPCs arrive only when the host passes them on.
        public static NetworkingPlayer PlayerJoined()
        {
            return PrimarySocket.Join();
        }

        public static void PlayerLeft(NetworkingPlayer player)
        {
            PrimarySocket.Leave(player);
        }

        // An RPC from another process reaches target's [BRPC] method; sender is the remote player, or null
        // for the server when this process is a client.
        public static void RemoteRPC(NetworkingPlayer sender, SimpleNetworkedMonoBehavior target, string methodName, params object[] args)
        {
            target.Invoke(sender, methodName, args);
        }
    }
}
