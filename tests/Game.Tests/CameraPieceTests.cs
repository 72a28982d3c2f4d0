using System;
using UnityEngine;
using Xunit;

// The level's camera pieces played through the start as a player meets them.
public class CameraPieceTests
{
	static float X { get { return GameObject.FindWithTag("Player").transform.position.x; } }
	static float CameraX { get { return Camera.main.transform.position.x; } }

	static void Until(Func<bool> done, int frames = 1000)
	{
		for (int i = 0; i < frames && !done(); i++) EngineHost.Step(1);
		Assert.True(done());
	}

	[Fact]
	public void LockZoneHoldsTheCameraWhileThePlayerRunsThroughIt()
	{
		Runner r = new Runner("--data", LaunchTests.NewData());
		LevelManager.LoadLevel(LevelManager.IndexOf("1-9"));
		EngineHost.Step(30);
		r.Do("key d");
		Until(() => X >= 16);
		r.Do("key w");
		Until(() => X >= 31);
		Assert.Equal(30, CameraX, 0);
		Until(() => X >= 35.5f);
		Assert.Equal(30, CameraX, 0);
		Until(() => X >= 42);
		Assert.True(CameraX > 40, "the camera follows again past the zone: " + CameraX);
	}
}
