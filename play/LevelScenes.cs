using System;
using System.Linq;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneKit;

// The level scenes of the start: one builder per LevelMetadatas level, chosen by its type, and "InfiniteSpace".
// Each makes only the objects the level scripts look up, with the inspector values they need and blank art.
public static class LevelScenes
{
	internal const float Deep = 10;        // z extent of every collider, so overlaps in the x-y plane never miss on z
	internal const int PlayerLayer = 8, PlatformLayer = 9, DarknessLayer = 14, Scrolling = 10;

	// The order platform levels teach abilities in: the n-th platform level grants the first n - 1.
	static readonly CollectibleAbility[] teaching = {
		CollectibleAbility.Attack, CollectibleAbility.BigFlap, CollectibleAbility.Duck, CollectibleAbility.Flutter,
		CollectibleAbility.Dive, CollectibleAbility.ClimbAttack, CollectibleAbility.AttackInAir, CollectibleAbility.WallHop,
		CollectibleAbility.CeilingClimb, CollectibleAbility.Glide, CollectibleAbility.Flap, CollectibleAbility.GoLeft };

	public static void Register()
	{
		int platforms = 0;
		bool firstSpace = true;
		foreach (LevelDetails level in LevelMetadatas.Instance.levels)
		{
			LevelDetails d = level;
			Action build;
			switch (d.type)
			{
				case LevelType.Platform:
					int n = platforms++;
					build = () => BuildPlatform(d, n);
					break;
				case LevelType.Fall:
					build = () => BuildFalling(d);
					break;
				case LevelType.Space:
					bool first = firstSpace;
					firstSpace = false;
					build = () => BuildSpace(d, first);
					break;
				default:
					build = () => BuildCutscene(d);
					break;
			}
			EngineHost.RegisterScene(d.name, build);
		}
		EngineHost.RegisterScene("InfiniteSpace", () => BuildSpace(null, false));
	}

