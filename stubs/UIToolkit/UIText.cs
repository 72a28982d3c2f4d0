// Stand-in for the UIToolkit plug-in: bitmap fonts with plain fixed metrics (each character 16 px wide and each line 32 px high at text scale 1) and text instances.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UITextAlignMode { Left = 0, left = 0, Center = 1, Right = 2 }
public enum UITextVerticalAlignMode { Top = 0, top = 0, Center = 1, Middle = 1, middle = 1 }
public enum UITextLineWrapMode { WordWrapOnly = 1, wrapText = 1, MinimumLength = 2, Pixels = 3 }

public class UIText
{
	internal const float CharWidth = 16, LineHeight = 32;
	internal UIToolkit _manager;
	internal string _font;

	public float lineSpacing { get; set; }
	public float lineWrapWidth { get; set; }
	public UITextLineWrapMode wrapMode { get; set; }

	/// <summary>
	/// This stub loads nothing. textureName is ignored and no font file is read, so every glyph
	/// gets the fixed metrics. The plug-in instead reads glyph sizes from the font's definition
	/// file and looks up its texture.
	/// </summary>
	public UIText(UIToolkit manager, string fontName, string textureName)
	{
		_manager = manager;
		_font = fontName;
		lineSpacing = 1;
	}

	public UIText(string fontName, string textureName) : this(UI.firstToolkit, fontName, textureName)
	{
	}

	public UITextInstance addTextInstance(string text, float xPos, float yPos, float scale = 1, int depth = 1, Color? color = null, UITextAlignMode alignMode = UITextAlignMode.Left, UITextVerticalAlignMode verticalAlignMode = UITextVerticalAlignMode.Top)
	{
		UITextInstance t = new UITextInstance(this, text, scale);
		t.color = color ?? Color.white;
		t.alignMode = alignMode;
		t.verticalAlignMode = verticalAlignMode;
		t.position = new Vector3(xPos, -yPos, depth);
		if (_manager != null)
			_manager.remember(t);
		return t;
	}

	// Breaks the text into lines: at newlines, and at spaces when a wrap mode and width are set.
	internal List<string> lines(string text, float textScale)
	{
		List<string> result = new List<string>();
		int max = (int)wrapMode != 0 && lineWrapWidth > 0 ? Math.Max(1, (int)(lineWrapWidth / (CharWidth * textScale))) : int.MaxValue;
		foreach (string para in text.Split('\n'))
		{
			string line = "";
			foreach (string word in para.Split(' '))
			{
				if (line.Length > 0 && line.Length + 1 + word.Length > max)
				{
					result.Add(line);
					line = word;
				}
				else
					line = line.Length > 0 ? line + " " + word : word;
			}
			result.Add(line);
		}
		return result;
	}
}

public class UITextInstance : UIObject
{
	UIText _font;
	string _text = "";
	float _textScale, _spacing = 1;
	int _lines = 1, _chars;

	internal UITextInstance(UIText font, string text, float textScale)
	{
		_font = font;
		_textScale = textScale;
		_label = "text";
		this.text = text;
	}

	public UIToolkit manager { get { return _font._manager; } }
	public float textScale { get { return _textScale; } }
	public int depth { get { return Mathf.RoundToInt(position.z); } set { zIndex = value; } }
	public float xPos { get { return position.x; } }
	public float yPos { get { return position.y; } }

	public string text
	{
		get { return _text; }
		set
		{
			_text = value ?? "";
			List<string> l = _font.lines(_text, _textScale);
			_lines = l.Count;
			_chars = 0;
			foreach (string s in l)
				_chars = Math.Max(_chars, s.TrimEnd().Length);
			_spacing = _font.lineSpacing;
			changed();
		}
	}

	public override float width { get { return _chars * UIText.CharWidth * _textScale * scale.x; } }
	public override float height { get { return UIText.LineHeight * _textScale * (1 + (_lines - 1) * _spacing) * scale.y; } }

	// Alignment moves the text's pivot; a text still where its anchor put it is placed again around the new pivot.
	public UITextAlignMode alignMode
	{
		set
		{
			_pivotX = value == UITextAlignMode.Left ? 0 : value == UITextAlignMode.Right ? 1 : 0.5f;
			if (_anchored && !_moved)
				refreshPosition();
		}
	}

	public UITextVerticalAlignMode verticalAlignMode
	{
		set
		{
			_pivotY = value == UITextVerticalAlignMode.Top ? 0 : 0.5f;
			if (_anchored && !_moved)
				refreshPosition();
		}
	}

	public void setColorForAllLetters(Color color)
	{
		this.color = color;
	}

	public void destroy()
	{
		if (_destroyed)
			return;
		if (manager != null)
			manager.forget(this);
		destroyClient();
	}
}
