using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static SceneKit;
using static LevelScenes;

// The platform levels' enemies and hazards (../shared/level-content.md), placed by level.
// The run meets them from x 0 on (ground top 0, ledge 18..22, goo 30, baby 38, wall 46..47, pedestal 56);
// pieces behind the start (x < 0) wait for the darkness.
public static class EnemyPieces
{
	static readonly Dictionary<string, Action> levels = new Dictionary<string, Action> {
		{ "1-7", () => { Thorns(7); DarkFlower(12); } },
		{ "1-10", () => { Shadow(-6); Activated(8, Crow(22, 0.9f)); Strip<PlatformInfectPlayer>("Goo Puddle", 4, 1.5f); } },
		{ "2-1", () => { CityBird(-4); CityBird(5); TrashCan(12); } },
		{ "2-3", () => Manhole(12) },
		{ "2-7", () => Saw(12) },
		{ "2-9", () => Strip<PlatformInjurePlayer>("Live Wire", 10, 1.5f) },
		{ "2-11", () => Steam(10) },
		{ "2-13", () => Bot<WheelBotBase>("Wheel Bot", 26, "Roll,Start,Jump,Death", null, 12) },
		{ "3-4", () => GooMonster(12) },
		{ "3-5", () => TankBot(12) },
		{ "4-1", () => { Vulture(-5); Vulture(6); Armadillo(-3, 0.5f); Armadillo(10, 2); Gopher(3); } },
		{ "4-3", () => { Cactus(8); CactusStack(14, 3); Activated(22, FallingBoulder(27)); Activated(47, RollingBoulder(62, 40)); } },
	};

	public static void Place(LevelDetails d)
	{
		Action place;
		if (levels.TryGetValue(d.name, out place))
			place();
	}

	// ---- helpers ----

	// A piece's object at (x, y) with its sounds (AudioSource + PlatformSound) and scripts.
	static GameObject Piece(string name, float x, float y, string tag, string sounds, params Type[] scripts)
	{
		GameObject g = Make(name, null, new Vector3(x, y, 0), tag, 0, typeof(AudioSource));
		Sounds<PlatformSound>(g, sounds);
		foreach (Type t in scripts)
			Add(g, t);
		return g;
	}

	// A trigger child of the piece, w x h, offset by (dx, dy).
	static GameObject Zone(GameObject parent, string name, float w, float h, float dx, float dy, params Type[] scripts)
	{
		GameObject g = Make(name, parent.transform, new Vector3(dx, dy, 0), null, parent.layer, scripts);
		Box(g, w, h, true);
		return g;
	}

	// An animation whose framesets cover the container frames the piece's code reads: "Name:first-last,...".
	static OTAnimation Frames(string name, string sets)
	{
		GameObject g = Make(name, typeof(OTContainer), typeof(OTAnimation));
		OTContainer frames = g.GetComponent<OTContainer>();
		g.GetComponent<OTAnimation>().framesets = sets.Split(',').Select(s => s.Split(':', '-')).Select(p =>
			New<OTAnimationFrameset>("name", p[0], "container", frames, "startFrame", int.Parse(p[1]), "endFrame", int.Parse(p[2]))).ToArray();
		return g.GetComponent<OTAnimation>();
	}

	// A level zone that sets the piece off when the player reaches x: the template becomes a piece set up from it.
	static void Activated(float x, GameObject template)
	{
		GameObject g = Make("Activator " + template.name, null, new Vector3(x, 2, 0), null, 0, typeof(PieceActivator));
		Box(g, 1, 6, true);
		g.GetComponent<PieceActivator>().template = Prefab(template);
	}

	// ---- land mines: shake when the player is near, strike within the attack range ----

	static GameObject Mine(string name, float x, float w, float h, string sounds, Type ai, Type sprite)
	{
		GameObject g = Piece(name, x, h / 2, null, sounds, ai);
		GameObject s = Zone(g, "Sprite", w, h, 0, 0, typeof(OTAnimatingSprite), sprite);
		s.tag = "Enemy";
		Zone(g, "Shake Detector", 8, 4, 0, 0, typeof(LandMineShakeDetector));
		return s;
	}

