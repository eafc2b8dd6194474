using System.Collections.Generic;
using UnityEngine;
using BeardedManStudios.Network;

/// <summary>
/// One per player of a network game, spawned by the server: the player's id, name and rank, set on
/// every copy by a buffered RPC. The static list holds the live counters; offline there are none
/// and the game counts one player.
/// </summary>
public class ScoreCounter : SimpleNetworkedMonoBehavior
{
	public delegate void RankChange(ulong playerId, int rank);
	public static event RankChange OnRankChange;

	public static List<ScoreCounter> ScoreCounters = new List<ScoreCounter>();

	public static int playersCount { get { return ScoreCounters.Count > 1 ? ScoreCounters.Count : 1; } }

	public ulong playerId;
	public string playerName;

	private int rank;

	public int playerRank
	{
		get { return rank; }
		set { SetScoreCounter(playerId, playerName, value); }
	}

	void Awake()
	{
		ScoreCounters.Add(this);
	}

	void OnDestroy()
	{
		ScoreCounters.Remove(this);
	}

	public void SetScoreCounter(ulong id, string pName, int pRank)
	{
		RPC("SetScoreCounterRPC", NetworkReceivers.AllBuffered, id, pName, pRank);
	}

	[BRPC]
	void SetScoreCounterRPC(ulong id, string pName, int pRank)
	{
		playerId = id;
		playerName = pName;
		rank = pRank;

		if (OnRankChange != null)
			OnRankChange(playerId, rank);
	}

	/// <summary>
	/// Null and 0 for a player without a counter.
	/// </summary>
	public static string GetMyName(ulong id)
	{
		foreach (ScoreCounter sc in ScoreCounters) {
			if (sc.playerId == id)
				return sc.playerName;
		}
		return null;
	}

	public static int GetMyRank(ulong id)
	{
		foreach (ScoreCounter sc in ScoreCounters) {
			if (sc.playerId == id)
				return sc.playerRank;
		}
		return 0;
	}
}
