// Stands in for Forge Networking's NetworkReceivers: who an RPC is sent to.
namespace BeardedManStudios.Network
{
    public enum NetworkReceivers
    {
        Server,
        Others,
        All,
        AllBuffered
    }
}