	static void DarkFlower(float x)
	{
		GameObject s = Mine("Dark Flower", x, 1, 1.6f, "Twitching,Attack,Break,Fall", typeof(DarkFlowerScript), typeof(DarkFlowerSprite));
		Zone(s, "Hit Box", 1.4f, 2, 0, 0.2f, typeof(LandMineHitBox));
		Zone(s.transform.parent.gameObject, "Attack Detector", 5, 3, 0, 0, typeof(DarkFlowerAttack));
	}

	// Frames 43..50 of its attack are the manhole's open window.
	static void Manhole(float x)
	{
		GameObject s = Mine("Manhole", x, 0.8f, 0.4f, "Attack,Break,Tilt", typeof(global::Manhole), typeof(ManholeSprite));
		s.GetComponent<OTAnimatingSprite>().animation = Frames("Manhole Frames", "Sitting:0-0,Shaking:1-8,Attacking:36-56,Death:57-64");
		GameObject g = s.transform.parent.gameObject;
		Zone(g, "Attack Detector", 2.6f, 3, 0, 0, typeof(LandMineAttackDetector));
		g.GetComponent<global::Manhole>().flies = Child(g, "Flies", typeof(ParticleSystem));
	}

	static void TrashCan(float x)
	{
		GameObject s = Mine("Trash Can", x, 1, 1.4f, "Attack,Break", typeof(global::TrashCan), typeof(TrashCanSprite));
		GameObject g = s.transform.parent.gameObject;
		Zone(g, "Attack Side", 5, 1.4f, 0, 0, typeof(TrashCanAttackDetector));
		Zone(g, "Attack Up", 1.4f, 3, 0, 2, typeof(TrashCanAttackDetector)).GetComponent<TrashCanAttackDetector>().direction = TrashCanAttackDetector.DetectDirection.Vertical;
		g.GetComponent<global::TrashCan>().flies = Child(g, "Flies", typeof(ParticleSystem));
	}

	// The cactus's spines (the hurt box on its sprite) hurt whoever touches them; it cannot be killed.
	static void Cactus(float x)
	{
		GameObject s = Mine("Cactus Gooey", x, 1, 1.6f, "Attack,Withdraw,Break", typeof(CactusGooey), typeof(CactusGooeySprite));
		Zone(s, "Hurt Box", 0.8f, 1.4f, 0, 0, typeof(CactusGooeyHurtBox));
		Zone(s.transform.parent.gameObject, "Attack Detector", 5, 3, 0, 0, typeof(LandMineAttackDetector));
	}

	// ---- enemies that hurt on touch ----

	static void Thorns(float x)
	{
		GameObject g = Piece("Thorns", x, 0.6f, "Enemy", "Loop,Break", typeof(OTAnimatingSprite), typeof(OrthelloThornType));
		Box(g, 1, 1.2f, true);
	}

	static GameObject Crow(float x, float y)
	{
		GameObject g = Piece("Demon Crow", x, y, "Enemy", "Caw,Screech,Death", typeof(OTAnimatingSprite), typeof(DemonCrow));
		Box(g, 1, 0.8f, true);
		Set(g.GetComponent<DemonCrow>(), "waveHeight", 0.5f, "waveWidth", 2f, "waveSpeed", 2f, "_usePooling", true);
		return g;
	}

	static void Saw(float x)
	{
		GameObject g = Piece("Saw Blade", x, 0.5f, null, "Loop,Hit", typeof(OTSprite), typeof(SawBlade));
		Ball(g, 0.5f);
		Set(g.GetComponent<SawBlade>(), "distance", 6f, "maxSpeed", 3f);
	}

	// A hazard strip on the ground that hurts (or infects) whoever stands in it.
	// An infection shows the player's infect texture over the screen.
	static void Strip<T>(string name, float x, float w) where T : PlatformInjurePlayer
	{
		Box(Make(name, null, new Vector3(x, 0.2f, 0), null, 0, typeof(T)), w, 0.4f, true);
		GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>().infectTexture = Resources.Load<Texture2D>("Infection");
	}

	// A vent whose steam particles hurt the player they reach.
	static void Steam(float x)
	{
		GameObject g = Make("Steam Vent", null, new Vector3(x, 1, 0), null, 0, typeof(ParticleSystem), typeof(ParticleInjurePlatformPlayer));
		Box(g, 1, 2, true);
		g.GetComponent<ParticleSystem>().Play();
	}

