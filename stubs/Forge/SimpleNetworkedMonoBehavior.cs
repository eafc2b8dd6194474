// Stands in for Forge Networking's SimpleNetworkedMonoBehavior: a behaviour on the network, with RPCs run in process.
using System.Reflection;
using UnityEngine;

namespace BeardedManStudios.Network
{
    public class SimpleNetworkedMonoBehavior : MonoBehaviour
    {
        // The server (and the offline game) owns what it did not instantiate for someone else.
        public ulong OwnerId { get; internal set; }

        // Given when the object comes on the network.
        public ulong NetworkedId { get; private set; }

        static ulong lastNetworkedId;

        // One socket per process.
        public NetWorker OwningNetWorker { get { return Networking.PrimarySocket; } }

        protected NetworkingPlayer CurrentRPCSender { get; private set; }

        // Called once the object is on a hosted or joined game (see Networking's driver).
        protected virtual void NetworkStart()
        {
        }

        protected virtual void OnApplicationQuit()
        {
        }

        internal void TakeNetworkedId()
        {
            NetworkedId = ++lastNetworkedId;
        }

        internal void StartNetwork()
        {
            if (NetworkedId == 0)
                TakeNetworkedId();
            NetworkStart();
        }

        public void RPC(string methodName, params object[] args)
        {
            RPC(methodName, NetworkReceivers.All, args);
        }

        // Only the receivers in this process run it: the server (or the offline game) for Server, everyone
        // for All, nobody for Others; the remote ones live in other processes, which are not run here.
        public void RPC(string methodName, NetworkReceivers receivers, params object[] args)
        {
            NetWorker socket = Networking.PrimarySocket;
            bool here = receivers == NetworkReceivers.All || receivers == NetworkReceivers.AllBuffered
                || receivers == NetworkReceivers.Server && (socket == null || socket.IsServer);
            if (here)
                Invoke(socket == null ? null : socket.Me, methodName, args);
        }

        internal void Invoke(NetworkingPlayer sender, string methodName, object[] args)
        {
            MethodInfo method = null;
            for (System.Type t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == methodName && m.GetParameters().Length == args.Length && m.IsDefined(typeof(BRPC), false))
                        method = m;
            if (method == null)
                throw new System.MissingMethodException(GetType().Name, methodName);

            NetworkingPlayer previous = CurrentRPCSender;
            CurrentRPCSender = sender;
            try
            {
                method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            finally
            {
                CurrentRPCSender = previous;
            }
        }
    }
}
