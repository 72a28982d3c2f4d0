/*
 * Each test starts a fresh run through LevelJobTests' Enter and taps the right key once to start
 * the player running. It then steps frames with Until until the hero's health, an enemy's status
 * or a spawned object shows the encounter. It checks where along x the encounter happened and what
 * was left behind.
 */
using System;
using UnityEngine;
using Xunit;
using static LevelJobTests;

// The enemies and hazards the start places in the platform levels, met as a player runs the level.
public class EnemyPieceTests
{
	Runner r;

	void Play(string level)
	{
		r = Enter(level);
		r.Do("key d");
	}

	[Fact]
	public void TrashCanHurtsThePlayerWhoThenKillsItWithAnAttack()
	{
		Play("2-1");
		// Until asserts its condition after at most 8000 frames, so a run that never takes the hit
		// fails here instead of stepping forever.
		Until(() => Hero.Health == 1);
		Assert.InRange(X, 11, 12.5f);
		// With the hero beside the can, this second tap of the side key is the attack that must
		// remove the can without costing another heart.
		r.Do("key d");
		EngineHost.Step(30);
		Assert.Null(GameObject.Find("Trash Can"));
		Assert.Equal(1, Hero.Health);
	}

	[Fact]
	public void DarkFlowerShakesAsThePlayerNearsThenStrikes()
	{
		Play("1-7");
		DarkFlowerScript flower = GameObject.Find("Dark Flower").GetComponent<DarkFlowerScript>();
		// Waits for the first change from Sitting, so the assert on the next line proves that
		// shaking comes before any attack.
		Until(() => flower.status != LandMineAIBase.Status.Sitting);
		Assert.Equal(LandMineAIBase.Status.Shaking, flower.status);
		Assert.InRange(X, 6, 8);
		Until(() => flower.status == LandMineAIBase.Status.Attacking);
		Until(() => Hero.Health == 1, 60);
		Assert.InRange(X, 10.5f, 12.5f);
	}

	[Fact]
	public void BoulderFallsWhenThePlayerReachesItsTriggerAndHitsHim()
	{
		Play("4-3");
		Until(() => X >= 5.3f);
		r.Do("key w");   // over the cactus
		Until(() => X >= 13);
		r.Do("key d");   // through the cactus stack
		Until(() => X >= 16);
		r.Do("key w");   // onto the ledge
		// The boulder is a spawned clone, so its absence right after the hop proves it appears
		// only once the trigger is reached.
		Assert.Null(GameObject.Find("Falling Boulder(Clone)"));
		Until(() => GameObject.Find("Falling Boulder(Clone)") != null);
		Transform boulder = GameObject.Find("Falling Boulder(Clone)").transform;
		float y = boulder.position.y;
		EngineHost.Step(20);
		// Twenty frames must drop the boulder more than one unit below where it was first found,
		// showing it falls.
		Assert.True(boulder.position.y < y - 1);
		Until(() => Hero.Health == 1, 120);
		Assert.Null(GameObject.Find("Falling Boulder(Clone)"));
	}
}