	static void GooMonster(float x)
	{
		GameObject g = Piece("Goo Monster", x, 0.75f, null, "Shaking,Attack,Death", typeof(GooMonsterScript));
		Box(g, 2.4f, 1.5f, true);
		Box(Child(g, "Sprite", typeof(OTAnimatingSprite), typeof(GooMonsterSprite)), 1.2f, 1.5f, true);
		GameObject drop = Make("Goo Drop", null, new Vector3(0, 0, 0.5f), null, 0, typeof(OTSprite), typeof(GooDropScript));
		drop.GetComponent<GooDropScript>().yVelocity = -1f;
		GameObject spawner = Make("Goo Drops", g.transform, new Vector3(0, 3, 0), null, 0, typeof(GooDropSpawner));
		spawner.GetComponent<GooDropSpawner>().gooDropPrefab = Prefab(drop);
		g.GetComponent<GooMonsterScript>().gooDropletSpawner = spawner;
	}

	// ---- robots walking the ground (PlatformCollidableAI): the platform detector keeps their platforms ----

	static GameObject Bot<T>(string name, float x, string sounds, OTAnimation frames, float sight) where T : PlatformCollidableAI
	{
		GameObject g = Piece(name, x, 0.5f, "Enemy", sounds, typeof(T));
		Box(g, 1.2f, 1, true);
		Set(g.GetComponent<T>(), "gravSettings", New<PlatformCollidableAI.GravitySettings>());
		AnimSprite(g).animation = frames;
		Zone(g, "Player Detector", sight, 6, 0, 2, typeof(PlayerDetector));
		Box(Child(g, "PlatformDetector", typeof(PlatformDetectorHelper)), 3, 3, true);
		return g;
	}

	// Its legs (at the player's height) die to an attack once it has risen; body and head above hurt.
	static void TankBot(float x)
	{
		GameObject g = Bot<global::TankBot>("Tank Bot", x, "Spark,Death,Zap,UpDown,Stomp", Frames("Tank Bot Frames", "Walk:36-51,WalkRight:36-51,Waiting:52-55,Up:56-63,Standing:64-67,Down:68-75,Death:76-83,Death2:84-91"), 10);
		GameObject parts = Child(g, "Parts");
		foreach (var p in new[] { Tuple.Create(TankBotBodyPart.BodyPart.Legs, 0f, 0.9f), Tuple.Create(TankBotBodyPart.BodyPart.Body, 1.1f, 0.7f), Tuple.Create(TankBotBodyPart.BodyPart.Head, 1.8f, 0.4f) })
		{
			GameObject part = Zone(parts, p.Item1.ToString(), 1.2f, p.Item3, 0, p.Item2, typeof(TankBotBodyPart));
			part.tag = "Enemy";
			part.GetComponent<TankBotBodyPart>().bodyPart = p.Item1;
		}
		global::TankBot bot = g.GetComponent<global::TankBot>();
		bot.spark1 = AnimSprite(g, "Spark 1");
		bot.spark2 = AnimSprite(g, "Spark 2");
		bot.moveRadius = 3;
	}

	// ---- creatures pulled by the darkness ----

	static void Shadow(float x)
	{
		GameObject g = Piece("Shadow Creature", x, 1, null, "Pull,Laugh", typeof(Rigidbody), typeof(ShadowCreature));
		Box(g, 1, 2, true);
		ShadowCreature c = g.GetComponent<ShadowCreature>();
		c.bodySprite = Child(g, "Body", typeof(OTSprite)).GetComponent<OTSprite>();
		c.headSprite = Make("Head", g.transform, new Vector3(0, 0.8f, 0), null, 0, typeof(OTSprite)).GetComponent<OTSprite>();
		c.pullFrame = 3;
	}

	// The view's bounds (the level's area) that a flown bird leaves and a thrown armadillo drops out of.
	static void LevelBounds()
	{
		OT.view.worldBounds = new Rect(-30, -2, 94, 14);
	}

	static void CityBird(float x)
	{
		LevelBounds();
		GameObject g = Piece("City Bird at " + x, x, 0.3f, null, "Fly", typeof(Rigidbody), typeof(OTAnimatingSprite), typeof(global::CityBird));
		Ball(g, 1.5f);
	}

