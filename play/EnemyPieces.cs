using UnityEngine;
using static SceneKit;
using static LevelScenes;

// The platform levels' enemies and hazards (../shared/level-content.md), placed by level.
public static class EnemyPieces
{
	public static void Place(LevelDetails d)
	{
	}
}
