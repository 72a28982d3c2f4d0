using System;
using UnityEngine;
using Xunit;
using static LevelJobTests;

// Enemy faults seen in use: the goo's hold on a player who leaves it while it cools down, and the wheel
// bot's turn and death, played through the start.
public class EnemyFaultTests
{
	Runner r;

	// Enters the level, runs and hops onto the ledge (18..22) from x.
	void OntoTheLedge(string level, float x)
	{
		r = Enter(level);
		r.Do("key d");
		Until(() => X >= x);
		r.Do("key w");
	}

	// Frames to step (numbers) and keys pressed for one frame ("a"), held ("+w") or let go ("-w").
	static void Keys(params object[] plan)
	{
		foreach (object p in plan)
		{
			string k = p as string;
			if (k == null)
			{
				EngineHost.Step((int)p);
				continue;
			}
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), k.TrimStart('+', '-'), true);
			EngineHost.SetKey(key, k[0] != '-');
			EngineHost.Step(1);
			if (k[0] != '+' && k[0] != '-')
				EngineHost.SetKey(key, false);
		}
	}

	// A jump that lands in the goo's reach past its body: it strikes behind the player, who leaves it
	// while it cools down.
	[Fact]
	public void PlayerWhoLeavesTheGooWhileItCoolsDownRunsOnAtFullSpeed()
	{
		OntoTheLedge("2-2", 16);
		GooTypeAIBase goo = GameObject.Find("Goo").GetComponent<GooTypeAIBase>();
		Until(() => X >= 24.6f);
		Keys("+w", 25, "-w");
		Until(() => goo.status == GooTypeAIBase.Status.Cooldown, 200);
		Until(() => X > 32, 200);
		float x = X;
		EngineHost.Step(60);
		Assert.True(X > x + 3, "ran from " + x + " to " + X);
		Assert.Equal(GooTypeAIBase.Status.Sitting, goo.status);
		Assert.Equal(2, Hero.Health);
	}

	[Fact]
	public void WheelBotDyingAgainstTheLedgeHurtsNoPlayerWhoRunsIntoIt()
	{
		OntoTheLedge("2-13", 16);
		WheelBotBase bot = GameObject.Find("Wheel Bot").GetComponent<WheelBotBase>();
		Until(() => bot.status == WheelBotBase.Status.Chasing);
		Keys("a", 20, "d");   // back along the ledge while the bot rolls in, then on again
		Until(() => bot.status == WheelBotBase.Status.Death, 60);
		Until(() => X > 22, 60);   // through the place where it dies
		Assert.Equal(2, Hero.Health);
	}

	// Up from the ledge, turned back, two flaps, an air attack over the bot's sight and a third flap: the
	// player drops into its sight just left of it, too far ahead for its leap.
	[Fact]
	public void WheelBotSeeingAPlayerDropCloseByRollsTowardHim()
	{
		OntoTheLedge("2-13", 14.4f);
		WheelBotBase bot = GameObject.Find("Wheel Bot").GetComponent<WheelBotBase>();
		Until(() => Hero.OnGround());
		Keys("+w", 9, "a", 27, "-w", "w", 3, "d", 12, "w", 17, "x", 28, "w");
		Until(() => bot.status != WheelBotBase.Status.Sitting, 100);
		Assert.True(X < 26 && X > 23, "seen at " + X);
		Assert.Equal(WheelBotBase.Status.Chasing, bot.status);
		EngineHost.Step(20);
		Assert.True(bot.transform.position.x < 25.8f, "bot at " + bot.transform.position.x);
	}
}