	// Platform: ground, a ledge, orbs, a goo enemy, the baby (caged once attacks are taught), a climbable wall,
	// the darkness behind the player and the pedestal at the end.
	static void BuildPlatform(LevelDetails d, int index)
	{
		CollectibleAbility[] grants = teaching.Take(Math.Min(index, teaching.Length)).ToArray();
		Common(typeof(PlatformMusic));

		GameObject follow = Make("CamFollow", null, new Vector3(0, 1, 0), "CamFollow", 0, typeof(CamGeneralSettings));
		Cam(follow.transform, false, typeof(DesaturateEffect), typeof(BlurEffect));
		follow.GetComponent<CamGeneralSettings>().camFocus = Make("CamFocus", null, new Vector3(0, 1, 0), null, 0, typeof(CamFocus)).transform;

		GameObject level = Make("Level", null, Vector3.zero, "Level", 0, typeof(AudioSource));
		Sounds<GenericSoundScript>(level, "ButtonClick,ButtonPress,Swipe,Saved");
		PlatformMenu menu = Get<PlatformMenu>(level);  // first, so its Start shows a temporary heart the level's Start adds
		Set(Get<PlatformLevel>(level), "purchaseBabies", new[] { "HelperBaby", "DragonBaby" }.Select(id => New<PlatformLevel.PurchaseBaby>("id", id, "prefab", Follower(id))).ToArray(),
			"purchaseBabySkins", new[] { "AltBabySkin1", "AltBabySkin2", "AltBabySkin3" }.Select(id => New<PlatformLevel.PurchaseBabySkin>("id", id, "animation", Anim(id), "collectSound", Clip(id))).ToArray());
		Transform canvas = Make("Canvas").transform;
		menu.deathScreen = EndScreenOf<EndScreen>(canvas, "Death Screen", false);
		PlatformWinScreen win = EndScreenOf<PlatformWinScreen>(canvas, "Win Screen", true);
		win.orbsIcon = Icon(win, "Orbs", -100);
		win.babyIcon = Icon(win, "Baby", 0);
		win.heartsIcon = Icon(win, "Hearts", 100);
		menu.winScreen = win;
		PauseScreenOf(menu);

		GameObject player = Make("Player", null, new Vector3(0, 0.5f, -1), "Player", PlayerLayer, typeof(Rigidbody), typeof(AudioSource), typeof(PlatformPlayer),
			typeof(PlayerControls), typeof(PlayerMovement), typeof(RunControl), typeof(TurnControl), typeof(FallFasterControl),
			typeof(PlayerParticles), typeof(PlatformPlayerAnimations));
		Box(player, 0.6f, 1, true);
		Set(player.GetComponent<PlayerSounds>(), "attack", Clip("Attack"), "death", Clip("Death"), "dying", Clip("Dying"), "jump", Clip("Jump"),
			"climbJump", Clip("Jump"), "flutter", Clip("Fly"), "hurt", Clip("Hurt"), "hurt2", Clip("Hurt"), "landing", Clip("Land"),
			"wallLanding", Clip("Land"), "sliding", Clip("Run"), "climbing", Clip("Climb"), "swiping", Clip("Swipe"), "cooldown", Clip("Cooldown"));
		AnimSprite(player);
		Box(Child(player, "PlatformDetector", typeof(PlatformDetectorHelper)), 6, 6, true);
		Proto<TrailParticle>("PlayerTrail");
		Proto<PoofParticle>("PlayerPoof");
		Proto<AttackBurstParticle>("PlayerAttackBurst");
		GameObject bigPoof = Make("PlayerBigPoof", typeof(ParticleSystem), typeof(BigPoofParticle));
		bigPoof.GetComponent<ParticleSystem>().duration = 1;
		OT.RegisterPrototype(bigPoof);

		Slab("Ground", -30, 64, -1, 0, "Platform");
		Slab("Ledge", 18, 22, 0, 0.8f, "Platform");
		Slab("Wall", 46, 47, 0, 3, "ClimbablePlatform");
		Slab("End Wall", 62, 63, 0, 12, "Platform");

		int i = 0;
		foreach (float x in new[] { 4f, 6, 8, 20, 34, 40 })
			OrbAt("Orb " + ++i, x, x == 20 ? 1.3f : 0.5f, Orb.OrbType.Small, 1);
		foreach (float x in new[] { 12f, 26, 52 })
			OrbAt("Big Orb " + ++i, x, 1.2f, Orb.OrbType.Big, 5);

		GameObject goo = Make("Goo", null, new Vector3(30, 0.5f, 0), null, 0, typeof(AudioSource));
		Sounds<PlatformSound>(goo, "Shaking,Attack,Death");
		Get<GooTypeAIBase>(goo);
		Box(goo, 2.6f, 1.5f, true);
		Box(Child(goo, "Sprite", typeof(GooTypeAISprite)), 1, 1, true);

		GameObject baby = Make("Baby", null, new Vector3(38, 0.5f, 0), "Animal", 0, typeof(AudioSource), typeof(AnimalSkinCheck));
		Sounds<PlatformSound>(baby, "Saved,Cry,Death,Fly");
		Box(baby, 0.6f, 0.6f, true);
		AnimalBase animal = (AnimalBase)Add(baby, BabyBookName(d.name) == "FatCat" ? typeof(FatCatCustom) : typeof(AnimalBase));
		animal.babyBookName = BabyBookName(d.name);
		AnimSprite(baby);
		Child(baby, "Detector", typeof(AnimalDetector)).GetComponent<SphereCollider>().isTrigger = true;
		GameObject ring = Make("Cry Ring", typeof(BabyRing));
		Child(ring, "Sprite", typeof(OTSprite));
		Get<AnimalSitting>(baby).CryRingPrefab = Prefab(ring);
		if (grants.Contains(CollectibleAbility.Attack))
		{
			GameObject cage = Make("Cage", null, new Vector3(38, 0.6f, 0), null, 0, typeof(Breakable));
			Box(cage, 1.2f, 1.2f, true);
			Set(cage.GetComponent<Breakable>(), "BreakPrefab", Prefab(Make("Cage Break", typeof(OTAnimatingSprite))), "BreakSound", Clip("Break"));
			animal.Cage = cage;
		}

		GameObject dark = Make("TheDarkness", null, new Vector3(-12, 5, 0), "TheDarkness", DarknessLayer, typeof(TheDarkness));
		Box(dark, 4, 20, true).center = new Vector3(-2, 0, 0);
		TheDarkness darkness = dark.GetComponent<TheDarkness>();
		darkness.speed = 2.5f;
		darkness.flash = Child(dark, "Flash", typeof(OTSprite)).GetComponent<OTSprite>();
		darkness.flash.visible = false;

		GameObject pedestal = Make("Pedestal", null, new Vector3(56, 1, 0), null, 0, typeof(UIToolkit), typeof(PedestalSlideshow), typeof(LevelGoal));
		Box(pedestal, 1, 2, true);
		PedestalSlideshow.SetSlides slides;
		if (!Enum.TryParse(d.hiddenItemName, out slides) && !Enum.TryParse(d.environment.ToString(), out slides))
			slides = PedestalSlideshow.SetSlides.Desert;
		pedestal.GetComponent<PedestalSlideshow>().currentSlides = slides;
		pedestal.GetComponent<LevelGoal>().slideshow = d.hidden == LevelHidden.Transmission;

		if (grants.Length > 0)
			Make("Abilities", typeof(GrantAbilities)).GetComponent<GrantAbilities>().abilities = grants;
		AnimalPieces.Place(d);
		CameraPieces.Place(d);
		EnemyPieces.Place(d);
		TerrainPieces.Place(d);
		if (index > 1)
			return;
		// first play: the second level's run swipe when idle for 5 s (the first runs in by its intro), the first's hop
		// swipe from x 14 until over the ledge
		// each tutorial has its own toolkit: a tutorial on a completed level destroys its toolkit's object
		if (index == 1)
		{
			Make("Run Tutorial", typeof(StartRunningTutorial)).GetComponent<StartRunningTutorial>().toolkit = Make("Run Tutorial UI", typeof(UIToolkit)).GetComponent<UIToolkit>();
			return;
		}
		GameObject hop = Make("Hop Tutorial", typeof(TutorialAnimationController));
		Set(hop.GetComponent<TutorialAnimationController>(), "toolkit", Make("Hop Tutorial UI", typeof(UIToolkit)).GetComponent<UIToolkit>(), "frames", new[] { "SwipeUp1.png", "SwipeUp2.png", "SwipeUp3.png", "SwipeUp4.png" });
		Box(Make("Start", hop.transform, new Vector3(14, 1, 0), null, 0, typeof(StartTutorial)), 1, 4, true);
		Box(Make("End", hop.transform, new Vector3(21, 3, 0), null, 0, typeof(EndTutorial)), 2, 6, true);
	}

