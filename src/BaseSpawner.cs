/*
 * Spawns waves of AI actors for this object's player and team, sized by a power budget. Awake
 * reads the scene's stats to set the start power, start tier and reinforcement interval. OnEnable
 * waits three seconds and copies the player and team ids from this object's NetworkAgent. On a
 * server, or with no socket, it then starts the wave loop, a game clock for team id 777 and
 * optional health regeneration. Each wave picks a prefab tier from this object's health fraction
 * and spawns actors over the respawn points in turn until the budget runs out, tagging each one
 * with these ids.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;
using BeardedManStudios.Network;

public class BaseSpawner : MonoBehaviour {

	public Transform[] respawnPositions;
	public bool randomActorType;
	public bool regenerate;
	public int forcedLevelNum;
	public float startReinforcementsCooldownTime = 35f;
	public float cooldownTime = 1f;
	public float powerRiseCoeff = 1.2f;
	public GameObject[] actorPrefabs;
	public GameObject[] actorPrefabsTier1;
	public GameObject[] actorPrefabsTier2;
	public GameObject[] actorPrefabsTier3;
	public GameObject[] actorPrefabsTier4;
	public GameObject[] actorPrefabsTier5;
	int currentPower;
	int spawnedPower;
	int startPower = 10;
	int currentTier;
	int startTier = 1;
	int playersCount;
	float regenRate;
	GameObject actorPrefab;
	NetworkAgent myNetworkAgent;
	CharacterStats characterStats;
	ulong playerId = 999;
	ulong teamId = 999;
	GameObject spawnedObject;
	int previousTier;
	int currentActorInListNum;
	int spawnPosCount;
	int currentSpawnPosNum;
	int actorPower;
	int myLevNum;
	float gameTime;
	WaitForSeconds startWait = new WaitForSeconds(3f);
	WaitForSeconds reinforcementsWait;
	WaitForSeconds cooldownWait;
	NetworkAgent na;
	Ai ai;

	const string pathLevelsPVEStatsContainer = "LevelsPVEStatsCollection";

	void Awake ()
	{
		FindElements ();
	}

	void OnEnable ()
	{
		StartCoroutine (StartActorsSpawn ());
	}

	IEnumerator StartActorsSpawn ()
	{
		yield return startWait;

		playerId = myNetworkAgent.PlayerId;
		teamId = myNetworkAgent.TeamId;

		// Tank wars
		if(teamId == 777)
		{
			// Float division, so start tier 1 passes exactly 1 and start tier 3 passes 1.2.
			characterStats.SetAlive(1f + (startTier - 1) / 10f);
		}

		// In a networked game, clients start none of these loops; only the server or a game with
		// no socket spawns.
		if(Networking.PrimarySocket == null || Networking.PrimarySocket != null && Networking.PrimarySocket.IsServer)
		{
			StartCoroutine (ReinforcementsCor ());

			// Tank wars
			if(teamId == 777)
			{
				StartCoroutine(GameTimer());
			}

			if(regenerate)
			{
				StartCoroutine(RegenCor());
			}
		}
	}

	IEnumerator RegenCor ()
	{
		while(true)
		{
			yield return cooldownWait;
			playersCount = ScoreCounter.playersCount;
			if(playersCount > 1)
			{
				// Example: 3 players at start tier 2 give 4, which becomes 0.004 after the clamp
				// and division. A single player at tier 2 gives 1.5, or 0.0015, applied every
				// cooldownTime seconds.
				regenRate = (playersCount - 1) + startTier;
			}
			else
			{
				regenRate = startTier * 0.75f;
			}
			regenRate = Mathf.Clamp(regenRate, 0, 5) / 1000;
			characterStats.RegenHealth(regenRate);
		}
	}

	IEnumerator GameTimer ()
	{
		while(true)
		{
			gameTime += Time.deltaTime;
			yield return null;
		}
	}

	IEnumerator ReinforcementsCor ()
	{
		while(true)
		{
			StartCoroutine (ActorsSpawn ());
			yield return reinforcementsWait;
		}
	}

	IEnumerator ActorsSpawn ()
	{
		GetActorsTier ();
		// Advances to the next prefab; past the end it jumps to a random index rather than
		// wrapping to zero.
		currentActorInListNum++;
		if (currentActorInListNum > actorPrefabs.Length - 1) {
			currentActorInListNum = Random.Range (0, actorPrefabs.Length);
		}

		// Example: budget 10, actor power 3, nothing on the field: spawns bring the total to 3, 6
		// and 9, then 12 would exceed 10 and the wave ends.
		spawnedPower = 0;
		actorPower = actorPrefabs [currentActorInListNum].GetComponent<CharacterStats> ().power;

		while (true) {
			if (randomActorType) {
				currentActorInListNum = Random.Range (0, actorPrefabs.Length);
				actorPower = actorPrefabs [currentActorInListNum].GetComponent<CharacterStats> ().power;
			}

			// Check all power on battle + spawning actor;
			if (SearchableCharacter.CountSearchableCharactersPower (playerId, false) + actorPower > currentPower) {
				// Ends the wave once actors already alive for this player plus this one would pass
				// the budget, so waves only top up.
				yield break;
			}

			// Stop on actors number;
			if (spawnedPower + actorPower > currentPower) {
				yield break;
			}

			SpawnActor (actorPrefabs [currentActorInListNum], respawnPositions [currentSpawnPosNum]);

			spawnedPower += actorPower;

			currentSpawnPosNum++;
			if (currentSpawnPosNum >= respawnPositions.Length) {
				currentSpawnPosNum = 0;
			}

			yield return cooldownWait;
		}
	}

	void GetActorsTier ()
	{
		//Tank wars
		float hpNumPerc = characterStats.currentHealth / characterStats.maxHealth;

		previousTier = currentTier;
		// Loads the list for the tier chosen by the previous call, so actorPrefabs is filled even
		// when the tier does not change.
		actorPrefabs = GetActorsColletion(currentTier);

		// Example with start tier 2 and start power 10: above 60% health the tier is 2; from 30%
		// to 60% it is 3 with power 12; at or below 30% it is 5. For team 777, after 300 s a
		// healthy spawner acts like the middle band, and after 600 s it always gets tier 5 with
		// power 60.
		if(hpNumPerc > 0.6f)
		{
			currentTier = startTier;
			if(teamId == 777 && gameTime > 300)
			{
				currentTier = startTier + 1;
				currentTier = (currentTier > 4) ? 4 : currentTier; 
				currentPower = (int)(startPower * powerRiseCoeff);
			}
		}
		else if(hpNumPerc > 0.3f)
		{
			currentTier = startTier + 1;
			currentTier = (currentTier > 4) ? 4 : currentTier; 
			currentPower = (int)(startPower * powerRiseCoeff);
		}
		else
		{
			currentTier = 5;
			if(teamId == 777)
			{
				currentPower = (startTier + 1) * 15;
			}
		}

		if(teamId == 777 && gameTime > 600)
		{
			currentTier = 5;
			currentPower = (startTier + 2) * 15;
		}

		if(currentTier != previousTier)
		{
			previousTier = currentTier;
			actorPrefabs = GetActorsColletion(currentTier);
			// A tier change picks a random starting prefab; ActorsSpawn increments it before use
			// and re-randomises if that runs past the end.
			currentActorInListNum = Random.Range (0, actorPrefabs.Length);
		}
	}

	/// <summary>
	/// Any tier outside 1–5, such as 0, falls back to the tier 1 list.
	/// </summary>
	GameObject[] GetActorsColletion (int tier)
	{
		switch (tier) 
		{
		case 1:
			return actorPrefabsTier1;
		case 2:
			return actorPrefabsTier2;
		case 3:
			return actorPrefabsTier3;
		case 4:
			return actorPrefabsTier4;
		case 5:
			return actorPrefabsTier5;
		}

		return actorPrefabsTier1;
	}

	public void SpawnActor(GameObject actorPrefab, Transform spawnPosTransform)
	{
		// Local game
		if(Networking.PrimarySocket == null)
		{
			spawnedObject = actorPrefab.Spawn (spawnPosTransform.position, spawnPosTransform.rotation);
			na = spawnedObject.GetComponent<NetworkAgent>();
			if(na != null)
			{
				na.SetCharacter (playerId, teamId);
			}

			return;
		}

		// Multiplayer game
		if(NetworkingManager.Socket.IsServer)
		{
			// Reached only on the server; a client does nothing here. When connected, the actor is
			// created at once and buffered for all receivers.
			if(Networking.PrimarySocket.Connected)
			{
				Networking.Instantiate(
					actorPrefab, 
					spawnPosTransform.position, 
					spawnPosTransform.rotation, 
					NetworkReceivers.AllBuffered, 
					OnActorCreate
					);
			}
			else
			{
				// When not yet connected, the spawn is deferred to the socket's connected event,
				// capturing this prefab and spawn point.
				Networking.PrimarySocket.connected += () => {
					Networking.Instantiate(
						actorPrefab, 
						spawnPosTransform.position, 
						spawnPosTransform.rotation, 
						NetworkReceivers.AllBuffered, 
						OnActorCreate
						);
				};
			}
		}
	}

	private void OnActorCreate(SimpleNetworkedMonoBehavior spawnedObject)
	{
		na = spawnedObject.GetComponent<NetworkAgent>();
		if(na != null)
		{
			na.SetCharacter (playerId, teamId);
		}
	}

	void FindElements ()
	{
		myNetworkAgent = GetComponent<NetworkAgent> ();
		cooldownWait = new WaitForSeconds(cooldownTime);
		characterStats = GetComponent<CharacterStats> ();

		previousTier = 0;

		if(forcedLevelNum == 0)
		{
			// Takes the first run of digits in the scene name, so "Level12" gives 12; with no
			// digits, myLevNum stays 0.
			Match match = Regex.Match(SceneManager.GetActiveScene().name, @"(\d+)");
			if (match.Success)
			{
				myLevNum = int.Parse(match.Groups[1].Value);
			}
		}
		else
		{
			myLevNum = forcedLevelNum;
		}

		#region ITEM UPDATE
		SceneStats currentSceneStats = GameDataContainer.GetSceneStats(myLevNum);
		startPower = currentSceneStats.StartEnemyPower;
		currentPower = startPower;
		startTier = currentSceneStats.StartEnemyTier;
		currentTier = startTier;
		#endregion ITEM UPDATE

		// Each start tier above 1 shortens the interval by 2.5 s: tier 3 with the default 35 gives
		// 30 s.
		float reinforceTime = startReinforcementsCooldownTime - 2.5f * (startTier - 1);
		reinforcementsWait = new WaitForSeconds(reinforceTime);
	}

	void OnDisable()
	{
		StopAllCoroutines ();
	}
}
