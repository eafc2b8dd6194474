/// <summary>
/// Reads the levels' data that ships in Resources.
/// </summary>
public static class GameDataContainer
{
	const string pathLevelsPVEStatsContainer = "LevelsPVEStatsCollection";

	/// <summary>
	/// Levels are listed in rising order; a level missing from the list takes the nearest one
	/// below it.
	/// </summary>
	public static SceneStats GetSceneStats(int levelNum)
	{
		SceneStats sceneStats = null;
		foreach (SceneStats stats in LevelsPVEStatsContainer.Load(pathLevelsPVEStatsContainer).LevelsPVEStatsList)
		{
			if (stats.Lindex <= levelNum)
			{
				sceneStats = stats;
			}
		}
		return sceneStats;
	}
}