	// Falling: the portal at the centre, the player circling it 200 units out, junk and pickups flying outward.
	static void BuildFalling(LevelDetails d)
	{
		Common(typeof(MusicHandler));
		GameObject portal = Make("Portal", typeof(OTSprite));
		OTContainer frames = Make("Falling Frames", typeof(OTContainer)).GetComponent<OTContainer>();

		GameObject player = Make("Player", null, new Vector3(0, -200, 0), "Player", PlayerLayer, typeof(Rigidbody), typeof(AudioSource), typeof(FallPlayerControls));
		Box(player, 40, 40, true);
		FallPlayer fall = player.GetComponent<FallPlayer>();
		fall.portal = portal.transform;
		fall.sprite = AnimSprite(player);
		Ball(Child(player, "Forcefield", typeof(OTSprite), typeof(FallingForcefield)), 50);
		// the camera halfway out, turning about the portal with the player so the player stays below it
		Cam(Make("Camera Target", null, new Vector3(0, -100, 0), null, 0, typeof(FallingCameraTarget)).transform, true, typeof(DesaturateEffect), typeof(BlurEffect));

		GameObject level = Make("Level", null, Vector3.zero, "Level", 0, typeof(AudioSource));
		Sounds<GenericSoundScript>(level, "ButtonClick,ButtonPress");
		FallingLevel fl = Get<FallingLevel>(level);
		FallingGUI gui = Get<FallingGUI>(level);
		PortalTutorials tutorials = Get<PortalTutorials>(level);
		Transform canvas = Make("Canvas").transform;
		gui.deathScreen = EndScreenOf<EndScreen>(canvas, "Death Screen", false);
		FallingWinScreen win = EndScreenOf<FallingWinScreen>(canvas, "Win Screen", true);
		win.firstStar = Icon(win, "Gold Star", -100);
		win.secondStar = Icon(win, "Green Star", 0);
		win.thirdStar = Icon(win, "Blue Star", 100);
		gui.winScreen = win;
		PauseScreenOf(gui);

		GameObject spawners = Make("Spawners", typeof(FallingSpawnController));
		FallingSpawnController junk = spawners.GetComponent<FallingSpawnController>();
		for (int i = 0; i < 8; i++)
			Make("Spawner " + i, spawners.transform, Vector3.zero, null, 0, typeof(BreakawayGameplaySpawner)).transform.localEulerAngles = new Vector3(0, 0, -45 * i);
		GameObject obstacle = Faller("Junk", "Obstacle", frames, "Hit", typeof(FallingObstacle));
		obstacle.GetComponent<FallingObstacle>().hitSpriteName = "junk_hit.png";
		GameObject goo = Faller("Goo Junk", "Obstacle", frames, "Hit", typeof(FallingObstacle));
		Add(goo, typeof(FallingGooObstacle));
		junk.spawnDatas = new[] { New<BreakawayGameplaySpawnController.SpawnData>("name", "Junk", "prefab", Prefab(obstacle), "chance", 3f),
			New<BreakawayGameplaySpawnController.SpawnData>("name", "Goo", "prefab", Prefab(goo)) };
		junk.distanceBetweenCollisionAreas = 50;
		if (d.environment == LevelEnvironment.Moon)
			BreakingJunk(spawners.transform, frames);
		GameObject pickups = Make("Pickups", spawners.transform, Vector3.zero, null, 0, typeof(Spawner), typeof(FallingSpawnerController));
		Spawner spawner = pickups.GetComponent<Spawner>();
		spawner.randomRotation = true;
		spawner.objects = new[] {
			New<Spawner.PrefabInfo>("name", "Forcefield", "chance", 1f, "prefab", Prefab(Faller("Forcefield Pickup", null, frames, "Pickup", typeof(FallingForcefieldPickup)))),
			New<Spawner.PrefabInfo>("name", "Booster", "chance", 1f, "prefab", Prefab(Faller("Booster Pickup", null, frames, "Pickup", typeof(FallingBoosterPickup)))) };
		Set(pickups.GetComponent<FallingSpawnerController>(), "minWait", 400f, "maxWait", 900f);

		fl.portal = portal.transform;
		fl.spawnController = junk;
		fl.levelLength = 3000;
		fl.stopSpawningDistance = 2600;
		tutorials.obstaclesSpawner = junk;
		tutorials.pickupsSpawner = spawner;
	}

