using UnityEngine;
using static SceneKit;
using static LevelScenes;

// The platform levels' hidden items, animals, tutorials, intro and helpers (../shared/level-content.md), placed by level.
public static class AnimalPieces
{
	public static void Place(LevelDetails d)
	{
	}
}
