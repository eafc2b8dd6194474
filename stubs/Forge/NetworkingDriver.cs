// Stands in for Forge Networking's Unity side (BeardedManStudios.Network.Unity): the object that, while a game
// is hosted or joined, gives each networked behaviour its NetworkStart and its owner's OwnerUpdate.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BeardedManStudios.Network.Unity
{
    internal class NetworkingDriver : MonoBehaviour
    {
        internal NetWorker socket;
        readonly HashSet<SimpleNetworkedMonoBehavior> started = new HashSet<SimpleNetworkedMonoBehavior>();

        private void Update()
        {
            foreach (GameObject go in GameObject.SceneObjects)
                foreach (SimpleNetworkedMonoBehavior b in go.components.OfType<SimpleNetworkedMonoBehavior>().ToArray())
                {
                    if (b.destroyed || !b.started || Networking.PrimarySocket != socket)
                        continue;
                    if (started.Add(b))
                        b.StartNetwork();
                    if (b is NetworkedMonoBehavior n && n.isActiveAndEnabled && n.OwnerId == socket.Me.NetworkId)
                        n.UpdateOwner();
                }
        }

        // Host.Reset and Networking.Disconnect end the game with this object.
        private void OnDestroy()
        {
            Networking.Closed(socket);
        }
    }
}
