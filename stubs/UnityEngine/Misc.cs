// Stand-in for the Unity engine (UnityEngine): time, input, screen, application, debug log, assets, audio, animation, camera and GUI state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal static double now, fixedTime, levelStart, real;
		internal const double fixedDelta = 0.02;
		internal static bool inFixed;
		static float scale = 1;
		public static float timeScale { get { return scale; } set { scale = Math.Max(0, value); } }
		/// <summary>
		/// deltaTime here is a fixed 1/60 second scaled by timeScale (0.02 during fixed steps),
		/// while Unity reports the measured length of the last frame.
		/// </summary>
		public static float deltaTime { get { return inFixed ? (float)fixedDelta : scale / 60f; } }
		public static float unscaledDeltaTime { get { return 1 / 60f; } }
		public static float time { get { return (float)(inFixed ? fixedTime : now); } }
		public static float realtimeSinceStartup { get { return (float)real; } }
		public static float timeSinceLevelLoad { get { return (float)(now - levelStart); } }
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			now += scale / 60.0;
			real += 1 / 60.0;
		}

		internal static void Reset()
		{
			now = fixedTime = levelStart = real = 0;
			scale = 1;
			frameCount = 0;
			inFixed = false;
		}
	}

	public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, KeypadEnter, UpArrow, DownArrow, RightArrow, LeftArrow, A, C, D, E, P, Q, S, W, X }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		int id;
		TouchPhase ph;
		Vector2 pos, delta;
		internal Touch(int id, TouchPhase ph, Vector2 pos, Vector2 delta) { this.id = id; this.ph = ph; this.pos = pos; this.delta = delta; }
		public int fingerId { get { return id; } }
		public TouchPhase phase { get { return ph; } }
		public Vector2 position { get { return pos; } }
		public Vector2 deltaPosition { get { return delta; } }
	}

	public sealed class Gyroscope
	{
		public Vector3 gravity { get { return Input.accel; } }
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), tapped = new HashSet<KeyCode>(), cur = new HashSet<KeyCode>(), prev = new HashSet<KeyCode>();
		static bool mHeld, mTapped, mCur, mPrev;
		static Vector2 mPos, lastPos;
		static Touch[] touchList = new Touch[0];
		static Gyroscope gyroscope = new Gyroscope();
		internal static Vector3 accel;

		public static bool GetKey(KeyCode k) { return cur.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return cur.Contains(k) && !prev.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return prev.Contains(k) && !cur.Contains(k); }
		public static Vector3 mousePosition { get { return mPos; } }
		/// <summary>
		/// Only button 0 is tracked in this stub. Unity also reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mCur; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mCur && !mPrev; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !mCur && mPrev; }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch GetTouch(int index) { return touchList[index]; }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static Vector3 acceleration { get { return accel; } }
		public static Gyroscope gyro { get { return gyroscope; } }

		internal static void SetKey(KeyCode k, bool down)
		{
			if (down) { held.Add(k); tapped.Add(k); }
			else held.Remove(k);
		}

		internal static void SetMouse(Vector2 pos, bool down)
		{
			mPos = pos;
			mHeld = down;
			if (down) mTapped = true;
		}

		internal static void BeginFrame()
		{
			prev = cur;
			cur = new HashSet<KeyCode>(held);
			cur.UnionWith(tapped);
			tapped.Clear();
			mPrev = mCur;
			mCur = mHeld || mTapped;
			mTapped = false;
			// This stub turns the left mouse button into one touch with finger 0. A Unity desktop
			// player reports no touches for mouse input.
			if (mCur) touchList = new[] { new Touch(0, !mPrev ? TouchPhase.Began : mPos != lastPos ? TouchPhase.Moved : TouchPhase.Stationary, mPos, mPrev ? mPos - lastPos : Vector2.zero) };
			else touchList = mPrev ? new[] { new Touch(0, TouchPhase.Ended, mPos, mPos - lastPos) } : new Touch[0];
			lastPos = mPos;
		}

		internal static void Reset()
		{
			held.Clear(); tapped.Clear(); cur.Clear(); prev.Clear();
			mHeld = mTapped = mCur = mPrev = false;
			mPos = lastPos = Vector2.zero;
			touchList = new Touch[0];
			accel = Vector3.zero;
		}
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }
		/// <summary>
		/// dpi is fixed at 96 in this stub. Unity reads it from the display and gives 0 when it is
		/// unknown.
		/// </summary>
		public static float dpi { get { return 96; } }
		public static ScreenOrientation orientation { get; set; }
		public static bool fullScreen { get; set; }
		public static bool showCursor { get; set; }
		public static int sleepTimeout { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		static Screen() { Reset(); }
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }

		internal static void Reset()
		{
			width = 960; height = 640;
			orientation = ScreenOrientation.LandscapeLeft;
			fullScreen = false; showCursor = true; sleepTimeout = SleepTimeout.SystemSetting;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public static class Application
	{
		public static int levelCount { get { return EngineHost.sceneNames.Count; } }
		public static int loadedLevel { get { return EngineHost.loadedLevel; } }
		public static string loadedLevelName { get { return EngineHost.loadedLevelName; } }
		public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
		/// <summary>
		/// The platform is always WindowsPlayer here, whatever machine runs the code.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static int targetFrameRate { get; set; }
		public static void Quit()
		{
			if (EngineHost.QuitRequested) return;
			EngineHost.QuitRequested = true;
			foreach (MonoBehaviour b in EngineHost.Behaviours()) EngineHost.Send(b, "OnApplicationQuit");
			PlayerPrefs.SaveIfLoaded();
		}
		/// <summary>
		/// In this stub OpenURL only logs the address. Unity opens it with the system's handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void LoadLevel(string name) { Request(name); }
		public static AsyncOperation LoadLevelAsync(string name) { Request(name); return new AsyncOperation(); }

		public static AsyncOperation LoadLevelAsync(int index)
		{
			if (index >= 0 && index < levelCount) Request(EngineHost.sceneNames[index]);
			else Debug.LogError("Level " + index + " couldn't be loaded.");
			return new AsyncOperation();
		}

		static void Request(string name)
		{
			if (EngineHost.pendingLoad == null) EngineHost.pendingLoad = name;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return EngineHost.DebugBuild; } }
		public static void Log(object message) { Console.Out.WriteLine(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Log("Warning: " + message); }
		public static void LogError(object message) { Log("Error: " + message); }
		/// <summary>
		/// The context object is ignored here. Unity uses it to link the message to that object in
		/// the editor console.
		/// </summary>
		public static void LogError(object message, Object context) { LogError(message); }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		/// <summary>
		/// Every Gizmos call draws nothing in this stub, while Unity draws in the editor's Scene
		/// view.
		/// </summary>
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class GUI
	{
		public static int depth { get; set; }
		// What OnGUI drew in the last frame, for the start's screen listing.
		public static readonly List<string> Drawn = new List<string>();
		/// <summary>
		/// GUI.Label here only appends a line of text to Drawn and renders nothing, unlike Unity,
		/// which draws the label on screen.
		/// </summary>
		public static void Label(Rect position, Texture image, GUIStyle style) { Drawn.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "gui texture alpha {0:0.##} over {1}x{2}, depth {3}", image is Texture2D t ? t.Alpha : 1, position.width, position.height, depth)); }
		public static void Label(Rect position, string text) { Drawn.Add("gui label \"" + text + "\""); }
	}

	public class GUIStyle
	{
		GUIStyleState state = new GUIStyleState();
		public GUIStyleState normal { get { return state; } }
	}

	public class GUIStyleState
	{
		public Texture2D background { get; set; }
	}

	// assets: blank placeholders with the state the code reads
	public class Texture : Object
	{
		internal int w = 256, h = 256;
		internal Texture() { }
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		internal Texture2D() { }
		public Texture2D(int width, int height) { w = width; h = height; pixels = new Color[width * height]; }
		public void SetPixel(int x, int y, Color c) { if (pixels != null && x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = c; }
		internal float Alpha { get { return pixels != null && pixels.Length > 0 ? pixels[0].a : 1; } }
		/// <summary>
		/// Apply does nothing in this stub. Unity uploads the changed pixels to the graphics card.
		/// </summary>
		public void Apply() { }
	}

	public class MovieTexture : Texture
	{
		AudioClip clip = new AudioClip();
		internal float length = 3;
		internal bool playing;
		internal MovieTexture() { }
		public AudioClip audioClip { get { return clip; } }
		public float duration { get { return length; } }
		public void Play() { playing = true; }
	}

	public class Sprite : Object { internal Sprite() { } }
	public enum WrapMode { Default, Loop }
	public class AnimationClip : Object { internal float length = 1; public WrapMode wrapMode; }

	public class AudioClip : Object
	{
		internal float len = 1;
		internal AudioClip() { }
		public float length { get { return len; } }
	}

	public class TextAsset : Object
	{
		internal string content = "";
		public string text { get { return content; } }
	}

	public class Material : Object
	{
		public Vector2 mainTextureOffset { get; set; }
		public int renderQueue { get; set; }
		internal Material() { renderQueue = 2000; }
	}

	public class Renderer : Component
	{
		[NonSerialized] Material mat;
		public bool enabled { get; set; }
		public Material material { get { return mat ?? (mat = new Material()); } }
		public Renderer() { enabled = true; }
	}

	public class CanvasGroup : Component
	{
		public float alpha { get; set; }
		public bool blocksRaycasts { get; set; }
		public bool interactable { get; set; }
		public CanvasGroup() { alpha = 1; blocksRaycasts = interactable = true; }
	}

	public class GUITexture : Behaviour
	{
		public Color color { get; set; }
		public Rect pixelInset { get; set; }
		public Texture texture { get; set; }
		public GUITexture() { color = new Color(0.5f, 0.5f, 0.5f, 0.5f); }
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
	}

	public class AudioSource : Behaviour
	{
		bool playing, paused;
		double started;
		float offset;
		public AudioClip clip;
		public bool ignoreListenerPause, loop, mute, playOnAwake = true;
		public float maxDistance = 500, minDistance = 1, spread;
		float vol = 1;
		public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
		public int priority = 128;
		public AudioRolloffMode rolloffMode;
		public bool isPlaying { get { return playing && clip != null && (loop || Time.real - started + offset < clip.length); } }
		public float time { get { return clip == null ? 0 : (float)(Time.real - started + offset) % clip.length; } set { offset = value; started = Time.real; } }
		public void Play() { playing = true; paused = false; started = Time.real; offset = 0; }
		public void Pause() { if (isPlaying) { offset = time; paused = true; } playing = false; }
		public void UnPause() { if (paused) { playing = true; paused = false; started = Time.real; } }
		public void Stop() { playing = paused = false; offset = 0; }
		/// <summary>
		/// PlayOneShot and PlayClipAtPoint make no sound in this stub. Unity plays the clip.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public class AnimationState
	{
		public float speed { get; set; }
		internal AnimationState() { speed = 1; }
	}

	public class Animation : Behaviour
	{
		[NonSerialized] Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		bool playing;
		float startedAt;
		public AnimationClip clip;
		public bool isPlaying { get { return playing && clip != null && (clip.wrapMode == WrapMode.Loop || Time.time - startedAt < clip.length); } }

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState();
				return s;
			}
		}

		public bool Play()
		{
			if (clip == null) return false;
			playing = true;
			startedAt = Time.time;
			Debug.Log("Animation: " + name + " plays " + clip.name + (clip.wrapMode == WrapMode.Loop ? " (looping)" : ""));
			return true;
		}

		public void Sample() { }
	}

	public class Animator : Behaviour
	{
		internal string state = "", trigger;
		public float speed { get; set; }
		public Animator() { speed = 1; }
		public void Play(string stateName) { state = stateName; }
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
		public void SetTrigger(string name) { trigger = name; }
	}

	public class ParticleSystem : Component
	{
		internal bool playing;
		public float duration { get; set; }
		public bool enableEmission { get; set; }
		/// <summary>
		/// particleCount is always 0 here. Unity returns the number of live particles.
		/// </summary>
		public int particleCount { get { return 0; } }
		public ParticleSystem() { duration = 5; enableEmission = true; }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	public class ParticleEmitter : Component
	{
		internal int emitted;
		public void Emit(int count) { emitted += count; }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>
		/// If no enabled camera has the MainCamera tag, this stub returns the first enabled camera
		/// it finds, whereas Unity returns null.
		/// </summary>
		public static Camera main
		{
			get
			{
				Camera any = null;
				foreach (Object o in EngineHost.FindAll(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (!c.enabled) continue;
					if (c.go.tag == "MainCamera") return c;
					if (any == null) any = c;
				}
				return any;
			}
		}

		/// <summary>
		/// The mapping treats the camera as orthographic and ignores perspective, which Unity
		/// applies to perspective cameras.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(v.x / (2 * orthographicSize * aspect) + 0.5f, v.y / (2 * orthographicSize) + 0.5f, v.z);
		}
	}
}
