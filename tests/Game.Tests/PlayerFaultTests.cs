using System.Linq;
using UnityEngine;
using Xunit;
using static LevelJobTests;

// Player, platform HUD, pause, camera and sound faults seen in use, played through the start.
public class PlayerFaultTests
{
	static T Find<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

	// One frame with the key down, then one with it up.
	static void Tap(KeyCode key)
	{
		EngineHost.SetKey(key, true);
		EngineHost.Step(1);
		EngineHost.SetKey(key, false);
		EngineHost.Step(1);
	}

	[Fact]
	public void HurtPlayerBlinksAtTheSetRate()
	{
		Runner r = Enter("1-2");
		RunTo(r, 32);
		Assert.False(Hero.Vulnerable);
		PlatformPlayerAnimations looks = Player.GetComponent<PlatformPlayerAnimations>();
		int shown = 0;
		for (int i = 0; i < 30; i++, EngineHost.Step(1))
			if (looks.Visible) shown++;
		// shown for blinkOnDuration (two frames), hidden for blinkOffDuration (one frame)
		Assert.InRange(shown, 18, 22);
	}

	// At one heart the dying loop plays; the pause button pauses it by touch, and play brings both back.
	[Fact]
	public void PauseButtonAtOneHeartHoldsTheDyingLoopAndComesBackOnPlay()
	{
		Runner r = Enter("1-2");
		RunTo(r, 32);
		Assert.Equal(1, Hero.Health);
		AudioSource dying = Hero.GetComponents<AudioSource>().Single(a => a.clip == Hero.GetComponent<PlayerSounds>().dying);
		Assert.True(dying.isPlaying);
		Assert.Contains("\"pause.png\"", r.Do("screen"));
		r.Do("tap pause_play_background.png");
		Assert.Equal(0, Time.timeScale);
		Assert.False(dying.isPlaying);
		r.Do("tap pause_play_background.png");
		Assert.True(Time.timeScale > 0);
		Assert.True(dying.isPlaying);
		Assert.Contains("\"pause.png\"", r.Do("screen"));
	}

	[Fact]
	public void SidewaysSwipeInTheAirAttacksThatWay()
	{
		Runner r = Enter("1-8");
		r.Do("key d");
		r.Do("hold w");
		EngineHost.Step(10);
		Assert.True(Hero.InAir());
		Tap(KeyCode.D);
		Assert.Equal(PlayerStatus.Attacking, Hero.Status);
		Assert.Equal(PlayerDirection.Right, Hero.Facing);
		r.Do("release w");
	}

	// A cutscene that only glances at the player and hands back at once, met in mid-air.
	[Fact]
	public void CutsceneEndingBeforeThePlayerLandsLeavesThePlayerFreeToRun()
	{
		Runner r = Enter("2-4");
		CamCutscene cut = Find<CamCutscene>();
		cut.baseSettings.returnSetting = CamCutscene.ReturnSettings.Disabled;
		cut.cutsceneTargets = new[] { new CamCutscene.CutsceneTarget { target = Player, proximityCheck = 5, waitTime = 0 } };
		Tap(KeyCode.D);
		Until(() => X >= 1.2f);
		EngineHost.SetKey(KeyCode.W, true);
		Until(() => cut == null || cut.status != CamCutscene.Status.Done, 60);
		Assert.True(Hero.InAir());
		Until(() => cut == null, 60);
		Assert.True(Hero.InAir(), "the cutscene ends before the player lands");
		EngineHost.SetKey(KeyCode.W, false);
		Until(() => Hero.OnGround(), 120);
		r.Do("key d");
		float x = X;
		EngineHost.Step(60);
		Assert.True(X > x + 2, "runs on after landing: " + x + " to " + X);
	}

	// 1-9's lock zone holds the camera at x 30 through 24..36; the zoom zone at 32..40 is of average priority.
	static Vector2 CameraAt35(CamObjectBase.CamPriority lockPriority)
	{
		Runner r = Enter("1-9");
		GameObject.Find("Camera Lock").GetComponent<CamLockZone>().camPriority = lockPriority;
		RunTo(r, 35);
		return new Vector2(Camera.main.transform.position.x, OT.view.zoom);
	}

	[Fact]
	public void ZoomZoneWaitsInsideAHighLockZoneAndOutranksALowOne()
	{
		Vector2 high = CameraAt35(CamObjectBase.CamPriority.High);
		Assert.Equal(30, high.x, 0);
		Assert.Equal(0, high.y, 2);
		Until(() => X >= 38.5f);
		Assert.True(OT.view.zoom < -0.3f, "zooms out past the lock zone: " + OT.view.zoom);
		Vector2 low = CameraAt35(CamObjectBase.CamPriority.Low);
		Assert.True(low.x > 31, "the low lock gives way: " + low.x);
		Assert.True(low.y < -0.3f, "zooms out inside the low lock zone: " + low.y);
	}
}
