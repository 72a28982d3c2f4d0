using UnityEngine;
using static SceneKit;
using static LevelScenes;

// The platform levels' hidden items, animals, tutorials, intro and helpers (../shared/level-content.md), placed by level.
public static class AnimalPieces
{
	public static void Place(LevelDetails d)
	{
		if (d.hidden == LevelHidden.Heart || d.hidden == LevelHidden.Collection)
			Box(Make("Hidden " + d.hiddenItemName, null, new Vector3(20, 4.2f, 0), null, 0, typeof(OTSprite), typeof(HiddenItem)), 0.6f, 0.6f, true)
				.GetComponent<HiddenItem>().level = d;
		Baby(GameObject.Find("Baby"), BabyBookName(d.name));
		switch (d.name)
		{
			case "1-1":
				Box(Make("Intro", null, new Vector3(10, 1, 0), null, 0, typeof(IntroScene)), 1, 4, true);
				break;
			case "1-3": case "3-1":
				Scenery(d.name == "1-3" ? 10 : 50);
				break;
			case "1-7":
				BushAt(43);
				break;
			case "2-2":
				// the first level that teaches going left: the mirrored swipe from x 24 until the player turns
				GameObject left = Make("Swipe Left Tutorial", typeof(SwipeLeftTutorial), typeof(SwipeDetector));
				Set(left.GetComponent<SwipeLeftTutorial>(), "toolkit", Make("Swipe Left Tutorial UI", typeof(UIToolkit)).GetComponent<UIToolkit>());
				Box(Make("Start", left.transform, new Vector3(24, 1, 0), null, 0, typeof(StartTutorial)), 1, 4, true);
				break;
		}
	}

	// What each kind of baby does besides following: the dark baby's tongue takes orbs, the fat cat rolls after
	// big orbs, the bat goat charges at enemies and the robo rex shoots them (a bush ahead to charge or shoot).
	static void Baby(GameObject baby, string kind)
	{
		switch (kind)
		{
			case "DarkBaby":
				Set(Get<LizardFlyOrbCollectCustom>(baby), "willGetSmallOrbs", true, "willGetBigOrbs", true);
				Box(Child(baby.transform.FindChild("Sprite").gameObject, "Tongue", typeof(LizardFlyTongue)), 1, 0.2f, true).center = new Vector3(-0.5f, 0, 0);
				baby.GetComponentInChildren<LizardFlyTongue>().stretchSpeed = 12;
				break;
			case "FatCat":
				baby.GetComponent<AnimalBase>().settings.rotation = New<AnimalSettings.RotationSettings>("maxRotation", 10f, "minRotationSpeed", 0.1f, "maxRotationSpeed", 360f);
				Set(Get<AnimalOrbCollect>(baby), "willGetBigOrbs", true, "destroyDarkOrbs", true, "hasCollectAnimation", true);
				break;
			case "BatGoat":
				Get<AnimalEnemyAttack>(baby).hasAttackAnimation = true;
				BushAt(43);
				break;
			case "RoboRex":
				GameObject shot = Make("Rex Shot", typeof(OTSprite));
				Ball(Child(shot, "Shot", typeof(Rigidbody), typeof(AnimalProjectile)), 0.3f);
				Get<AnimalEnemyAttack>(baby).projectilePrefab = Prefab(shot);
				BushAt(43);
				break;
		}
	}

	// A bush (an enemy the baby's shot or the player's attack breaks, flinging its sprite) whose child detects the
	// player's attack.
	static void BushAt(float x)
	{
		GameObject bush = Make("Bush", null, new Vector3(x, 0.5f, 0), "Enemy", 0, typeof(AudioSource), typeof(Bush));
		Sounds<PlatformSound>(bush, "Break");
		Box(bush, 1, 1, true);
		Child(bush, "Sprite", typeof(OTSprite));
		Child(bush, "Leaves", typeof(ParticleSystem));
		Box(Child(bush, "Attack Detector", typeof(PlayerAttackDetector)), 1.6f, 1, true);
	}

	// Background life along the run: a blinking critter, a swaying plant, a sprite woken from passive, the
	// level's animation manager.
	static void Scenery(float x)
	{
		GameObject g = Make("Scenery", null, new Vector3(x, 2, 2), null, 0, typeof(AnimationManager), typeof(ChangeSortingLayer));
		GameObject critter = Make("Blinking Critter", g.transform, new Vector3(0, 1, 0), null, 0, typeof(OTAnimatingSprite));
		OTContainer frames = Get<OTContainer>(critter);
		critter.GetComponent<OTAnimatingSprite>().animation = Get<OTAnimation>(critter);
		critter.GetComponent<OTAnimation>().framesets = new[] { New<OTAnimationFrameset>("name", "Blink", "container", frames) };
		Set(Get<RandomAnimator>(critter), "animName", "Blink", "playOnStart", true);
		GameObject plant = Make("Swaying Plant", g.transform, new Vector3(2, 0, 0), null, 0, typeof(Animation), typeof(AnimationSpeed));
		plant.GetComponent<Animation>().clip = Resources.Load<AnimationClip>("Sway");
		plant.GetComponent<Animation>().clip.wrapMode = WrapMode.Loop;
		plant.GetComponent<Animation>().Play();   // the engine plays an Animation's clip when the scene starts
		plant.GetComponent<AnimationSpeed>().speed = 0.5f;
		GameObject glow = Make("Glow", g.transform, new Vector3(4, 1, 0), null, 0, typeof(OTSprite), typeof(UpdatingSprite));
		glow.GetComponent<OTSprite>().passive = true;
	}
}

// A level's hidden heart or souvenir: touching it collects it into the progress, so the win saves it and a loss
// or quitting reverts it, as for orbs.
public class HiddenItem : MonoBehaviour
{
	public LevelDetails level;

	void OnTriggerEnter(Collider other)
	{
		if (!other.CompareTag("Player"))
			return;
		if (level.hidden == LevelHidden.Heart)
			GameProgress.instance.CollectHeart(level.hiddenItemName);
		else
			GameProgress.instance.AddCollectedItem(level.hiddenItemName);
		Destroy(gameObject);
	}
}
