using UnityEngine;

/// <summary>
/// What targeting, healing and the spawners' budgets read about a character. CharacterStats adds
/// it and keeps it in CharacterStats.searhableCharacters.
/// </summary>
public class SearchableCharacter : MonoBehaviour
{
	public Transform scTransform;
	public ulong scTeamId;
	public ulong scPlayerId;
	public int scActorId;
	public int scPower;
	public bool scIsPlayer;
	public bool scIsBase;
	public CharacterStats csCharacterStats;

	public bool IsInvisible { get; set; }

	public void SetSearchableCharacter(Transform _transform, int _power, int _actorId, ulong _teamId, ulong _playerId, bool _isPlayer, bool _isBase, bool _isBoss, CharacterStats _characterStats)
	{
		scTransform = _transform;
		scPower = _power;
		scActorId = _actorId;
		scTeamId = _teamId;
		scPlayerId = _playerId;
		scIsPlayer = _isPlayer;
		scIsBase = _isBase;
		csCharacterStats = _characterStats;
	}

	/// <summary>
	/// Counts what the player or base owns in play; without withOwners the players and bases
	/// themselves are left out.
	/// </summary>
	public static int CountSearchableCharacters(ulong playerId, bool withOwners)
	{
		int count = 0;
		foreach (SearchableCharacter sc in CharacterStats.searhableCharacters)
		{
			if (sc.scPlayerId == playerId && (withOwners || !sc.scIsPlayer && !sc.scIsBase))
			{
				count++;
			}
		}
		return count;
	}

	public static int CountSearchableCharactersPower(ulong playerId, bool withOwners)
	{
		int power = 0;
		foreach (SearchableCharacter sc in CharacterStats.searhableCharacters)
		{
			if (sc.scPlayerId == playerId && (withOwners || !sc.scIsPlayer && !sc.scIsBase))
			{
				power += sc.scPower;
			}
		}
		return power;
	}
}
