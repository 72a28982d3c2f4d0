using System;
using UnityEngine;
using Xunit;
using static LevelJobTests;

// Faults of the babies and the creatures they meet in the platform levels, played through the start.
public class AnimalFaultTests
{
	Runner r;

	AnimalBase Baby { get { return GameObject.FindWithTag("Animal").GetComponent<AnimalBase>(); } }

	// Enters the level, runs over the ledge and the goo, and breaks the baby's cage at 38.
	void FreeTheBaby(string level)
	{
		r = Enter(level);
		r.Do("key d");
		Until(() => X >= 16);
		r.Do("key w");
		Until(() => X >= 27.5f);
		r.Do("key d");
		Until(() => X >= 36);
		r.Do("key d");
		Assert.Equal(AnimalStatus.Fly, Baby.status);
	}

	[Fact]
	public void BabyKeepsAtTheSideOfAPlayerRunningLeft()
	{
		FreeTheBaby("1-2");
		Until(() => X >= 41);
		r.Do("key a");
		AnimalBase baby = Baby;
		Until(() => baby.moveStatus == AnimalMovement.Following && Math.Abs(baby.transform.position.x - X) < 1, 300);
		for (int i = 0; i < 40; i++)
		{
			EngineHost.Step(1);
			Assert.True(Math.Abs(baby.transform.position.x - X) < 1, "baby at " + baby.transform.position.x + ", player at " + X);
		}
	}

	[Fact]
	public void BatGoatGoesOnAfterThePlayerBreaksTheBushItCharged()
	{
		FreeTheBaby("1-6");
		Until(() => Baby.status == AnimalStatus.Attacking, 300);
		Until(() => X >= 41.5f);
		r.Do("key d");
		Assert.Null(GameObject.Find("Bush"));
		int exceptions = EngineHost.ExceptionCount;
		EngineHost.Step(180);  // the goat's cooldown ends
		Assert.Equal(exceptions, EngineHost.ExceptionCount);
	}

	[Fact]
	public void OwlPulledByTheDarknessTakesItsHeadAlong()
	{
		r = Enter("1-11");
		r.Do("key d");
		Transform owl = GameObject.Find("Owl").transform;
		Assert.NotNull(GameObject.Find("Head"));
		Until(() => owl.position.x < 5);
		EngineHost.Step(1);
		Assert.Null(GameObject.Find("Head"));
	}

	[Fact]
	public void ArmadilloFacingRightStandsUnturned()
	{
		r = Enter("4-1");
		Transform sprite = GameObject.Find("Armadillo at -3").GetComponentInChildren<Animator>().transform;
		Assert.Equal(Quaternion.identity, sprite.rotation);
	}
}