	// Moon rocks that break on the player, thrown out from the portal every two seconds in any direction until it dies.
	static void BreakingJunk(Transform spawners, OTContainer frames)
	{
		GameObject breaking = Faller("Breaking Junk", null, frames, "Hit", typeof(FallingBreakingObstacle));
		breaking.GetComponent<FallingBreakingObstacle>().breakPrefab = Prefab(Make("Junk Break", typeof(OTAnimatingSprite)));
		GameObject timed = Make("Breaking Junk Spawner", spawners.transform, Vector3.zero, null, 0, typeof(Spawner), typeof(TimedSpawnerController));
		timed.GetComponent<Spawner>().randomRotation = true;
		timed.GetComponent<Spawner>().objects = new[] { New<Spawner.PrefabInfo>("name", "Breaking Junk", "chance", 1f, "prefab", Prefab(breaking)) };
		GameObject.FindWithTag("Player").GetComponent<FallPlayer>().Died += () => timed.SetActive(false);
	}

	// Space (d given) or the endless "InfiniteSpace" (d null): the ship 200 units below the centre steering
	// sideways, meteors and pickups scrolling down, the darkness far below catching up unless boosted.
	static void BuildSpace(LevelDetails d, bool tutorial)
	{
		bool endless = d == null;
		Common(typeof(MusicHandler));
		// sizes of the art the space HUDs lay out from (drawn for a 640-wide portrait screen): scale 1.5 on 960
		UIToolkit.FrameSizes["spaceHUD_Container.png"] = new Vector2(640, 136);
		UIToolkit.FrameSizes["raceHUD_back.png"] = new Vector2(40, 760);
		UIToolkit.FrameSizes["raceHUD_ship.png"] = new Vector2(40, 60);
		UIToolkit.FrameSizes["infiniteSpace_EndScreen.png"] = new Vector2(560, 400);
		Cam(null, true, typeof(BlurEffect), typeof(NoiseEffect), typeof(DesaturateEffect));
		Get<ConstantCameraTop>(Camera.main.gameObject);  // the view turned a quarter, its top (the screen's right) just short of the spawns

		GameObject ship = Make("Player", null, new Vector3(0, -200, 0), "Player", PlayerLayer, typeof(Rigidbody), typeof(AudioSource), typeof(SpaceshipControls));
		Box(ship, 60, 80, false);
		Spaceship spaceship = ship.GetComponent<Spaceship>();
		spaceship.damageSpriteNames = new[] { "ship.png", "ship_damage1.png", "ship_damage2.png" };
		spaceship.maxHorizontalSpeed = 20;
		spaceship.turningSpeed = 5;
		spaceship.explodePrefab = Prefab(Make("Explosion", typeof(OTAnimatingSprite), typeof(SpaceExplosion))).transform;
		spaceship.startBoosting = Clip("Boost");
		spaceship.explode = Clip("Explode");
		Child(ship, "Ship", typeof(OTSprite));
		Child(ship, "Booster", typeof(OTSprite));
		Child(ship, "Particle_smoke", typeof(ParticleSystem));
		Child(ship, "Particle_fire", typeof(ParticleSystem));
		GameObject field = Child(ship, "Forcefield", typeof(OTSprite), typeof(Forcefield));
		field.tag = "Forcefield";
		field.GetComponent<Forcefield>().hit = Clip("Hit");
		Ball(field, 60);
		Child(field, "Pulse", typeof(OTSprite));

		GameObject dark = Make("TheDarkness", null, new Vector3(0, -12200, 0), "TheDarkness", DarknessLayer, typeof(SpaceDarkness));
		Box(dark, 2000, 200, true).center = new Vector3(0, -100, 0);
		dark.GetComponent<SpaceDarkness>().enabled = false;
		dark.GetComponent<ConstantMovement>().acceleration = 50;  // stops dead when the ship dies, not swallowing more
		Box(Make("Destructor", null, new Vector3(0, -300, 0), null, Scrolling, typeof(ObjectDestructor)), 2000, 100, true);

		GameObject level = Make("Level", null, Vector3.zero, "Level", 0, typeof(AudioSource));
		Sounds<GenericSoundScript>(level, "3,2,1,0,Destination,End,Power Ups,Warning,Asteroids,bronze,silver,gold,Attitude Leveled,ButtonClick,ButtonPress,Saved");
		OTFilledSprite stars = Make("Stars", null, new Vector3(0, 0, 10), null, 0, typeof(OTFilledSprite)).GetComponent<OTFilledSprite>();
		stars.image = Resources.Load<Texture>("stars");
		OTFilledSprite haze = Make("Haze", null, new Vector3(0, 0, 9), null, 0, typeof(OTFilledSprite)).GetComponent<OTFilledSprite>();
		GameObject atmosphere = Make("Atmosphere", null, new Vector3(0, 0, 8), null, 0, typeof(OTSprite));
		// the opening's clouds: each appears at the camera's height, the level spreads them across the view
		GameObject[] clouds = { Prefab(Make("Cloud", null, new Vector3(0, 0, 7), null, 0, typeof(OTSprite), typeof(ShiftToCameraOnActivate))) };

		GameObject lanes = Make("Meteors", null, new Vector3(0, 450, 0), null, 0, endless ? typeof(InfiniteSpaceSpawnController) : typeof(SpaceSpawnController));
		BreakawayGameplaySpawnController meteors = lanes.GetComponent<BreakawayGameplaySpawnController>();
		for (int i = 0; i < 5; i++)
			Make("Lane " + i, lanes.transform, new Vector3(150 * (i - 2), 0, 0), null, 0, typeof(BreakawayGameplaySpawner));
		GameObject meteor = Scroller("Meteor", "Obstacle", typeof(Meteor));
		Box(meteor, 60, 60, false);
		Set(meteor.GetComponent<Meteor>(), "breakPrefab", Prefab(Make("Meteor Break", typeof(OTAnimatingSprite))).transform, "hitSpaceship", Clip("Hit"));
		meteors.spawnDatas = new[] { New<BreakawayGameplaySpawnController.SpawnData>("name", "Meteor", "prefab", Prefab(meteor)) };
		Set(meteors, "distanceBetweenCollisionAreas", 150f, "beginingSpacing", 2.5f, "endingSpacing", 2f);

		GameObject booster = Scroller("Booster Pickup", null, typeof(global::Booster));
		booster.GetComponent<global::Booster>().collect = Clip("Pickup");
		GameObject shield = Scroller("Forcefield Pickup", null, typeof(ForcefieldPickup));
		shield.GetComponent<ForcefieldPickup>().collect = Clip("Pickup");
		GameObject[] powerups = { Prefab(Ball(booster, 30).gameObject), Prefab(Ball(shield, 30).gameObject) };
		GameObject power = Make("Powerups", null, new Vector3(0, 450, 0), null, 0, typeof(Spawner), endless ? typeof(InfiniteSpaceSpawnerController) : typeof(SpaceSpawnerController));
		Spawner spawner = power.GetComponent<Spawner>();
		spawner.area = new Vector2(400, 0);
		spawner.objects = powerups.Select(p => New<Spawner.PrefabInfo>("name", p.name, "chance", 1f, "prefab", p)).ToArray();
		Set(power.GetComponent<SpawnerController>(), "minWait", 1500f, "maxWait", 3000f);

		GameObject nebula = Scroller("Nebula", null, typeof(SpaceObject));
		nebula.GetComponent<SpaceObject>().movementMultiplier = 0.5f;
		// when the level turns the nebulae on, a field of three comes in from the top
		GameObject nebulae = Make("Nebulae", null, new Vector3(0, 600, 0), null, 0, typeof(Spawner), typeof(BatchSpawnerController));
		nebulae.GetComponent<Spawner>().objects = new[] { New<Spawner.PrefabInfo>("name", "Nebula", "chance", 1f, "prefab", Prefab(Box(nebula, 200, 200, true).gameObject)) };
		nebulae.GetComponent<Spawner>().area = new Vector2(960, 300);
		nebulae.GetComponent<BatchSpawnerController>().count = 3;
		nebulae.SetActive(false);

		if (endless)
		{
			PauseScreenOf(Get<InfiniteSpaceHUD>(level));
			Set(Get<InfiniteSpace>(level), "stars", stars, "haze", haze, "boostStars", Resources.Load<Texture>("stars_boost"), "meteorsSpawner", meteors,
				"powerupSpawner", power.GetComponent<InfiniteSpaceSpawnerController>(), "nebulaSpawner", nebulae.transform,
				"atmosphere", atmosphere.GetComponent<OTSprite>(), "friendlyName", "Infinite Space", "cloudPrefabs", clouds);
			Set(Get<AttitudeController>(level), "toolkit", UI.firstToolkit, "realTime", true);
			return;
		}
		Transform canvas = Make("Canvas").transform;
		SpaceHUD hud = Get<SpaceHUD>(level);
		hud.deathScreen = EndScreenOf<EndScreen>(canvas, "Death Screen", false);
		SpaceWinScreen win = EndScreenOf<SpaceWinScreen>(canvas, "Win Screen", true);
		win.firstStar = Icon(win, "First Star", -100);
		win.secondStar = Icon(win, "Second Star", 0);
		win.thirdStar = Icon(win, "Third Star", 100);
		hud.winScreen = win;
		PauseScreenOf(hud);
		Set(Get<SpaceLevel>(level), "stars", stars, "haze", haze, "boostStars", Resources.Load<Texture>("stars_boost"), "meteorsSpawner", meteors,
			"powerupSpawner", power.GetComponent<SpaceSpawnerController>(), "nebulaSpawner", nebulae.transform,
			"endCapPrefab", Prefab(Make("End Cap", typeof(OTSprite))), "length", 9000f, "raceBottomDistance", 3000f);
		if (tutorial)
			Set(Get<SpaceOne>(level), "atmosphere", atmosphere.transform, "haze", haze.transform, "tutorialMeteorPrefab", meteor,
				"tutorialMeteorSpawner", lanes.transform.GetChild(2).GetComponent<BreakawayGameplaySpawner>(), "powerupPrefabs", powerups,
				"spawner", meteors, "tutorialMeteors", meteors.spawnDatas, "cloudPrefabs", clouds, "cloudCount", 4);
	}

