using UnityEngine;
using UnityEngine.UI;
using BeardedManStudios.Network;

/// <summary>
/// The level's UIManager. It shows the match's screens as the match goes (the HUD, the respawn
/// screen while respawns are left, game over or mission complete), keeps the battle score that
/// becomes the reward, and passes the characters' events on to the HUD: screen flash, crystals
/// and the wave number.
/// </summary>
public class GameManager : UIManager
{
	public ScreenFlash screenFlash;
	public Text waveNumText;
	public GameObject orbitalSupportButton;
	public int unlockBonus;

	bool win;
	bool gameOver;
	int battleScore;
	int reward;

	public bool Win { get { return win; } }
	public int UnlockBonus { get { return unlockBonus; } }

	void Awake()
	{
		FindComponents();
	}

	void OnEnable()
	{
		PlayerSpawner.OnPlayerSpawnedCam += PlayerSpawned;
		PlayerSpawner.OnDisplayNewWawe += DisplayNewWawe;
		CharacterStats.OnPlayerDestroyed += PlayerDestroyed;
		CharacterStats.OnBaseDestroyed += BaseDestroyed;
		CharacterStats.OnUpdateBattleState += UpdateBattleState;
		CharacterStats.OnGetCrystals += CrystalsManager.ChangeCrystalsCount;
		CharacterStats.screenFlash += screenFlash.VisualiseFlash;
	}

	void OnDisable()
	{
		PlayerSpawner.OnPlayerSpawnedCam -= PlayerSpawned;
		PlayerSpawner.OnDisplayNewWawe -= DisplayNewWawe;
		CharacterStats.OnPlayerDestroyed -= PlayerDestroyed;
		CharacterStats.OnBaseDestroyed -= BaseDestroyed;
		CharacterStats.OnUpdateBattleState -= UpdateBattleState;
		CharacterStats.OnGetCrystals -= CrystalsManager.ChangeCrystalsCount;
		CharacterStats.screenFlash -= screenFlash.VisualiseFlash;
	}

	void Start()
	{
		ChangeMode(UIScreen.UIScreenType.GameUI);
	}

	public void ShowOrbitalSupportButton(bool show)
	{
		if (orbitalSupportButton != null)
		{
			orbitalSupportButton.SetActive(show);
		}
	}

	/// <summary>
	/// The first end of the match counts. A win with an unlock bonus pays it and shows mission
	/// complete first; its button leads on to game over.
	/// </summary>
	public void GameOver(bool _win)
	{
		if (gameOver)
		{
			return;
		}
		gameOver = true;
		win = _win;

		if (win && unlockBonus > 0)
		{
			CrystalsManager.ChangeCrystalsCount(unlockBonus);
			ChangeMode(UIScreen.UIScreenType.GameMissionCompleteUI);
		}
		else
		{
			ChangeMode(UIScreen.UIScreenType.GameOverUI);
		}
	}

	/// <summary>
	/// A win earns the whole battle score as experience, a loss half of it.
	/// </summary>
	public void GameOverHandler(bool _win)
	{
		reward = _win ? battleScore : battleScore / 2;
		CrystalsManager.ChangeExperienceCount(reward);
	}

	public int GetReward()
	{
		return reward;
	}

	/// <summary>
	/// Only an offline game or the host can restart the level.
	/// </summary>
	public bool GetRestartButtonStatus()
	{
		return Networking.PrimarySocket == null || Networking.PrimarySocket.IsServer;
	}

	void PlayerSpawned(Transform player, ulong ownerId)
	{
		ChangeMode(UIScreen.UIScreenType.GameUI);
	}

	void PlayerDestroyed()
	{
		Director director = ObjectFinder.GetDirector();
		if (director != null && director.RespawnCount > 0)
		{
			ChangeMode(UIScreen.UIScreenType.GameRespawnUI);
		}
		else
		{
			GameOver(false);
		}
	}

	void BaseDestroyed(ulong baseTeamId)
	{
		GameOver(baseTeamId != PlayerSpawner.TeamId);
	}

	/// <summary>
	/// Units of other teams add to the score when they leave play.
	/// </summary>
	void UpdateBattleState(ulong teamId, int score)
	{
		if (teamId != PlayerSpawner.TeamId)
		{
			battleScore += score;
		}
	}

	void DisplayNewWawe(float time, int waweNum, int maxWaweNum, bool bossWave)
	{
		if (waveNumText != null)
		{
			waveNumText.text = waweNum + "/" + maxWaweNum;
		}
	}

	protected override void FindComponents()
	{
		base.FindComponents();
		clickSource = GetComponent<AudioSource>();
	}
}
