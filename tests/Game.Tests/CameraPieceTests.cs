using UnityEngine;
using Xunit;
using static LevelJobTests;

// The level's camera pieces played through the start as a player meets them.
public class CameraPieceTests
{
	static float CameraX { get { return Camera.main.transform.position.x; } }

	[Fact]
	public void LockZoneHoldsTheCameraWhileThePlayerRunsThroughIt()
	{
		Runner r = Enter("1-9");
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
