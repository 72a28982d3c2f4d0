// Stand-in for the UIToolkit plug-in: the UI singleton (touch and mouse dispatch, ListShown), the UIToolkit managers and UIElement.
// A scene needs nothing: UI.instance is found or made on first use (a GameObject "UI" with UI and, for firstToolkit, a UIToolkit),
// and every UIToolkit makes sure it exists when it wakes. Every image is a blank frame, 64x64 unless UIToolkit.FrameSizes names it.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class UIElement : MonoBehaviour
{
}

public class UIToolkit : MonoBehaviour
{
	internal static List<UIToolkit> all = new List<UIToolkit>();
	internal List<UIObject> objects = new List<UIObject>();
	internal List<ITouchable> touchables = new List<ITouchable>();
	Material _material;
	[SerializeField] string _config = "";

	// For the start: placeholder sizes by image name; any other image is a blank 64x64 frame.
	public static readonly Dictionary<string, Vector2> FrameSizes = new Dictionary<string, Vector2>();

	public int layer { get; set; }
	public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }
	public string texturePackerConfigName { get { return _config; } set { _config = value ?? ""; } }
	public Vector2 textureSize { get { return new Vector2(1024, 1024); } }

	void Awake()
	{
		join();
		_ = UI.instance;
	}

	void OnDestroy()
	{
		all.Remove(this);
	}

	internal void join()
	{
		if (!all.Contains(this))
			all.Add(this);
	}

	public void loadTextureAndPrepareForUse()
	{
		join();
	}

	public Rect frameForFilename(string filename)
	{
		Vector2 size;
		if (filename == null || !FrameSizes.TryGetValue(filename, out size))
			size = new Vector2(64, 64);
		return new Rect(0, 0, size.x, size.y);
	}

	// xPos/yPos are pixels from the top-left; with gameObjectOriginInCenter the sprite's middle is put there.
	public UISprite addSprite(string filename, int xPos = 0, int yPos = 0, int depth = 1, bool gameObjectOriginInCenter = false)
	{
		Rect f = frameForFilename(filename);
		UISprite s = new UISprite(new Rect(xPos, yPos, f.width, f.height), depth, new UIUVRect(f, textureSize));
		s._image = s._label = filename;
		if (gameObjectOriginInCenter)
		{
			s._pivotX = s._pivotY = 0.5f;
			s.position = new Vector3(xPos, -yPos, depth);
		}
		addSprite(s);
		return s;
	}

	public void addSprite(UISprite sprite)
	{
		join();
		sprite._manager = this;
		remember(sprite);
		if (sprite is ITouchable)
			addTouchable((ITouchable)sprite);
	}

	internal void remember(UIObject o)
	{
		join();
		if (!objects.Contains(o))
			objects.Add(o);
	}

	internal void addTouchable(ITouchable t)
	{
		join();
		if (!touchables.Contains(t))
			touchables.Add(t);
	}

	internal void forget(UIObject o)
	{
		objects.Remove(o);
		if (o is ITouchable)
			touchables.Remove((ITouchable)o);
	}

	internal bool shown { get { return this != null && gameObject.activeInHierarchy; } }
}

public class UI : MonoBehaviour
{
	static UI _instance;
	static UIToolkit _first;
	Dictionary<int, ITouchable> _touches = new Dictionary<int, ITouchable>();

