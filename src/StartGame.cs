using UnityEngine;
using BeardedManStudios.Network;

namespace BeardedManStudios.Forge.Examples
{
	/// <summary>
	/// Starts network games: hosts a level for a multiplayer mode, or joins a game on the LAN and,
	/// after a scene change on the server, joins it again in the server's scene.
	/// </summary>
	public class StartGame : MonoBehaviour
	{
		public void StartServer(string sceneName)
		{
			Networking.Host();
			SceneLoader.LoadLevel(sceneName);
		}

		public void StartClientLan()
		{
			Networking.Connect();
		}

		public void ConnectToServerAgain(string scene)
		{
			Networking.Connect();
			SceneLoader.LoadLevel(scene);
		}
	}
}
