// Stands in for Forge Networking's NetworkedMonoBehavior: a networked behaviour whose owner gets OwnerUpdate each frame.
namespace BeardedManStudios.Network
{
    public class NetworkedMonoBehavior : SimpleNetworkedMonoBehavior
    {
        protected virtual void OwnerUpdate()
        {
        }

        internal void UpdateOwner()
        {
            OwnerUpdate();
        }
    }
}
