using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BeardedManStudios.Network;

/// <summary>
/// On every character root: its player and team, the state its copies share, and the start and
/// end of its life. It registers the character when it is set up (or, for one nobody sets up, a
/// frame after it is enabled, with the inspector's ids) and ends it on death. Offline it is always
/// in local control.
/// </summary>
public class NetworkAgent : NetworkedMonoBehavior
{
	public ulong playerId = 999;
	public ulong teamId = 999;
	public bool isPlayer;

	// 1000 means no override: the AI then sides with the character's own team.
	ulong teamIdAi = 1000;
	bool registered;
	CharacterStats characterStats;
	ForceFieldSimple forceFieldSimple;

	public ulong PlayerId { get { return playerId; } }
	public ulong TeamId { get { return teamId; } }
	public ulong TeamIdAi
	{
		get { return teamIdAi == 1000 ? teamId : teamIdAi; }
		set { teamIdAi = value; }
	}

	public bool LocalGame { get { return Networking.PrimarySocket == null; } }
	public bool LocalControl { get { return LocalGame || OwnerId == Networking.PrimarySocket.Me.NetworkId; } }

	public float CurrentHealth { get; set; }
	public int MaterialId { get; private set; }
	public int ActiveVeaponNum { get { return GetComponent<WeaponManager>().ActiveWeaponNum; } }
	public Quaternion BattlePlatformRotation { get; set; }
	public Quaternion WeaponPlatformRotation { get; set; }
	public float LinearMovingSpeed { get; set; }
	public ForceFieldNetworked ForceFieldNetworked { get; set; }
	public ForceFieldSimple ForceFieldSimple { set { forceFieldSimple = value; } }
	// A character comes with its shield up until the copy that controls it says otherwise.
	public float ForceFieldScale { get; set; } = 1f;

	void Awake()
	{
		characterStats = GetComponent<CharacterStats>();
	}

	void OnEnable()
	{
		registered = false;
		StartCoroutine(RegisterCor());
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	IEnumerator RegisterCor()
	{
		yield return null;
		if (!registered)
		{
			Register();
		}
	}

	public void SetCharacter(ulong _playerId, ulong _teamId)
	{
		if (LocalGame)
		{
			SetCharacterRPC(_playerId, _teamId);
		}
		else
		{
			RPC("SetCharacterRPC", NetworkReceivers.AllBuffered, _playerId, _teamId);
		}
	}

	[BRPC]
	void SetCharacterRPC(ulong _playerId, ulong _teamId)
	{
		playerId = _playerId;
		teamId = _teamId;
		teamIdAi = 1000;
		Register();
	}

	/// <summary>
	/// A pooled character comes back with the health it died with, so it is made whole again.
	/// </summary>
	void Register()
	{
		registered = true;
		characterStats.SetSearhableCharacter();
		characterStats.SetAlive(1f);
	}

	public void SetMyMaterial()
	{
		int materialId = PlayerPrefs.GetInt(ArmoryManager.matSetKey, 0);
		if (LocalGame)
		{
			SetMaterial(materialId);
		}
		else
		{
			RPC("SetMaterial", NetworkReceivers.AllBuffered, materialId);
		}
	}

	[BRPC]
	void SetMaterial(int materialId)
	{
		MaterialId = materialId;
		MaterialManager materialManager = GetComponent<MaterialManager>();
		if (materialManager != null)
		{
			materialManager.SetDefaultMaterial(materialId);
		}
	}

	[BRPC]
	public void TurnOnForceField()
	{
		characterStats.TurnOnForceField();
	}

	/// <summary>
	/// Every copy shows the death; the controlling one drops the bonuses and removes the character,
	/// back to its pool when it came from one.
	/// </summary>
	public void Destroy(ulong killerId)
	{
		if (LocalGame)
		{
			DestroyRPC(killerId);
		}
		else
		{
			RPC("DestroyRPC", NetworkReceivers.All, killerId);
		}
	}

	[BRPC]
	void DestroyRPC(ulong killerId)
	{
		characterStats.CharacterDeath();

		if (!LocalControl)
		{
			return;
		}

		DropBonuses();

		if (LocalGame)
		{
			gameObject.Recycle();
		}
		else
		{
			Networking.Destroy(this);
		}
	}

	/// <summary>
	/// The drop list comes from the BonusSpawner on the character's wreck prefab.
	/// </summary>
	void DropBonuses()
	{
		GameObject deadBody = characterStats.getDeadBodyPrefab();
		if (deadBody == null || deadBody.GetComponent<BonusSpawner>() == null)
		{
			return;
		}

		List<GameObject> bonusPack = deadBody.GetComponent<BonusSpawner>().GetBonusPack();
		if (bonusPack == null)
		{
			return;
		}

		foreach (GameObject bonus in bonusPack)
		{
			if (LocalGame)
			{
				Instantiate(bonus, transform.position, Quaternion.identity);
			}
			else
			{
				Networking.Instantiate(bonus, transform.position, Quaternion.identity, NetworkReceivers.All, null);
			}
		}
	}

	/// <summary>
	/// Spawns a companion of this character's player and team from the prefab of that name.
	/// </summary>
	public void ClientSpawn(string prefabName, bool protector, Vector3 position, Quaternion rotation)
	{
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		if (LocalGame)
		{
			SetCompanion(prefab.Spawn(position, rotation), protector);
		}
		else
		{
			Networking.Instantiate(prefab, position, rotation, NetworkReceivers.AllBuffered, (companion) => SetCompanion(companion.gameObject, protector));
		}
	}

	void SetCompanion(GameObject companion, bool protector)
	{
		companion.GetComponent<Ai>().Protector = protector;
		companion.GetComponent<NetworkAgent>().SetCharacter(playerId, teamId);
	}
}