	public static UI instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (UI)FindObjectOfType(typeof(UI));
				if (_instance == null)
					_instance = new GameObject("UI").AddComponent<UI>();
			}
			return _instance;
		}
	}

	public static UIToolkit firstToolkit
	{
		get
		{
			if (_first == null)
			{
				_first = instance.GetComponent<UIToolkit>();
				if (_first == null)
					_first = instance.gameObject.AddComponent<UIToolkit>();
			}
			return _first;
		}
	}

	public static int scaleFactor { get { return 1; } }
	public int layer { get { return gameObject.layer; } }

	void Awake()
	{
		if (_instance == null)
			_instance = this;
	}

	// Touch positions arrive with the origin bottom-left and are turned to top-left before hit tests.
	void Update()
	{
		if (_instance != this)
			return;
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch t = Input.GetTouch(i);
			Vector2 p = new Vector2(t.position.x, Screen.height - t.position.y);
			ITouchable cur;
			_touches.TryGetValue(t.fingerId, out cur);
			if (cur != null && ((UIObject)cur)._destroyed)
			{
				_touches.Remove(t.fingerId);
				cur = null;
			}
			if (t.phase == TouchPhase.Began && cur == null)
			{
				cur = topmost(p);
				if (cur == null)
					continue;
				_touches[t.fingerId] = cur;
				UIAbstractTouchableContainer c = cur as UIAbstractTouchableContainer;
				if (c != null)
				{
					c._beganTouch = t;
					c._beganPos = p;
				}
				cur.onTouchBegan(t, p);
			}
			else if (t.phase == TouchPhase.Moved && cur != null)
				cur.onTouchMoved(t, p);
			else if ((t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) && cur != null)
			{
				_touches.Remove(t.fingerId);
				cur.onTouchEnded(t, p, t.phase == TouchPhase.Ended && cur.hitTest(p));
			}
		}
	}

	// The front-most (smallest depth) visible touchable under the point; touchables inside a scrollable
	// are reached through the scrollable.
	static ITouchable topmost(Vector2 p)
	{
		ITouchable best = null;
		float z = float.MaxValue;
		foreach (UIToolkit tk in UIToolkit.all.ToArray())
		{
			if (!tk.shown)
				continue;
			foreach (ITouchable t in tk.touchables)
			{
				UIObject o = (UIObject)t;
				if (o._destroyed || t.hidden || UIAbstractTouchableContainer.nested(o))
					continue;
				o.changed();
				if (o.position.z <= z && t.hitTest(p))
				{
					best = t;
					z = o.position.z;
				}
			}
		}
		return best;
	}

	// One line per visible sprite, button, slider and text on screen, sorted top to bottom:
	// kind "name or text" x y w h (pixels, origin top-left, y down) depth N [disabled] [alpha A].
	public static List<string> ListShown()
	{
		List<KeyValuePair<Rect, string>> rows = new List<KeyValuePair<Rect, string>>();
		UIToolkit.all.RemoveAll(tk => tk == null);
		Rect screen = new Rect(0, 0, Screen.width, Screen.height);
		foreach (UIToolkit tk in UIToolkit.all)
		{
			if (!tk.shown)
				continue;
			foreach (UIObject o in tk.objects)
			{
				Rect r = o.visibleRect;
				bool button = o is ITouchable;
				if (o._destroyed || o.hidden || (o.color.a <= 0.01f && !button) || r.xMax <= 0 || r.yMax <= 0 || r.x >= screen.width || r.y >= screen.height)
					continue;
				UITextInstance text = o as UITextInstance;
				UISprite sprite = o as UISprite;
				string kind = text != null ? "text" : o is UISlider ? "slider" : button ? "button" : "sprite";
				string name = text != null ? text.text.Replace("\n", "\\n") : sprite._image ?? "(blank)";
				string line = string.Format(CultureInfo.InvariantCulture, "{0} \"{1}\" {2} {3} {4} {5} depth {6}", kind, name,
					Mathf.RoundToInt(r.x), Mathf.RoundToInt(r.y), Mathf.RoundToInt(r.width), Mathf.RoundToInt(r.height), Mathf.RoundToInt(o.position.z));
				if (o is UIButton && ((UIButton)o).disabled)
					line += " disabled";
				if (o.color.a < 0.99f)
					line += " alpha " + o.color.a.ToString("0.##", CultureInfo.InvariantCulture);
				rows.Add(new KeyValuePair<Rect, string>(r, line));
			}
		}
		rows.Sort((a, b) => a.Key.y != b.Key.y ? a.Key.y.CompareTo(b.Key.y) : a.Key.x.CompareTo(b.Key.x));
		List<string> result = new List<string>();
		foreach (KeyValuePair<Rect, string> row in rows)
			result.Add(row.Value);
		return result;
	}
}
