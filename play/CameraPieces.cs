using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using static SceneKit;
using static LevelScenes;

// The platform levels' camera, screen and sound pieces (../shared/level-content.md), placed by level.
public static class CameraPieces
{
	public static void Place(LevelDetails d)
	{
		switch (d.name)
		{
			case "1-9":
				// past the ledge the camera holds at x 30 while the player runs through 24..36 (high priority), and
				// zooms out a little from there through 32..40 (average: it waits while the hold lasts)
				Piece<CamLockZone>(At("Camera Lock", 30, 5), "collideSettings", Zone(12, 20), "camPriority", CamObjectBase.CamPriority.High,
					"xLockSettings", New<CamObjectBase.XLockSettings>("xLock", true, "xLockTarget", 30f));
				Piece<CamLockZone>(At("Camera Zoom", 36, 5), "collideSettings", Zone(8, 20), "camPriority", CamObjectBase.CamPriority.Average,
					"orthelloSettings", New<CamLockZone.OrthelloSettings>("zoomSet", -1f));
				// at the wall the camera is pulled up toward the top the player climbs to
				Piece<CamInterestPoint>(At("Wall Interest", 46, 6), "collideSettings", Zone(8, 16),
					"baseSettings", New<CamInterestPoint.BaseSettings>("moveStrength", 1f, "maxMoveLerp", 1f, "pullCoordType", CamInterestPoint.PullCoordType.yOnly));
				break;
			case "2-4":
				// on the first steps the camera pans to the baby and the pedestal, then back to the player
				Piece<CamCutscene>(At("Camera Cutscene", 3, 1), "collideSettings", Zone(1, 6), "activationLimit", 1,
					"proximityPrefab", Prefab(Make("Cam Proximity", typeof(CamProximityCheck))),
					"cutsceneTargets", new[] { "Baby", "Pedestal" }.Select(t => New<CamCutscene.CutsceneTarget>("target", GameObject.Find(t), "waitTime", 1f)).ToArray());
				// a street radio: its song starts after a second and the level music goes quiet near it
				GameObject radio = Make("Radio", null, new Vector3(34, 1, 0), null, 0, typeof(AudioSource));
				AudioSource song = radio.GetComponent<AudioSource>();
				song.clip = Clip("Radio");
				song.loop = true;
				song.maxDistance = 10;
				Add(radio, typeof(SoundDelay));
				Get<MusicManipulator>(radio);
				Ball(radio, 14);
				// lightning over the city: a flash with its thunder every few seconds
				Piece<ScreenFlasher>(Make("Lightning"), "flashSound", Clip("Thunder"), "minFlashTime", 4f, "maxFlashTime", 8f);
				break;
			case "3-3":
				// on the moon the camera zooms out once the run starts
				Piece<CamAdjuster>(At("Camera Zoom Out", 6, 1), "collideSettings", Zone(1, 6), "activationLimit", 1,
					"orthelloSettings", New<CamAdjuster.OrthelloSettings>("zoomSet", -2f, "zoomSmoothSet", 1f));
				// dark edges: the vignette floor the animator keeps on the camera, a transmission at the start,
				// and the screen fading in from black as the level starts
				Get<VignettingMediator>(Camera.main.gameObject);
				Piece<VignetteAnimator>(Make("Vignette", typeof(Animation)), "intensity", 0.4f);
				Piece<TransmissionFlash>(Make("Transmission"), "baseTexture", Resources.Load<Texture2D>("Transmission/Moon"),
					"blurTexture", Resources.Load<Texture2D>("Transmission/MoonBlur"), "transmissionSound", Clip("Transmission"));
				CameraFade fade = Piece<CameraFade>(Make("Screen Fade"));
				fade.StartCoroutine(OnceAwake(fade.FadeIn));
				break;
		}
	}

	// The piece T on g with its fields set before it wakes (g inactive meanwhile).
	static T Piece<T>(GameObject g, params object[] fields) where T : Component
	{
		g.SetActive(false);
		T piece = Set(Get<T>(g), fields);
		g.SetActive(true);
		return piece;
	}

	// Runs the action on the first frame, once the level's pieces have woken.
	static IEnumerator OnceAwake(Action action)
	{
		yield return null;
		action();
	}

	static GameObject At(string name, float x, float y)
	{
		return Make(name, null, new Vector3(x, y, 0), null, 0);
	}

	// The trigger box a camera object makes for itself.
	static CamObjectBase.CollideSettings Zone(float width, float height)
	{
		return New<CamObjectBase.CollideSettings>("width", width, "height", height);
	}
}
