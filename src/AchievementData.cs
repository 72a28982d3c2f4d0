/*
 * Game code raises the public static counters, and each call to CheckAchievements tests all five
 * against fixed goals, so an achievement appears only after a check runs, not at the moment its
 * counter crosses the goal.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Counts feats during play; CheckAchievements reports each achievement once its count is reached.
/// </summary>
public static class AchievementData
{
	public static int DestroyedBushCount;
	public static int DestroyedCactiCount;
	public static int DestroyedRobotCount;
	public static int DestroyedTrashCount;
	public static int KilledEnemyCount;

	static readonly HashSet<string> achieved = new HashSet<string>();

	public static bool IsAchieved(string name)
	{
		return achieved.Contains(name);
	}

	public static void CheckAchievements()
	{
		Check("Bush Whacker", DestroyedBushCount, 50);
		Check("Cactus Crusher", DestroyedCactiCount, 50);
		Check("Robot Wrecker", DestroyedRobotCount, 10);
		Check("Trash Talker", DestroyedTrashCount, 25);
		Check("Darkness Fighter", KilledEnemyCount, 100);
	}

	static void Check(string name, int count, int goal)
	{
		// HashSet.Add returns false for a name already held, so with DestroyedBushCount at 50 the
		// first check logs "Bush Whacker" and every later check stays silent.
		if (count >= goal && achieved.Add(name))
		{
			Debug.Log("Achievement: " + name);
		}
	}
}