	// Cutscene: the movie (a placeholder MovieTexture with a finite duration), its audio and the skip button.
	static void BuildCutscene(LevelDetails d)
	{
		Make("EventSystem", typeof(EventSystem), typeof(InControlInputModule));
		GameObject movie = Make("Cutscene", Make("Movie", typeof(MenuTab)).transform, Vector3.zero, null, 5, typeof(AudioSource), typeof(Button), typeof(RawImage));
		movie.GetComponent<RawImage>().texture = Resources.Load<MovieTexture>("Movies/" + d.name);
		Button skip = movie.GetComponent<Button>();
		skip.onClick.AddListener(Get<Cutscene>(movie).Complete);
		skip.Select();
	}

	// Every level but a cutscene: the UI with its first toolkit, the uGUI event system, a music handler when none is left.
	static void Common(Type music)
	{
		Make("UI", typeof(UI), typeof(UIToolkit));
		Make("EventSystem", typeof(EventSystem), typeof(InControlInputModule));
		if (GameObject.Find("MusicHandler") != null)
			return;
		GameObject handler = Make("MusicHandler", typeof(AudioSource), music);
		handler.GetComponent<AudioSource>().loop = true;
		Set(handler.transform.GetComponent(music), "levelMusic", Clip("Level Music"), "winMusic", Clip("Win Music"), "deathMusic", Clip("Death Music"));
	}

