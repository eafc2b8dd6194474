/*
 * Sets up each game scene: it chooses and starts the scene's director for the game mode, spawns
 * the local player's model, and keeps the networked player count and per-player score counters in
 * step between server and clients. Awake reads the scene, saved preferences and spawn points, and
 * subscribes the server to join and leave events. Start (offline or server) or NetworkStart then
 * spawns the director, while a client asks the server for its scene, version and mode through RPCs
 * and reconnects if its scene differs. Static team and player ids and the Initialized flag are set
 * by SpawnDirector for other scripts to read. Wave announcements run locally and the server relays
 * them to the other clients.
 */
using SmartLocalization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BeardedManStudios;
using BeardedManStudios.Network;
using UnityEngine.SceneManagement;

public class PlayerSpawner:SimpleNetworkedMonoBehavior {

	// Model indexes in models[] and drone tiers, which are also the numbers of their unlock keys
	// (ArmoryManager.plUnl / drUnl + id). The start model is 6, the start drone 0.
	public enum PlayerPawn {PlayerKing2 = 1, PlayerTank2 = 7}
	public enum DroneType {DroneTank2 = 1}

	/// <summary>
	/// Raised with the new player's transform and this object's OwnerId after each local spawn,
	/// networked or offline.
	/// </summary>
	public delegate void PlayerSpawnedCam(Transform player,ulong ownerId);
	public static event PlayerSpawnedCam OnPlayerSpawnedCam;

	/// <summary>
	/// Raised on every machine that runs DisplayNewWaweRPC, before the director's wave number is
	/// updated.
	/// </summary>
	public delegate void DisplayNewWaweEvent(float time, int waweNum, int maxWaveNum, bool bossWave);
	public static event DisplayNewWaweEvent OnDisplayNewWawe;

	public string GameMode {get {return gameMode;}}

	/// <summary>
	/// Turning scores on also hides the orbital support button; turning them off leaves the button
	/// as it is.
	/// </summary>
	public bool ShowScores {
		get { return showScores; }
		set 
		{ 
			showScores = value;
			if (showScores) {
				GameManager gm = ObjectFinder.GetGameManager();
				if (gm != null) {
					gm.ShowOrbitalSupportButton (false);
				}
			}
		}
	}

	public PlayerController OwnerPlayerController {get {return ownerPlayerController; } }
	public GameObject OwnerPlayer { get { return ownerPlayer; } }
	/// <summary>
	/// Falls back to 0 when there is no socket, so offline play always reports owner id 0.
	/// </summary>
	public ulong MyOwnerId {
		get
		{
			if (Networking.PrimarySocket == null)
				return 0;

			return Networking.PrimarySocket.Me.NetworkId;
		}
	}


	public static ulong TeamId {get {return teamId;}}
	public static ulong PlayerId {get {return playerId;}}

	public static int currentAppVersion = 84;
	/// <summary>
	/// Compared with the server's value in SetServerVersion, first as a string and then as an
	/// integer.
	/// </summary>
	private string networkVersion = "12";
	[SerializeField] static ulong teamId;
	[SerializeField] static ulong playerId;
	
	public static PlayerSpawner instance;

	public string forcedGameMode;
	public int playerModel;
	public GameObject scoreCounter;
	public GameObject[] models;
	public GameObject directorDemo;
	public GameObject directorPVE;
	public GameObject directorPVP;
	public GameObject directorAssault;
	public GameObject directorTraining;

	private ScoreCounter myScoreCounter;

	private static Dictionary<string, int> aas;

	private bool demo;
	private bool lobby;
	private int activeModel;
	private bool showScores;

	private int playersCount;
	private int playerRank;
	private PlayerController ownerPlayerController;
	private NetworkAgent networkAgent;
	private Ai ai;

	private GameObject ownerPlayer;
	private GameObject[] respawnPositions;
	private GameObject[] players;
	private GameObject playerSpawnPosPVE;
	private GameObject playerSpawnPosAssault;
	private string sceneName;
	private string mySceneName;
	private string gameMode;
	private string playerName;
	private ulong connectedPlayerId;

