using System.Collections;
using UnityEngine;

/// <summary>
/// Runs the match of one game mode: spawns the local player, announces the waves through
/// PlayerSpawner, switches the motherball spawners on for each wave and counts the respawns left.
/// After the last wave the match is won.
/// </summary>
public class Director : MonoBehaviour
{
	public delegate void SpownEvent();
	public static event SpownEvent OnStartSpown;
	public static event SpownEvent OnStopSpown;

	public int respawnCount = 3;
	public int maxWaveNum;
	public int bossWaveEvery;
	public float waveAnnounceTime = 3f;
	public float waveTime = 60f;
	public float wavePauseTime = 10f;

	int waveNum;
	bool playerSpawned;

	public int RespawnCount { get { return respawnCount; } }

	void OnEnable()
	{
		PlayerSpawner.OnPlayerSpawnedCam += PlayerSpawned;
	}

	void OnDisable()
	{
		PlayerSpawner.OnPlayerSpawnedCam -= PlayerSpawned;
		StopAllCoroutines();
	}

	/// <summary>
	/// In the menu's demo the spawner spawns the player itself.
	/// </summary>
	public void DirectorStart()
	{
		if (!ObjectFinder.GetDemoMode())
		{
			ObjectFinder.GetPlayerSpawner().PlayerSpawn();
		}
		if (maxWaveNum > 0)
		{
			StartCoroutine(WavesCor());
		}
	}

	public void SetWaveNum(int num)
	{
		waveNum = num;
	}

	/// <summary>
	/// Every spawn after the first uses up one respawn.
	/// </summary>
	void PlayerSpawned(Transform player, ulong ownerId)
	{
		if (playerSpawned)
		{
			respawnCount--;
		}
		playerSpawned = true;
	}

	/// <summary>
	/// The announcement sets waveNum back through SetWaveNum, as it does on every client.
	/// </summary>
	IEnumerator WavesCor()
	{
		while (waveNum < maxWaveNum)
		{
			ObjectFinder.GetPlayerSpawner().DisplayNewWawe(waveAnnounceTime, waveNum + 1, maxWaveNum, bossWaveEvery > 0 && (waveNum + 1) % bossWaveEvery == 0);
			yield return new WaitForSeconds(waveAnnounceTime);

			if (OnStartSpown != null)
			{
				OnStartSpown();
			}
			yield return new WaitForSeconds(waveTime);

			if (OnStopSpown != null)
			{
				OnStopSpown();
			}
			yield return new WaitForSeconds(wavePauseTime);
		}

		ObjectFinder.GetGameManager().GameOver(true);
	}
}