	static void Vulture(float x)
	{
		LevelBounds();
		GameObject g = Piece("Vulture at " + x, x, 0.4f, null, "Squawk,Fly", typeof(Rigidbody), typeof(OTAnimatingSprite), typeof(global::Vulture));
		Ball(g, 1.5f);
	}

	// Walks within radius, curls up when the player comes near, dies to an attack; the darkness drags it off.
	static void Armadillo(float x, float radius)
	{
		LevelBounds();
		GameObject g = Piece("Armadillo at " + x, x, 0.4f, "Enemy", "Hit", typeof(Rigidbody), typeof(PlayerDetector), typeof(DarknessPull), typeof(global::Armadillo));
		Box(g, 2, 0.8f, true);
		g.GetComponent<global::Armadillo>().moveRadius = radius;
		Child(g, "Sprite", typeof(Animator));
		Zone(g, "Darkness Check", 0.6f, 0.6f, 0, 0, typeof(DarknessCheck));
	}

	static void Gopher(float x)
	{
		GameObject g = Piece("Gopher", x, 0.4f, null, "PopUp", typeof(Rigidbody), typeof(DarknessCheck), typeof(global::Gopher));
		Box(g, 1, 0.8f, true);
		g.GetComponent<global::Gopher>().exposeTime = 10;
		AnimSprite(g);
	}

	// ---- cactus stack and boulders ----

	// count segments of 1 unit, each the child of the one below: attack detector, particles, sprite, next segment.
	static void CactusStack(float x, int count)
	{
		Transform below = null;
		for (int i = 0; i < count; i++)
		{
			GameObject g = Make("Cactus " + i, below, below == null ? new Vector3(x, 0.5f, 0) : Vector3.up, "Enemy", 0, typeof(AudioSource), typeof(Rigidbody));
			Sounds<PlatformSound>(g, "Break");
			Box(g, 0.8f, 1, true);
			Set(Get<CactusHierarchy>(g), "gravSettings", New<CactusHierarchy.GravitySettings>());
			GameObject detector = Zone(g, "Attack Detector", 0.8f, 0.8f, 0, 0, typeof(PlayerAttackDetector));
			Set(detector.GetComponent<PlayerAttackDetector>(), "injurePlayer", true, "buckarooAchievement", true);
			Child(g, "Particles", typeof(ParticleSystem));
			Child(g, "Sprite", typeof(OTSprite));
			below = g.transform;
		}
	}

	static GameObject Boulder<T>(string name, float x, float y) where T : MonoBehaviour
	{
		GameObject g = Piece(name, x, y, null, "Break", typeof(Rigidbody), typeof(OTSprite), typeof(T));
		Ball(g, 0.6f);
		GameObject shatter = Make(name + " Break", typeof(BoulderDestroy), typeof(ParticleSpriteDestroy));
		Child(shatter, "Particles", typeof(ParticleSystem));
		Set(g.GetComponent<T>(), "destroyPrefab", Prefab(shatter));
		return g;
	}

	static GameObject FallingBoulder(float x)
	{
		GameObject g = Boulder<Boulder_Fall>("Falling Boulder", x, 9);
		Set(g.GetComponent<Boulder_Fall>(), "yVelocity", -6f, "xVelocity", -1f);
		return g;
	}

	// Rolls along the ground from x to the left end over 3 s, toward the player.
	static GameObject RollingBoulder(float x, float end)
	{
		GameObject path = Make("Boulder Path", typeof(OTShape));
		Make("Start", path.transform, new Vector3(x, 0.6f, 0), null, 0);
		Make("End", path.transform, new Vector3(end, 0.6f, 0), null, 0);
		GameObject g = Boulder<Boulder_Roll>("Rolling Boulder", x, 0.6f);
		Set(g.GetComponent<Boulder_Roll>(), "path", path.GetComponent<OTShape>(), "pathDuration", 3f);
		return g;
	}
}

// A level zone of the start's layout: when the player enters it, a piece is cloned from its template and set up
// from it (IAIActivator.Setup), as a level's activator sets off its boulders and crows.
public class PieceActivator : MonoBehaviour
{
	public GameObject template;
	bool done;

	void OnTriggerEnter(Collider other)
	{
		if (done || !other.CompareTag("Player"))
			return;
		done = true;
		GameObject g = (GameObject)Instantiate(template);
		((IAIActivator)g.GetComponent(typeof(IAIActivator))).Setup(template);
	}
}
