using System;
using UnityEngine;
using Xunit;
using static LevelJobTests;

// Terrain pieces in the levels the start builds, played through the start as a player would.
public class TerrainPieceTests
{
	Runner r;

	// Enters the level as the level select does, runs and jumps the ledge, and runs on until x.
	void RunTo(string level, float x)
	{
		r = Enter(level);
		LevelJobTests.RunTo(r, x);
	}

	[Fact]
	public void BreakableWallStopsTheRunnerAndGivesWayToAnAttack()
	{
		RunTo("2-6", 24);
		Until(() => Hero.Status == PlayerStatus.Idle);
		Assert.InRange(X, 24.5f, 25.5f);
		r.Do("hold d");
		Assert.Equal(PlayerStatus.Attacking, Hero.Status);
		r.Do("release d");
		Until(() => GameObject.Find("Breakable Wall") == null, 60);
		Until(() => X > 28, 120);
	}

	[Fact]
	public void PegCatchesAWallHopperWhoHangsFromItsTopAndHopsOn()
	{
		RunTo("2-12", 24);
		r.Do("key w");
		Until(() => Hero.Status == PlayerStatus.Hanging, 60);
		Assert.Equal(27, X, 2);
		Assert.Equal(2.8f, Hero.BoundingBox.Top, 2);
		EngineHost.Step(60);
		Assert.Equal(PlayerStatus.Hanging, Hero.Status);
		r.Do("key d");
		Until(() => X > 29 && Hero.OnGround(), 120);
	}
}
