using UnityEngine;
using static SceneKit;
using static LevelScenes;

// The platform levels' terrain and objects (../shared/level-content.md), placed by level.
public static class TerrainPieces
{
	public static void Place(LevelDetails d)
	{
	}
}