	// Camera.main with the Orthello view and the image effects; blur starts off (pausing turns it on).
	// A pixel view (falling, space) shows the screen's size in world units.
	static void Cam(Transform parent, bool pixels, params Type[] effects)
	{
		GameObject cam = Make("Main Camera", parent, new Vector3(0, 0, -10), "MainCamera", 0, typeof(Camera), typeof(OTView));
		foreach (Type t in effects)
			Add(cam, t);
		Get<BlurEffect>(cam).enabled = false;
		if (pixels)
			cam.GetComponent<OTView>().zoom = 0;
	}

	internal static AudioClip Clip(string name)
	{
		return Resources.Load<AudioClip>("Sounds/" + name);
	}

	// A sound script of type T on g holding one placeholder clip per comma-separated sound name.
	internal static T Sounds<T>(GameObject g, string names) where T : GenericSoundScript
	{
		T s = Get<T>(g);
		s.sounds = names.Split(',').Select(n => New<GenericSoundScript.Sound>("audioName", n, "clip", Clip(n))).ToArray();
		return s;
	}

	internal static BoxCollider Box(GameObject g, float width, float height, bool trigger)
	{
		BoxCollider b = Get<BoxCollider>(g);
		b.size = new Vector3(width, height, Deep);
		b.isTrigger = trigger;
		return b;
	}

