using System;
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;
using static LevelScenes;

// The platform levels' terrain and objects (../shared/level-content.md), placed by level.
public static class TerrainPieces
{
	// The pieces each level holds, by its environment; x is where the run meets them.
	static readonly Dictionary<string, Action> levels = new Dictionary<string, Action> {
		{ "1-8", () => Bush(10) },
		{ "1-11", () => Owl(6) },
		{ "2-6", () => BreakableWall(26) },
		{ "2-8", () => { Bag("Trash Bag", 22.5f, 0.4f, "Platform"); Bag("Falling Trash Bag", 22.5f, 4, null); } },
		{ "2-12", () => PegAt(27, 2.5f) },
		{ "2-14", () => Sounds<GenericSoundScript>(Touch("Neon Sign", 26, typeof(AnimatingCollision)), "Play") },
		{ "2-15", () => Touch("Car Alarm", 26, typeof(AnimatorCollision)) },
		{ "3-2", () => Touch("Moon Dust", 10, typeof(Collide_PlayParticle)) },
		{ "3-6", () => Get<Animation>(Touch("Satellite Dish", 26, typeof(AnimationCollision))).clip = Resources.Load<AnimationClip>("Dish") },
		{ "4-2", () => Quicksand(4, 12) },
		{ "4-5", () => { Storm(4, 14, PlayerDirection.Right); Storm(24, 28, PlayerDirection.Left); } },
	};

	public static void Place(LevelDetails d)
	{
		Action place;
		if (levels.TryGetValue(d.name, out place))
			place();
	}

	// A thing the player sets off by touching it: a trigger 1 wide, 2 high on the ground.
	static GameObject Touch(string name, float x, params Type[] kinds)
	{
		GameObject g = Make(name, null, new Vector3(x, 1, 0), null, 0, typeof(AudioSource));
		foreach (Type t in kinds)
			Add(g, t);
		Box(g, 1, 2, true);
		return g;
	}

	// A bush that shakes and hurts a player running into it and breaks under an attack.
	static void Bush(float x)
	{
		GameObject g = Make("Bush", null, new Vector3(x, 0.5f, 0), null, 0, typeof(AudioSource), typeof(Bush));
		Sounds<PlatformSound>(g, "Break");
		Box(g, 1, 1, true);
		Child(g, "Sprite", typeof(OTSprite));
	}

	// An owl whose head follows the player; the darkness touching its trigger pulls it away.
	static void Owl(float x)
	{
		GameObject g = Make("Owl", null, new Vector3(x, 1.5f, 0), null, 0, typeof(Rigidbody), typeof(DarknessCheck), typeof(DarknessPull));
		Box(g, 1, 1.5f, true);
		AnimSprite(Child(g, "Body", typeof(OTSprite), typeof(Owl)), "Head");
	}

	// A wall in the run's way: solid near a player who is not attacking, broken by an attack.
	static void BreakableWall(float x)
	{
		GameObject g = Make("Breakable Wall", null, new Vector3(x, 1, 0), null, PlatformLayer, typeof(AudioSource), typeof(ParticleSpriteDestroy), typeof(BreakablePlatformBase));
		Sounds<PlatformSound>(g, "Break");
		Box(g, 1, 2, false);
		Box(Make("Sprite", g.transform, Vector3.zero, null, 0, typeof(OTSprite), typeof(BreakablePlatformSprite)), 1.4f, 2, true);
		Ball(Make("Detector", g.transform, Vector3.zero, null, 0, typeof(BreakablePlatformDetector)), 3);
	}

	// A stackable bag; one tagged Platform is also ground for the player (and for a bag falling onto it).
	static void Bag(string name, float x, float y, string tag)
	{
		GameObject g = Make(name, null, new Vector3(x, y, 0), tag, tag == null ? 0 : PlatformLayer, typeof(StackableObject));
		Box(g, 1, 0.8f, true);
		Box(Make("Detector", g.transform, Vector3.zero, null, 0, typeof(StackableDetectorHelper)), 1.2f, 1.2f, true);
	}

	// A peg above the run, flipped so the player hangs facing back and hops on forward.
	static void PegAt(float x, float y)
	{
		GameObject g = Make("Peg", null, new Vector3(x, y, 0), null, 0, typeof(OTSprite), typeof(Peg));
		g.GetComponent<OTSprite>().flipHorizontal = true;
		Box(g, 0.6f, 0.6f, true);
	}

	static void Quicksand(float x0, float x1)
	{
		Box(Make("Quicksand", null, new Vector3((x0 + x1) / 2, 0, 0), null, 0, typeof(Quicksand)), x1 - x0, 0.4f, true);
	}

	// A storm region from x0 to x1 blowing toward direction, with its particles.
	static void Storm(float x0, float x1, PlayerDirection direction)
	{
		GameObject g = Make("Storm " + direction, null, new Vector3((x0 + x1) / 2, 2, 0), null, 0, typeof(StormRegion));
		Box(g, x1 - x0, 6, true);
		Set(g.GetComponent<StormRegion>(), "direction", direction, "particles", Child(g, "Particles", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
	}
}
