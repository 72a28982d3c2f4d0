/// <summary>
/// Decides from GameProgress which levels and environments are open. Levels open in metadata
/// order: the first level, any completed level and the one after a completed level are playable.
/// The first level of a purchasable run of levels is playable too, so the player can reach its
/// purchase gate (PurchaseUtil.LoadGateOrLevel) without finishing the levels before it.
/// </summary>
public static class LevelUtility
{
	public static bool CheckLevelPlayable(string levelName)
	{
		int i = LevelManager.IndexOf(levelName);
		if (i < 0)
			return false;
		if (i == 0 || IsCompleted(levelName))
			return true;
		LevelDetails level = LevelMetadatas.Instance.levels[i];
		LevelDetails previous = LevelMetadatas.Instance.levels[i - 1];
		return IsCompleted(previous.name) || (!string.IsNullOrEmpty(level.purchase) && level.purchase != previous.purchase);
	}

	/// <summary>
	/// An environment is open when its first level is playable; one without levels never is.
	/// </summary>
	public static bool CheckEnvironmentUnlocked(LevelEnvironment environment)
	{
		foreach (LevelDetails level in LevelMetadatas.Instance.levels)
			if (level.environment == environment)
				return CheckLevelPlayable(level.name);
		return false;
	}

	/// <summary>
	/// The fraction of the environment's levels completed, 0 to 1.
	/// </summary>
	public static float CalculateEnvironmentProgress(LevelEnvironment environment)
	{
		int count = 0;
		int completed = 0;
		foreach (LevelDetails level in LevelMetadatas.Instance.levels)
		{
			if (level.environment == environment)
			{
				count++;
				if (IsCompleted(level.name))
					completed++;
			}
		}
		return count == 0 ? 0f : (float)completed / count;
	}

	static bool IsCompleted(string levelName)
	{
		return GameProgress.instance.ContainsLevel(levelName) && GameProgress.instance[levelName].completed;
	}
}