	private static bool initialized;
	/// <summary>
	/// False from Awake until SpawnDirector finishes, including its early return in the lobby.
	/// </summary>
	public static bool Initialized { get { return initialized; } }

	StartGameButton startGameButton;
	private float waitTime;

	Text playerCountText;

	private bool randomSpawnPos;
	private Transform spawnPosTransform;
	private Transform spawnPosPVETransform;
	private Transform spawnPosAssaultTransform;

	/// <summary>
	/// Runs FindComponents here so that scene, mode and lobby flags are set before Start or
	/// NetworkStart reads them.
	/// </summary>
	private void Awake()
	{
		ObjectFinder.Initialise ();
		instance = this;
		FindComponents ();
		initialized = false;
		
		if (Networking.PrimarySocket == null)
			return;
		
		// Only the server counts joins and leaves; OnDisable removes these same handlers.
		if (Networking.PrimarySocket.IsServer)
		{
			Networking.PrimarySocket.playerConnected += MyOnPlayerConnected;
			Networking.PrimarySocket.playerDisconnected += MyOnPlayerDisconnected;
		}
	}
	
	private void Start()
	{
		// Single player mode
		if (Networking.PrimarySocket == null) {
		
			SpawnDirector (gameMode, true);
			if (ObjectFinder.GetDemoMode())
				StartCoroutine (Spawncooldown ());

		} else  if (Networking.PrimarySocket.IsServer)
		{
			foreach (NetworkingPlayer client in Networking.PrimarySocket.Players) {
				Networking.ChangeClientScene(client.PlayerObject.OwningNetWorker, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			}
		}
	}

	protected override void NetworkStart()
	{
		base.NetworkStart ();

		// The server clears any score counters left from earlier, so every player gets a fresh
		// one, then starts the director for its saved mode.
		if (Networking.PrimarySocket.IsServer) {

			foreach (ScoreCounter sc in ScoreCounter.ScoreCounters) {
				Networking.Destroy(sc);
			}
			
			SpawnDirector (gameMode, true);
		}

		if (Networking.PrimarySocket.IsServer) {

			// Two frames pass before the server's own counter is spawned, see
			// SpawnScoreCounterCour.
			StartCoroutine( SpawnScoreCounterCour(OwnerId,playerName,playerRank));
			if (startGameButton != null)
				startGameButton.HideButton(false);

		} else {

			// A client does not pick its mode itself; the server answers with SetServerVersion and
			// SetServerScene.
			Debug.Log("GetSceneFromServer");
			RPC ("GetSceneFromServer", NetworkReceivers.Server);
			RPC ("RequestScoreCounterSpawn", NetworkReceivers.Server,playerName,playerRank); 

			if (startGameButton != null)
				startGameButton.HideButton(true);
		}

		if (lobby)
			StartCoroutine (Spawncooldown ());

		ShowScores = gameMode == "PVP"? true:false;
	}

	/// <summary>
	/// Waits two frames, disconnects, waits one more, then rejoins so the client can load the
	/// server's scene.
	/// </summary>
	private IEnumerator Reconnect(string scene_name) {

		Debug.Log("Reconnect...target scene: " + scene_name);
		yield return null;
		yield return null;
		Networking.Disconnect();
		yield return null;
		ObjectFinder.GetStartGame().ConnectToServerAgain(scene_name);
	}

	/// <summary>
	/// Any director tagged Director is destroyed first, so at most one spawned this way stays in
	/// the scene. In the lobby no director is made, and the team id is 0.
	/// </summary>
	private void SpawnDirector(string gm, bool activate)
	{	
		if (lobby) {
			teamId = 0;
			initialized = true;
			return;
		}
		
		GameObject[] oldDirectors = GameObject.FindGameObjectsWithTag ("Director");
		if (oldDirectors.Length != 0) {
			foreach (GameObject oldDirector	in oldDirectors) {
				GameObject.Destroy(oldDirector);
			}
		}
		if(sceneName == "menu")
			gm = "demo";
				
		// Offline, on the server, or before the socket knows itself, the object's OwnerId is used;
		// other clients use their socket's network id.
		if (Networking.PrimarySocket == null)
			playerId = OwnerId;

		else if ( Networking.PrimarySocket.Me == null || Networking.PrimarySocket.IsServer)
			playerId = OwnerId;

		else
			playerId = Networking.PrimarySocket.Me.NetworkId;

		GameObject directorToSpawn;
		
		switch (gm) {
		
		case "demo":
			directorToSpawn = directorDemo;
			teamId = 0;
			break;
			
		case "singe":
			directorToSpawn = directorPVE;
			teamId = 0;
			break;
			
		case "PVE":
			directorToSpawn = directorPVE;
			teamId = 0;
			break;
			
		// PVP puts each player on a team of their own by using the player id as team id; every
		// other mode shares team 0.
		case "PVP":
			directorToSpawn = directorPVP;
			teamId = playerId;
			break;

		case "Assault":
			directorToSpawn = directorAssault;
			teamId = 0;
			break;

		case "singleAssault":
			directorToSpawn = directorAssault;
			teamId = 0;
			break;

		case "training":
			directorToSpawn = directorTraining;
			teamId = 0;
			break;

		default:
			directorToSpawn = directorPVE;
			teamId = 0;
			break;

		}

		directorToSpawn = Instantiate(directorToSpawn, Vector3.zero, Quaternion.identity);

		// Clients pass activate false from SetServerScene, so their copy of the director is made
		// but DirectorStart is not called.
		if(activate)
			directorToSpawn.GetComponent<Director>().DirectorStart ();

		initialized = true;
	}

	[BRPC]
	public void GetSceneFromServer(){
				
		sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name;
		Debug.Log ("server answer: " + sceneName);
		RPC ("SetServerVersion", NetworkReceivers.Others, networkVersion);
		RPC ("SetServerScene", NetworkReceivers.All, sceneName, playersCount, gameMode);
	}

	[BRPC]
	public void SetServerVersion(string serverVersion){
		
		// Equal strings end here. A server value that is not a number becomes 0 and counts as
		// older. Example: client "12", server "13" stores flag 1 and leaves for the menu; server
		// "11" stores flag 2.
		if (serverVersion == networkVersion)
			return;
				
		int thisVersion = int.Parse (networkVersion);
		int servVersion = 0;
		if (int.TryParse (serverVersion, out servVersion)) {
			servVersion = int.Parse (serverVersion);
		} else {
			servVersion = 0;
		}
		
		if (servVersion > thisVersion) {
			
			Debug.LogError ("My client is depricated. disconnect, load menu and show message.");
			
			PlayerPrefs.SetInt("ClientsVersionsMismatch", 1);
			PlayerPrefs.Save();
			
			Networking.Disconnect ();
			SceneManager.LoadScene("menu");
			
		} 	else if (servVersion < thisVersion) {
			
			Debug.LogError ("Server is depricated. disconnect, load menu and show message.");
			
			PlayerPrefs.SetInt("ClientsVersionsMismatch", 2);
			PlayerPrefs.Save();
			
			Networking.Disconnect ();
			SceneManager.LoadScene("menu");
		}
	}

	[BRPC]
	public void SetServerScene(string scene_name, int pc, string gm){

		mySceneName = SceneManager.GetActiveScene ().name;
		
		Debug.Log ("requested scene name: " + scene_name + " my scene name " + mySceneName);

		if (Networking.PrimarySocket == null)
			return;
		
		// A client on another scene rejoins through Reconnect; on the same scene it takes the
		// count and mode, then builds an inactive director for that mode.
		if (Networking.PrimarySocket.IsServer == false) {

			if (mySceneName != scene_name) {					
				Debug.Log ("I am on another scene. Reconnect...");
				//  START couroutine tu reconnect to this scene (scene_name)
				StartCoroutine (Reconnect(scene_name));
			} else {
				Debug.Log ("I am on the same scene. Set game mode and clear ghosts");
				
				ChangePlayerCountBRPC (pc, gm);
				SpawnDirector (gm, false);
			}

		} else {
			ChangePlayerCountBRPC (pc, gm);
		}
	}

	/// <summary>
	/// Only offline or on the server, the scene saved as Selected_scene is loaded locally; clients
	/// are not sent anywhere here.
	/// </summary>
	public void ChangeServerScene()
	{	
		if (Networking.PrimarySocket == null || Networking.PrimarySocket.IsServer)
		{
			sceneName = PlayerPrefs.GetString("Selected_scene");
			SceneLoader.LoadLevel(sceneName);
		}
	}

	/// <summary>
	/// A null scene falls back to Selected_scene. Only clients are moved; the caller's own scene
	/// does not change.
	/// </summary>
	public void ChangeAllCliensScene(string newScene)
	{	
		if (newScene == null) {
			sceneName = PlayerPrefs.GetString("Selected_scene");
		} else {
			sceneName = newScene;
		}

		if (Networking.PrimarySocket != null)
			if (Networking.PrimarySocket.IsServer)
			{
				foreach (NetworkingPlayer client in Networking.PrimarySocket.Players) {
					Networking.ChangeClientScene(client.PlayerObject.OwningNetWorker, sceneName);
				}
			}
	}

	/// <summary>
	/// Clients are sent to the menu first, and the local load follows.
	/// </summary>
	public void AllExit()
	{	
		ChangeAllCliensScene ("menu");
		SceneLoader.LoadLevel("menu");
	}
	
	/// <summary>
	/// A join only raises the count here; clients learn the new count when GetSceneFromServer
	/// answers them.
	/// </summary>
	private void MyOnPlayerConnected(NetworkingPlayer player)
	{
		if (OwningNetWorker.IsServer)
		{
			playersCount++;
		}
	}
	
	private void MyOnPlayerDisconnected(NetworkingPlayer player)
	{
		if (OwningNetWorker.IsServer)
		{
			// The leaving player's score counter is removed, and the new count goes out buffered,
			// so clients that join later also receive it.
			playersCount--;

			DestroyScoreCounter(player.NetworkId);

			RPC("ChangePlayerCountBRPC", NetworkReceivers.AllBuffered, playersCount, gameMode);
		}
	}
	
	[BRPC]
	public void ChangePlayerCountBRPC( int pc, string gm)
	{
		playersCount = pc;
		if (playerCountText != null)  {
			playerCountText.text = ": " + playersCount.ToString();
		}

		if (ObjectFinder.GetGameModePanelHelper () != null) {
			ObjectFinder.GetGameModePanelHelper().ChangeMode(gm);
		}

		if (gameMode != gm) {
			gameMode = gm;

			PlayerPrefs.SetString ("GameMode", gm);
			PlayerPrefs.Save ();
		}

		ShowScores = gameMode == "PVP"? true:false;

		if (!Networking.PrimarySocket.IsServer) {			
			RPC ("RequestScoreCounterSpawn", NetworkReceivers.Server,playerName, playerRank);			
		}
	}

	private void DestroyScoreCounter(ulong playerId)
	{
		foreach (ScoreCounter sc in ScoreCounter.ScoreCounters) {
			if(sc.playerId == playerId)
				Networking.Destroy(sc);
		}
	}

	/// <summary>
	/// Reads the local level again. The server writes it straight into its own counter, while a
	/// client sends it to the server.
	/// </summary>
	public void RequestScoreCpunterUpdate()
	{
		if (Networking.PrimarySocket == null)
			return;

		playerRank = ExperienceVisualizer.GetLevel();

		if (Networking.PrimarySocket.IsServer) {
			SetScoreCounterRank(OwnerId, playerRank);
		}
		else{
			RPC ("UpdateScoreCointer", NetworkReceivers.Server, MyOwnerId, playerRank);
		}
	}

	[BRPC]
	public void UpdateScoreCointer( ulong _ownerId, int _rank)
	{
		// When the call came through the network, the sender's real id replaces the id it passed,
		// so a client can only change its own counter.
		if (CurrentRPCSender != null)
			_ownerId = CurrentRPCSender.NetworkId;

		// Ranks above the top level are reset to 0; with maxLevel 10, rank 9 is kept and rank 10
		// becomes 0.
		if (_rank > ExperienceVisualizer.maxLevel-1)
			_rank = 0;

		SetScoreCounterRank(_ownerId, _rank);
	}

	private void SetScoreCounterRank( ulong _ownerId, int _rank)
	{
		if (ScoreCounter.ScoreCounters != null) {
			foreach (ScoreCounter sc in ScoreCounter.ScoreCounters) {
				if (sc.playerId == _ownerId) {
					sc.playerRank = _rank;
				}
			}
		}
	}

	[BRPC]
	public void RequestScoreCounterSpawn(string newPlayerName, int newPlayerRank)
	{
		if (newPlayerRank > ExperienceVisualizer.maxLevel-1)
			newPlayerRank = 0;

		// The counter is made for the sender's network id, not for an id sent in the message.
		SpawnScoreCounter( CurrentRPCSender.NetworkId, newPlayerName, newPlayerRank);
	}

	/// <summary>
	/// Waits two frames before spawning the counter.
	/// </summary>
	private IEnumerator SpawnScoreCounterCour( ulong pId, string pName, int pRank) {
			
		yield return null;
		yield return null;
		
		SpawnScoreCounter( pId, pName, pRank);
	}
	
	private void SpawnScoreCounter( ulong playerId, string pName, int pRank)
	{		
		connectedPlayerId = playerId;

		// No counters in the lobby scene, and no second counter for a player id that already has
		// one.
		if (sceneName == "lobby")
			return;			

		if (ScoreCounter.ScoreCounters != null) {
			foreach (ScoreCounter sc in ScoreCounter.ScoreCounters) {
				if(sc.playerId == connectedPlayerId)
					return;
			}
		}
		
		// The counter is spawned buffered so that later joiners receive it. If the socket is not
		// yet connected, the spawn waits for its connected event.
		if( Networking.PrimarySocket.Connected)
			Networking.Instantiate(scoreCounter, Vector3.zero, Quaternion.identity, NetworkReceivers.AllBuffered, (go) => OnScoreCounterCreate( go, playerId, pName, pRank));
		else
			Networking.PrimarySocket.connected += () => {
				Networking.Instantiate(scoreCounter, Vector3.zero, Quaternion.identity, NetworkReceivers.AllBuffered, (go) => OnScoreCounterCreate( go, playerId, pName, pRank));
		};
	}

	private void OnScoreCounterCreate(SimpleNetworkedMonoBehavior newObject, ulong pId, string pName, int pRank)
	{
		myScoreCounter = newObject.GetComponent<ScoreCounter>();

		myScoreCounter.SetScoreCounter(pId, pName, pRank);
	}

	/// <summary>
	/// Always runs locally. Only the server relays it to the others, so a client call reaches no
	/// one else.
	/// </summary>
	public void DisplayNewWawe(float time, int waweNum, int maxWaweNum, bool bossWave)
	{
		DisplayNewWaweRPC (time, waweNum, maxWaweNum, bossWave);

		if(Networking.PrimarySocket != null)
		if (Networking.PrimarySocket.IsServer == true)
			RPC ("DisplayNewWaweRPC", NetworkReceivers.Others, time, waweNum, maxWaweNum, bossWave);
	}

	[BRPC]
	private void DisplayNewWaweRPC(float time, int waweNum, int maxWaweNum, bool bossWave)
	{
		if (OnDisplayNewWawe != null)
			OnDisplayNewWawe (time, waweNum, maxWaweNum, bossWave);

		if (ObjectFinder.GetDirector () != null) {
						ObjectFinder.GetDirector ().SetWaveNum (waweNum);
				}

		// Each new wave clears every pooled object.
		ObjectPool.DestroyAllPooled();
	}

	public void PlayerSpawn(int i)
	{
		StartCoroutine(Spawncooldown());
	}

	public void PlayerSpawn()
	{
		StartCoroutine(Spawncooldown());
	}

	/// <summary>
	/// Removes the previous networked player first. A set playerModel is one-based: playerModel 3
	/// spawns models[2]. Otherwise the saved choice is used, with 6 as the default.
	/// </summary>
	private IEnumerator Spawncooldown()
	{
		if (networkAgent != null)
			Networking.Destroy (networkAgent);



		if (playerModel > 0) {
			activeModel = playerModel-1;
				}			
		else {
			activeModel = PlayerPrefs.GetInt (ArmoryManager.playerKey, 6);
		}
		
		// PVP picks a random object tagged Respawn. Assault modes use the assault spawn point when
		// the scene has one, and everything else uses the PVE point.
		if (gameMode == "PVP" && respawnPositions.Length > 0) {
			
			spawnPosTransform = respawnPositions[Random.Range(0,respawnPositions.Length)].transform;
			} else {
			
			if ((gameMode == "Assault" || gameMode == "singleAssault") && playerSpawnPosAssault != null)
				spawnPosTransform = playerSpawnPosAssault.transform;
			else
				spawnPosTransform = playerSpawnPosPVE.transform;
		}

		if (Networking.PrimarySocket != null) {

			// Spawned buffered for late joiners; OnPlayerCreate finishes the setup. Without a
			// connection the spawn waits for the socket's connected event.
			if( Networking.PrimarySocket.Connected)
				Networking.Instantiate(models[activeModel], spawnPosTransform.position, spawnPosTransform.rotation, NetworkReceivers.AllBuffered, OnPlayerCreate);
			else 
				Networking.PrimarySocket.connected += () => {
					Networking.Instantiate(models[activeModel], spawnPosTransform.position, spawnPosTransform.rotation, NetworkReceivers.AllBuffered, OnPlayerCreate);
				};
		
		} else {	
			// The offline copy gets the same setup as OnPlayerCreate. Here the Ai is also turned
			// off outside demo, and the agent is marked as not a player.
			ownerPlayer = Instantiate(models[activeModel], spawnPosTransform.position, spawnPosTransform.rotation);
			Ai ai = ownerPlayer.GetComponent<Ai>();

			if(ai != null)
				ai.enabled = demo;
			
				ownerPlayerController = ownerPlayer.GetComponent<PlayerController>();

				if(ownerPlayerController != null)
					ownerPlayerController.enabled = !demo;

				if (OnPlayerSpawnedCam != null) {
					OnPlayerSpawnedCam (ownerPlayer.transform, OwnerId);
				}

				networkAgent = ownerPlayer.GetComponent<NetworkAgent> ();

				if (networkAgent != null) {
					SetCharacter (networkAgent);
					networkAgent.isPlayer = false;
					networkAgent.SetMyMaterial ();
				}


				ownerPlayer.name = "Player_" + OwnerId;
		}
		
		
		yield return null;
	}

	/// <summary>
	/// Ai is only switched on in demo; outside demo it keeps the state the prefab has. The
	/// controller is enabled only outside demo.
	/// </summary>
	private void OnPlayerCreate(SimpleNetworkedMonoBehavior newObject)
	{
		ownerPlayer = newObject.gameObject;
			
			newObject.transform.name = "Player_" + OwnerId;

			ai = newObject.GetComponent<Ai> ();

			if (demo && ai != null)
				ai.enabled = true;

				ownerPlayerController = newObject.GetComponent<PlayerController>();

			if (ownerPlayerController != null)
					ownerPlayerController.enabled = !demo;

				if (OnPlayerSpawnedCam != null) {
					OnPlayerSpawnedCam (ownerPlayer.transform, OwnerId);
				}

				networkAgent = newObject.GetComponent<NetworkAgent> ();

				if (networkAgent != null) {
					SetCharacter(networkAgent);
					networkAgent.SetMyMaterial ();
				}
	}

	/// <summary>
	/// The lobby and the single-player modes pass (0, 0). PVE and Assault pass the owner id and 0.
	/// PVP and any unknown mode pass the owner id twice, which mirrors the team rule in
	/// SpawnDirector.
	/// </summary>
	private void SetCharacter(NetworkAgent na)
	{
		if (lobby) {
			na.SetCharacter (0, 0);
			return;
		}

		switch (gameMode) {

		case "singe":
			na.SetCharacter (0, 0);
			break;

		case "singleAssault":
			na.SetCharacter (0, 0);
			break;

		case "PVE":
			na.SetCharacter (na.OwnerId, 0);
			break;

		case "PVP":
			na.SetCharacter (na.OwnerId, na.OwnerId);
			break;

		case "Assault":
			na.SetCharacter (na.OwnerId, 0);
			break;

		default:
			na.SetCharacter (na.OwnerId, na.OwnerId);
			break;
		}
	}

	private void FindComponents()
	{
		// Starts at 1 to count this machine; the server changes it on each join and leave.
		playersCount = 1;
		playerName = PlayerPrefs.GetString ("PlayerName");
		playerRank = ExperienceVisualizer.GetLevel ();
		sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name;
		
		// An unset name becomes "Player".
		if (playerName == null || playerName == string.Empty) {
			playerName = "Player";
		}

		if (sceneName == "menu") {
			demo = true;
		} else {
			demo = false;		
		}

		GameObject pcText = GameObject.Find("PlayerCountText");

		if (pcText != null) {
			playerCountText = pcText.GetComponent<Text>();
		}


		respawnPositions = GameObject.FindGameObjectsWithTag("Respawn");
		
		playerSpawnPosPVE = GameObject.Find("PlayerSpawnPosPVE");		
		playerSpawnPosAssault = GameObject.Find("PlayerSpawnPosAssault");	

		sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		
		startGameButton = GameObject.FindObjectOfType<StartGameButton> ();	

		if (startGameButton != null) {
			LocalisationManager.Initialise (startGameButton.gameObject);
		}
		
		// The saved mode is used first. The menu scene forces demo, and a non-empty forcedGameMode
		// overrides both.
		gameMode = PlayerPrefs.GetString("GameMode");

		if (sceneName == "menu") {
			gameMode = "demo";				
		}

		if (sceneName == "lobby") {
			lobby = true;
		} else {
			lobby = false;
		}

		if(!string.IsNullOrEmpty(forcedGameMode))
			gameMode = forcedGameMode;

		if (ObjectFinder.GetGameModePanelHelper () != null) {
			ObjectFinder.GetGameModePanelHelper().ChangeMode(gameMode);
		}

		ShowScores = gameMode == "PVP"? true:false;

		// Lets the model selection UI respawn the player; OnDestroy removes the handler.
		ButtonsListener.PlayerModelChangeEvent += PlayerSpawn;
	}

	void OnDisable()
	{

		if (Networking.PrimarySocket != null)
		if (Networking.PrimarySocket.IsServer)
		{
			Networking.PrimarySocket.playerConnected -= MyOnPlayerConnected;
			Networking.PrimarySocket.playerDisconnected -= MyOnPlayerDisconnected;
		}
		StopAllCoroutines();
	}

	void OnDestroy()
	{
		ButtonsListener.PlayerModelChangeEvent -= PlayerSpawn;
	}

	/// <summary>
	/// On quit, clients are sent to the menu before this machine disconnects.
	/// </summary>
	protected override void OnApplicationQuit()
	{
		base.OnApplicationQuit();
		ChangeAllCliensScene("menu");
		Networking.Disconnect();
	}
}