	internal static SphereCollider Ball(GameObject g, float radius)
	{
		SphereCollider s = Get<SphereCollider>(g);
		s.radius = radius;
		s.isTrigger = true;
		return s;
	}

	// The object becomes an inactive template that Instantiate clones (and Resources.Load finds under LevelScenes/).
	internal static GameObject Prefab(GameObject g)
	{
		EngineHost.RegisterPrefab("LevelScenes/" + g.name, g);
		return g;
	}

	// A blank animation of the animal framesets over a blank container, both found by name.
	internal static OTAnimation Anim(string name)
	{
		GameObject g = Make(name, typeof(OTContainer), typeof(OTAnimation));
		OTContainer frames = g.GetComponent<OTContainer>();
		OTAnimation a = g.GetComponent<OTAnimation>();
		a.framesets = "Fly,Happy,Sad,Pull,Cry,Collect".Split(',').Select(n => New<OTAnimationFrameset>("name", n, "container", frames)).ToArray();
		return a;
	}

	// A purchased helper baby: collected at once (no sitting), it follows the player from the start.
	static GameObject Follower(string id)
	{
		GameObject g = Make(id, null, Vector3.zero, null, 0, typeof(AudioSource));
		Sounds<PlatformSound>(g, "Saved,Death,Fly");
		Box(g, 0.6f, 0.6f, true);
		Get<AnimalBase>(g).babyBookName = id;
		AnimSprite(g).animation = Anim(id + " Animation");
		Child(g, "Detector", typeof(AnimalDetector)).GetComponent<SphereCollider>().isTrigger = true;
		return Prefab(g);
	}

	// A player particle prototype for OT.CreateObject: the particle script over a blank animating sprite.
	static void Proto<T>(string name) where T : PlayerParticle
	{
		GameObject g = Make(name, typeof(T));
		AnimSprite(g);
		OT.RegisterPrototype(g);
	}

	// A platform collider spanning x0..x1 and bottom..top, on the platform layer.
	internal static void Slab(string name, float x0, float x1, float bottom, float top, string tag)
	{
		Box(Make(name, null, new Vector3((x0 + x1) / 2, (bottom + top) / 2, 0), tag, PlatformLayer), x1 - x0, top - bottom, false);
	}

	internal static void OrbAt(string name, float x, float y, Orb.OrbType type, int value)
	{
		GameObject g = Make(name, null, new Vector3(x, y, 0), "Orb", 0, typeof(AudioSource));
		Sounds<GenericSoundScript>(g, "OrbCollect");
		Ball(g, type == Orb.OrbType.Small ? 0.3f : 0.5f);
		Orb orb = Get<Orb>(g);
		orb.orbType = type;
		orb.value = value;
	}

	// A falling thing: a sprite (sized by FallingObject, so its unit collider grows with it) with a sound.
	internal static GameObject Faller(string name, string tag, OTContainer frames, string sound, Type kind)
	{
		GameObject g = Make(name, null, Vector3.zero, tag, 0, typeof(AudioSource), typeof(OTSprite), typeof(FallingObject));
		g.GetComponent<OTSprite>().spriteContainer = frames;
		g.GetComponent<FallingObject>().sizeAtPlayer = new Vector2(60, 60);
		Sounds<GenericSoundScript>(g, sound);
		Box(g, 1, 1, true);
		Add(g, kind);
		return g;
	}

