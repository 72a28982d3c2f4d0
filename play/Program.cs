using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using UnityEngine;

// The start: registers the scenes, runs the frame loop and takes typed commands.
//   dotnet run --project play -- [--data DIR] [--cloud DIR] [--pc] [--debug]
public class Runner
{
	public int Settle = 30;           // frames stepped after an input command so the game reacts
	public bool Done { get; private set; }

	readonly StringBuilder output = new StringBuilder();
	static Tee tee;

	public static int Main(string[] args)
	{
		Runner r = new Runner(args);
		Console.WriteLine("scene: " + Application.loadedLevelName);
		string line;
		while (!r.Done && (line = Console.ReadLine()) != null)
			r.Do(line);
		return 0;
	}

	public Runner(params string[] args)
	{
		output.Clear();
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".orbgame");
		bool debug = false;
		string cloud = null;
		MenuScenes.Pc = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else if (args[i] == "--cloud" && i + 1 < args.Length) cloud = args[++i];
			else if (args[i] == "--pc") MenuScenes.Pc = true;
			else if (args[i] == "--debug") debug = true;
			else if (args[i] == "--settle" && i + 1 < args.Length) Settle = int.Parse(args[++i]);
			else throw new ArgumentException("unknown option " + args[i]);
		}
		Directory.CreateDirectory(data);
		if (tee == null) Console.SetOut(tee = new Tee(Console.Out));
		tee.Runner = this;

		EngineHost.Reset();
		EngineHost.PersistentDataPath = data;
		EngineHost.DebugBuild = debug;
		FreshStatics();
		CloudStorage.Folder = cloud;
		MenuScenes.Register();
		LevelScenes.Register();
		EngineHost.LoadScene("Title");
		EngineHost.Step(60);
		StartOutput = output.ToString();
	}

	public string StartOutput { get; private set; }   // what the start printed up to the main menu

	static Dictionary<FieldInfo, object> initial;

	// Each run starts as a new process would: the game's static fields go back to their first values
	// and the saved progress is read again from this run's data folder.
	static void FreshStatics()
	{
		const BindingFlags S = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		if (initial == null)
		{
			// Reading every static runs the game's type initializers; the progress loads from this run's folder.
			initial = new Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(GameProgress).Assembly.GetTypes())
				if (!t.ContainsGenericParameters && t.Namespace != "UnityEngine")
					foreach (FieldInfo f in t.GetFields(S))
						if (!f.IsLiteral && !f.IsInitOnly)
							try { initial[f] = f.GetValue(null); } catch (TypeInitializationException) { }
			return;
		}
		foreach (KeyValuePair<FieldInfo, object> e in initial) e.Key.SetValue(null, e.Value);
		typeof(GameProgress).GetField("_localPath", S).SetValue(null, null);
		GameProgress.persistentDataPath = null;
		// The progress holder's type initializer runs again, as in a new process (reflection alone would not rerun it).
		DynamicMethod load = new DynamicMethod("LoadProgress", null, Type.EmptyTypes, typeof(GameProgress).Module, true);
		ILGenerator il = load.GetILGenerator();
		il.Emit(OpCodes.Call, typeof(GameProgress).GetNestedType("GameProgressInstance", BindingFlags.NonPublic).TypeInitializer);
		il.Emit(OpCodes.Ret);
		load.Invoke(null, null);
	}

	// Runs one typed command and returns what it printed (Debug.Log lines included).
	public string Do(string command)
	{
		output.Clear();
		string[] w = command.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return "";
		try
		{
			switch (w[0].ToLowerInvariant())
			{
				case "frames": EngineHost.Step(w.Length > 1 ? int.Parse(w[1]) : 1); break;
				case "key":
					EngineHost.SetKey(Key(w[1]), true); EngineHost.Step(1);
					EngineHost.SetKey(Key(w[1]), false); EngineHost.Step(Settle); break;
				case "hold": EngineHost.SetKey(Key(w[1]), true); EngineHost.Step(1); break;
				case "release": EngineHost.SetKey(Key(w[1]), false); EngineHost.Step(1); break;
				case "click": Click(new Vector2(Num(w[1]), Num(w[2]))); break;
				case "tilt": EngineHost.SetAcceleration(new Vector3(Num(w[1]), Num(w[2]), Num(w[3]))); EngineHost.Step(1); break;
				case "screen": Screen(); break;
				case "dialog":
					string text = command.Trim().Substring(w[0].Length).Trim();
					text = UserDialog.Buttons.Find(b => string.Equals(b, text, StringComparison.OrdinalIgnoreCase)) ?? text;
					if (!UserDialog.Press(text)) Console.WriteLine("no dialog button \"" + text + "\"");
					EngineHost.Step(Settle); break;
				case "tap": Tap(command.Trim().Substring(w[0].Length).Trim()); break;
				case "quit": Done = true; break;
				default: Console.WriteLine("commands: frames N | key K | hold K | release K | click X Y | tap TEXT | tilt X Y Z | screen | dialog TEXT | quit"); break;
			}
		}
		catch (Exception e) when (!(e is OutOfMemoryException))
		{
			Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
		}
		if (EngineHost.QuitRequested) { Done = true; Console.WriteLine("quit"); }
		return output.ToString();
	}

	static float Num(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static readonly Dictionary<string, KeyCode> keyNames = new Dictionary<string, KeyCode>(StringComparer.OrdinalIgnoreCase)
	{
		{ "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
		{ "enter", KeyCode.Return }, { "esc", KeyCode.Escape }, { "back", KeyCode.Escape },
	};

	static KeyCode Key(string name)
	{
		KeyCode k;
		if (keyNames.TryGetValue(name, out k) || Enum.TryParse(name, true, out k)) return k;
		throw new ArgumentException("unknown key " + name);
	}

	// Scene name, open dialog, shown UI, what OnGUI drew, the uGUI controls and the player and the baby in a level.
	void Screen()
	{
		Console.WriteLine("scene: " + Application.loadedLevelName);
		if (UserDialog.IsOpen)
			Console.WriteLine("dialog: " + UserDialog.Title + " | " + UserDialog.Message + " | buttons: " + string.Join(", ", UserDialog.Buttons));
		GameObject music = GameObject.Find("MusicHandler");
		if (music != null) Console.WriteLine("music: " + (music.GetComponent<AudioSource>().isPlaying ? "playing" : "stopped") + string.Format(CultureInfo.InvariantCulture, " volume {0:0.##}", music.GetComponent<AudioSource>().volume));
		foreach (string s in UI.ListShown()) Console.WriteLine("  " + s + ClickHint(s));
		foreach (string s in GUI.Drawn) Console.WriteLine("  " + s);
		MenuScenes.ListControls();
		GameObject player = GameObject.FindWithTag("Player");
		if (player != null)
		{
			Vector3 at = player.transform.position;
			StringBuilder b = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "player: {0} at ({1:0.##}, {2:0.##})", player.name, at.x, at.y));
			foreach (MonoBehaviour m in player.transform.GetComponents<MonoBehaviour>())
				foreach (string n in new[] { "Status", "Health" })
				{
					PropertyInfo pi = m.GetType().GetProperty(n);
					if (pi != null) b.Append(" " + n.ToLowerInvariant() + "=" + pi.GetValue(m));
				}
			Console.WriteLine(b);
			GameObject baby = GameObject.FindWithTag("Animal");
			if (baby != null) Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "baby: {0} at ({1:0.##}, {2:0.##}) status={3}", baby.name, baby.transform.position.x, baby.transform.position.y, baby.GetComponent<AnimalBase>().status));
			Transform cam = Camera.main.transform;
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "camera at ({0:0.##}, {1:0.##}) turned {2:0.#} zoom {3:0.##}", cam.position.x, cam.position.y, cam.eulerAngles.z, OT.view.zoom));
		}
	}

	// Where to click a listed element: its middle, origin bottom left.
	static string ClickHint(string line)
	{
		Rect r;
		return Bounds(line, out r) ? string.Format(CultureInfo.InvariantCulture, "  (click {0} {1})", Mathf.RoundToInt(r.x + r.width / 2), Mathf.RoundToInt(UnityEngine.Screen.height - r.y - r.height / 2)) : "";
	}

	// The rectangle (origin top left) of a ListShown line: kind "name" x y w h ...
	static bool Bounds(string line, out Rect r)
	{
		r = new Rect();
		int q = line.LastIndexOf('"');
		string[] n = q < 0 ? new string[0] : line.Substring(q + 1).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		float x, y, w, h;
		if (n.Length < 4 || !float.TryParse(n[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) || !float.TryParse(n[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
			|| !float.TryParse(n[2], NumberStyles.Float, CultureInfo.InvariantCulture, out w) || !float.TryParse(n[3], NumberStyles.Float, CultureInfo.InvariantCulture, out h)) return false;
		r = new Rect(x, y, w, h);
		return true;
	}

	// Clicks the middle of the first shown element whose name or text is this (case ignored): `tap start`.
	bool Tap(string name)
	{
		Rect r = new Rect();
		bool found = false;
		foreach (string line in UI.ListShown())
		{
			int a = line.IndexOf('"'), b = line.LastIndexOf('"');
			if (a >= 0 && b > a && string.Equals(line.Substring(a + 1, b - a - 1), name, StringComparison.OrdinalIgnoreCase) && Bounds(line, out r)) { found = true; break; }
		}
		if (!found) { Console.WriteLine("nothing shown called \"" + name + "\""); return false; }
		Click(new Vector2(r.x + r.width / 2, UnityEngine.Screen.height - r.y - r.height / 2));
		return true;
	}

	// Mouse down one frame, up the next (origin bottom left).
	void Click(Vector2 p)
	{
		EngineHost.SetMouse(p, true); EngineHost.Step(1);
		EngineHost.SetMouse(p, false); EngineHost.Step(Settle);
	}

	// Console writer that also keeps what the current command printed.
	class Tee : TextWriter
	{
		readonly TextWriter inner;
		public Runner Runner;
		public Tee(TextWriter inner) { this.inner = inner; }
		public override Encoding Encoding { get { return inner.Encoding; } }
		public override void Write(char c) { inner.Write(c); if (Runner != null) Runner.output.Append(c); }
		public override void Write(string s) { inner.Write(s); if (Runner != null) Runner.output.Append(s); }
		public override void Flush() { inner.Flush(); }
	}
}
