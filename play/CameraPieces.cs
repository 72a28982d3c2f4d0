using UnityEngine;
using static SceneKit;
using static LevelScenes;

// The platform levels' camera, screen and sound pieces (../shared/level-content.md), placed by level.
public static class CameraPieces
{
	public static void Place(LevelDetails d)
	{
	}
}
