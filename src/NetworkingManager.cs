using BeardedManStudios.Network;

/// <summary>
/// The socket of this game, null while offline.
/// </summary>
public static class NetworkingManager
{
	public static NetWorker Socket { get { return Networking.PrimarySocket; } }
}