	// A space thing scrolling down past the ship; its rigidbody lets the destructor below the screen remove it.
	internal static GameObject Scroller(string name, string tag, Type kind)
	{
		return Make(name, null, Vector3.zero, tag, Scrolling, typeof(Rigidbody), typeof(OTSprite), typeof(SpaceObject), kind);
	}

	// A uGUI end screen (inactive until shown): level and environment labels, menu / replay / continue buttons.
	// As a MenuTab the start's screen listing shows it.
	static T EndScreenOf<T>(Transform canvas, string name, bool win) where T : EndScreen
	{
		GameObject g = Make(name, canvas, Vector3.zero, null, 5, typeof(T), typeof(MenuTab));
		T screen = g.GetComponent<T>();
		screen.levelNameLabel = Label(g.transform, "Level Name", 120);
		screen.environmentNameLabel = Label(g.transform, "Environment Name", 80);
		Btn(g.transform, "Main Menu", -150, screen.GoToMainMenu);
		Button replay = Btn(g.transform, "Replay", 0, screen.ReplayLevel);
		screen.continueButton = Btn(g.transform, "Continue", 150, screen.GoToNextLevel);
		screen.firstSelected = g.GetComponent<MenuTab>().DefaultSelection = win ? screen.continueButton : replay;
		g.SetActive(false);
		return screen;
	}

	// With --pc, the uGUI pause screen (continue / replay / main menu) under the level's menu, which then shows
	// it instead of its own UIToolkit pause panel.
	static void PauseScreenOf(PauseMenu menu)
	{
		if (!MenuScenes.Pc)
			return;
		GameObject g = Make("Pause Screen", menu.transform, Vector3.zero, null, 5, typeof(PauseScreen), typeof(MenuTab));
		PauseScreen screen = g.GetComponent<PauseScreen>();
		screen.initialSelection = g.GetComponent<MenuTab>().DefaultSelection = Btn(g.transform, "Continue", -150, screen.Continue);
		Btn(g.transform, "Replay", 0, screen.Replay);
		Btn(g.transform, "Main Menu", 150, screen.GoToMainMenu);
		menu.pauseScreen = screen;
	}

	static Text Label(Transform parent, string name, float y)
	{
		return Make(name, parent, new Vector3(0, y, 0), null, 5, typeof(Text)).GetComponent<Text>();
	}

	static Button Btn(Transform parent, string text, float x, UnityEngine.Events.UnityAction onClick)
	{
		GameObject g = Make(text, parent, new Vector3(x, -100, 0), null, 5, typeof(Button));
		Child(g, "Text", typeof(Text)).GetComponent<Text>().text = text;
		Button b = g.GetComponent<Button>();
		b.onClick.AddListener(onClick);
		return b;
	}

	static Image Icon(EndScreen screen, string name, float x)
	{
		return Make(name, screen.transform, new Vector3(x, 20, 0), null, 5, typeof(Image)).GetComponent<Image>();
	}

	// The baby-book page each level's baby unlocks (as BabyBookMenu rebuilds old saves).
	internal static string BabyBookName(string level)
	{
		switch (level)
		{
			case "1-6": case "1-11": return "BatGoat";
			case "2-10": case "2-12": case "2-16": return "FatCat";
			case "3-3": case "3-5": return "RoboRex";
			default: return "DarkBaby";
		}
	}
}

// The pedestal's trigger at the end of a start-built platform level. Reaching it stops the run and the darkness;
// a Transmission level then plays the pedestal's slideshow, whose end wins the level, any other level wins at once.
public class LevelGoal : MonoBehaviour
{
	public bool slideshow;
	PlatformPlayer player;

	void OnTriggerEnter(Collider other)
	{
		if (player != null || !other.CompareTag("Player"))
			return;
		player = other.GetComponent<PlatformPlayer>();
		player.GetComponent<PlayerControls>().enabled = false;
		GameObject dark = GameObject.FindWithTag("TheDarkness");
		if (dark != null)
			dark.GetComponent<TheDarkness>().Movement = false;
		if (slideshow)
			GetComponent<PedestalSlideshow>().Begin();
		else
			GameObject.FindWithTag("Level").GetComponent<Level>().Win(true, 0);
	}

	// From then on holds the player still on the ground.
	void Update()
	{
		if (player != null && player.OnGround() && !player.Idling)
			player.Idle();
	}
}
