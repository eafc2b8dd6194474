using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts its level in the mode the level list hands over. PlayerSpawner reads the mode and scene
/// back from PlayerPrefs; a multiplayer mode hosts a game of the scene instead of loading it.
/// </summary>
[RequireComponent(typeof(Button))]
public class LevelButton : MonoBehaviour
{
	public string sceneName;

	public string GameMode { get; set; }

	void Awake()
	{
		GetComponent<Button>().onClick.AddListener(LoadLevel);
	}

	void LoadLevel()
	{
		PlayerPrefs.SetString("GameMode", GameMode);
		PlayerPrefs.SetString("Selected_scene", sceneName);
		PlayerPrefs.Save();

		if (GameMode == "PVE" || GameMode == "PVP" || GameMode == "Assault")
		{
			ObjectFinder.GetStartGame().StartServer(sceneName);
		}
		else
		{
			SceneLoader.LoadLevel(sceneName);
		}
	}
}
