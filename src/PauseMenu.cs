/*
 * Shared base for a level's in-game HUD and menus. It tracks a three-state pause machine (Playing,
 * Paused, End) that freezes and restores Time.timeScale, audio, screen sleep, replay recording and
 * tutorial overlays. It also builds the scaled menu widgets that subclasses lay out:
 * press-animated buttons, end-screen share buttons that award orbs, heart sprites and letterbox
 * bars. Subclasses set ScaleFactor and supply visibility, tips, the pause, win and lose menus, and
 * the heart add and remove steps through the abstract members. Awake must run before Start, and
 * kitManager must be set (or Start must run) before any builder that reads it directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using InControl;
using UnityEngine;

[RequireComponent(typeof(GenericSoundScript))]
public abstract class PauseMenu : MonoBehaviour
{
	protected const float slideInDuration = 0.25f;
	protected const float winScreenPopupDuration = 0.5f;
	protected const float winScreenPointDuration = 0.5f;
	/// <summary>
	/// Built from the later const DEATH_MENU_GRAY_VALUE; C# consts are resolved at compile time, so
	/// declaration order does not matter here.
	/// </summary>
	protected static readonly Color DEATH_MENU_GREY = new Color(DEATH_MENU_GRAY_VALUE, DEATH_MENU_GRAY_VALUE, DEATH_MENU_GRAY_VALUE);
	
	protected static readonly Color WIN_MENU_GREY = new Color(WIN_MENU_GREY_VALUE, WIN_MENU_GREY_VALUE, WIN_MENU_GREY_VALUE);

	private const float letterBoxSize = 50;
	protected const float tipDuration = 3;
	private const float screenFadeDuration = 2;
	/// <summary>
	/// ShowEnd resets the stored review-prompt minutes on a win only once this many minutes have
	/// accumulated.
	/// </summary>
	private const int minutesBetweenReviewPrompts = 30;

	protected const int EVERYPLAY_FACECAM_SIDE = 52;

	/// <summary>
	/// Start scale of a heartbeat; AnimateHeart bounces the first heart from 1.2 back to 1.
	/// </summary>
	private static readonly Vector3 heartAnimation = new Vector3(1.2f, 1.2f, 0.0f);
	/// <summary>
	/// Y scale of zero collapses a letterbox bar to no height while keeping its width; UnLetterBox
	/// returns the bars here.
	/// </summary>
	private static readonly Vector3 letterBoxDefault = new Vector3(1f, 0f, 1f);

	// --- Static Members

	protected const string ORB_CURRENCY_SPRITE_NAME = "orb_crowmart.png";
	private const string BACKING_SPRITE_NAME = "button_backing.png";
	private const string EVERYPLAY_SPRITE_NAME = "everyplay.png";
	private const string FACEBOOK_SPRITE_NAME = "facebook.png";
	private const string TWITTER_SPRITE_NAME = "twitter.png";
	
	
	protected static readonly Vector3 PULSE_SECONDARY = new Vector3(PULSE_VALUE, PULSE_VALUE, PULSE_VALUE);
	
	private const float buttonPressTime = 0.05f;
	protected const float buttonPressScaleFactor = 0.9f; 
	/// <summary>
	/// Target scale while a button is held; EnsureTapArea and BuildMenuButton widen the highlighted
	/// touch area by the margin this shrink leaves.
	/// </summary>
	private static readonly Vector3 buttonPressScale = new Vector3(buttonPressScaleFactor, buttonPressScaleFactor, buttonPressScaleFactor);

	/// <summary>
	/// Multiplier applied to every pixel size and offset built here; set by subclasses, so builders
	/// called before it is set produce zero-sized or misplaced widgets.
	/// </summary>
	public static float ScaleFactor { get; protected set; }

	protected const float DEATH_MENU_GRAY_VALUE = 0.227451f;

	protected const float WIN_MENU_GREY_VALUE = 0.7568628f;

	protected const int END_MENU_MINUMUM_TAP_AREA = 88;

	protected const float PULSE_VALUE = 2f;

	protected const float END_GRADIENT_SIZE = 0.5f;

	protected const float END_GRADIENT_OFFSET = -0.25f;

	public delegate void PauseMenuEvent();
	public event PauseMenuEvent OnPause;
	public event PauseMenuEvent OnUnpause;

	public event Action ShareReplayUploadStarted;

	/// <summary>
	/// End is terminal: ShowEnd only leaves Playing, and TogglePause and PauseGame ignore End.
	/// </summary>
	private enum PauseState
	{
		Playing, Paused, End
	}
	public UIToolkit kitManager;

	/// <summary>
	/// Falls back to UI.firstToolkit and caches it, so later reads of kitManager also see the
	/// fallback.
	/// </summary>
	public UIToolkit GetManager
	{
		get
		{
			if (kitManager == null)
			{
				kitManager = UI.firstToolkit;
			}

			return kitManager;
		}
	}

	public static string analyticsFullPlayEventName;
	private bool _pauseButtonVisible;
	public bool PauseButtonVisible
	{
		get
		{
			return _pauseButtonVisible;	
		}
		// Stores the flag and forwards it to the subclass's PauseButtonVisibility so the sprite
		// and the cached value stay in step.
		set
		{
			_pauseButtonVisible = value;
			PauseButtonVisibility = value;
		}
	}

	public bool _pausable = true;
	public bool Pausable
	{
		get
		{
			return _pausable;
		}
		// Turning pausing back on replays a pause that OnApplicationPause requested while pausing
		// was off; PauseGame clears pauseRequested.
		set
		{
			_pausable = value;
			PauseButtonVisible = value;
			
			if(value && pauseRequested)
			{
				PauseGame();
			}
		}
	}

	public bool UIVisible {
		// Write-only: hides or shows every heart and the subclass's game menu together.
		set
		{
			bool hidden = !value;
			foreach(var heart in hearts)
			{
				heart.hidden = hidden;
			}
			GameMenuVisibility = value;
		}
	}

	protected LinkedList<UISprite> hearts;
	protected GenericSoundScript sound;
	protected int tipCount;
	public PauseScreen pauseScreen;
	public EndScreen deathScreen;

	protected int startingOrbCount;

	private PauseState pauseState;
	private float timeScale;
	private MusicHandler music;
	private UIAnimation heartbeat;
	private bool pauseRequested;
	private BlurEffect blur;
	private bool previousPauseButtonVisible;

	private int lastKnownOrbCount;
	private int animateEndMenuOrbChangeCount;
	private UISprite screenCover;
	private UISprite topLetterBox;
	private UISprite bottomLetterBox;

	/// <summary>
	/// Touch down shrinks the button to 0.9 over 0.05 s and touch up bounces it back to 1. Only a
	/// release inside runs the callback, followed by the click sound, so a drag-off gives visual
	/// feedback without acting.
	/// </summary>
	public static void BuildPressActions(UIButton button, GenericSoundScript soundManager, Action callback)
	{
		button.onTouchDown += b => 
			b.manager.StartCoroutine(new UIAnimation(b, buttonPressTime, UIAnimationProperty.Scale, b.scale, buttonPressScale, Easing.Linear.easeInOut).animate());

		button.onTouchUp += b => 
			b.manager.StartCoroutine(new UIAnimation(b, buttonPressTime, UIAnimationProperty.Scale, b.scale, Vector3.one, Easing.Bounce.easeOut).animate());
		
		button.onTouchUpInside += b => 
		{
			callback();
			soundManager.PlayGenericSound("ButtonClick");
		};
	}
	
	/// <summary>
	/// centerize alone does not change the anchors; setting both anchors to Center and refreshing
	/// makes later pixelsFrom calls measure from the sprite's middle.
	/// </summary>
	protected static void ActuallyCenterize(UISprite sprite)
	{
		sprite.centerize();
		var info = sprite.anchorInfo;
		info.UIxAnchor = UIxAnchor.Center;
		info.UIyAnchor = UIyAnchor.Center;
		sprite.anchorInfo = info;
		sprite.refreshAnchorInformation();
	}

	protected UIButton BuildEndMenuButton(string name, UIAbstractContainer container, Action callback)
	{
		var button = BuildEndMenuButton(name, callback);
		if (container != null)
		{
			container.addChild(button);
		}

		return button;
	}

	protected UIButton BuildEndMenuButton(string name, Action callback)
	{
		return BuildEndMenuButton(kitManager, name, callback, sound);
	}

	/// <summary>
	/// Tag -4 and a tap area of at least 88 scaled pixels are shared by every end-menu button. Auto
	/// repositioning on scale is turned off so the press shrink does not move the button.
	/// </summary>
	protected static UIButton BuildEndMenuButton(UIToolkit manager, string name, Action action, GenericSoundScript sound)
	{
		UIButton button = UIButton.create(manager: manager, normalSpriteName: name, highlightedSpriteName: name, tag: -4);
		button.setSize(button.width * ScaleFactor, button.height * ScaleFactor);
		button.autoRefreshPositionOnScaling = false;
		EnsureTapArea(button, END_MENU_MINUMUM_TAP_AREA * ScaleFactor);
		BuildPressActions(button, sound, action);
		
		return button;
	}

	/// <summary>
	/// Pads the touch area so it reaches size on each axis, then adds the press-shrink margin for
	/// the highlighted state. Example with ScaleFactor 1, size 88 and a 60x100 button: vertical
	/// (88-60)/2 = 14, horizontal 0. Spacers are (60-54)/2 = 3 and (100-90)/2 = 5, so the
	/// highlighted offsets become 17, 5, 17, 5.
	/// </summary>
	protected static void EnsureTapArea(UIButton button, float size)
	{
		int verticalOffset = Mathf.RoundToInt(Mathf.Max(size - Mathf.Min(button.height, size), 0.0f) / 2.0f);
		int horizontalOffset = Mathf.RoundToInt(Mathf.Max(size - Mathf.Min(button.width, size), 0.0f) / 2.0f);
		UIEdgeOffsets normalOffsets = new UIEdgeOffsets(verticalOffset, horizontalOffset, verticalOffset, horizontalOffset);
		button.normalTouchOffsets = normalOffsets;
		int verticalOffsetSpacer =  Mathf.RoundToInt((button.height - button.height * buttonPressScaleFactor) / 2.0f);
		int horizontalOffsetSpacer =  Mathf.RoundToInt((button.width - button.width * buttonPressScaleFactor) / 2.0f);
		
		button.highlightedTouchOffsets = new UIEdgeOffsets(normalOffsets.top + verticalOffsetSpacer, normalOffsets.left + horizontalOffsetSpacer, normalOffsets.bottom + verticalOffsetSpacer, normalOffsets.right + horizontalOffsetSpacer);
	}
	
	/// <summary>
	/// Positions the backing from the screen centre, then refreshes the children so they follow the
	/// backing's new position.
	/// </summary>
	protected EndMenuComplexButton BuildEndMenuComplexButton(float x, float y, Color backingTint, string iconName, UIText font, float fontScale, string text, Action action)
	{
		var button = EndMenuComplexButton.Create(kitManager, iconName, backingTint, font, fontScale, text, sound, action);
		
		button.backing.positionFromCenter(y, x);
		button.backing.centerize();

		button.icon.refreshPosition();
		button.orb.refreshPosition();
		button.caption.refreshPosition();

		return button;
	}

	protected EndMenuIconButton BuildEndMenuIconButton(float x, float y, Color backingTint, string iconName, Action action)
	{
		var button = EndMenuIconButton.Create(kitManager, iconName, 1f, backingTint, sound, action);
		
		button.backing.positionFromCenter(y, x);
		button.backing.centerize();
		
		button.icon.refreshPosition();

		return button;
	}

	/// <summary>
	/// x and y are unscaled distances from the top-right corner and are scaled here. offsets are
	/// used as given for the normal state and grown by the press margin for the highlighted state.
	/// </summary>
	protected UIButton BuildMenuButton(string spriteName, UIObject container, int x, int y, UIEdgeOffsets offsets, Action callback, float scaler = 1f)
	{
		UIButton button = UIButton.create(spriteName, spriteName);
		button.setSize(button.width * scaler * ScaleFactor, button.height * scaler * ScaleFactor);
		if (container != null)
			button.parentUIObject = container;
		button.pixelsFromTopRight(Mathf.RoundToInt(y * ScaleFactor), Mathf.RoundToInt(x * ScaleFactor));
		button.normalTouchOffsets = offsets;
		int verticalOffsetSpacer =  Mathf.RoundToInt((button.height - button.height * buttonPressScaleFactor) / 2.0f);
		int horizontalOffsetSpacer =  Mathf.RoundToInt((button.width - button.width * buttonPressScaleFactor) / 2.0f);
		
		button.highlightedTouchOffsets = new UIEdgeOffsets(offsets.top + verticalOffsetSpacer, offsets.left + horizontalOffsetSpacer, offsets.bottom + verticalOffsetSpacer, offsets.right + horizontalOffsetSpacer);
		BuildPressActions(button, sound, callback);
		
		return button;
	}
	
	/// <summary>
	/// Sprite is resized and centre-anchored before being placed, so x and y locate its middle
	/// relative to the container's top-right.
	/// </summary>
	protected UISprite BuildMenuSprite(string spriteName, UIObject container, int x, int y, int depth = 0)
	{
		UISprite sprite = kitManager.addSprite(spriteName, 0, 0, depth);
		sprite.setSize(sprite.width * ScaleFactor, sprite.height * ScaleFactor);
		ActuallyCenterize(sprite);
		sprite.parentUIObject = container;
		sprite.pixelsFromTopRight(Mathf.RoundToInt(y * ScaleFactor), Mathf.RoundToInt(x * ScaleFactor));

		return sprite;
	}

	/// <summary>
	/// Text is placed from the container's top-right using a top-centre anchor, with centred
	/// alignment.
	/// </summary>
	protected static UITextInstance BuildMenuLabel(UIText font, string text, UIObject container, int x, int y, float fontScale)
	{
		UITextInstance instance = font.addTextInstance(text, 0, 0, fontScale * ScaleFactor);
		instance.parentUIObject = container;
		instance.alignMode = UITextAlignMode.Center;
		instance.pixelsFromTopRight(Mathf.RoundToInt(y * ScaleFactor), Mathf.RoundToInt(x * ScaleFactor), UIyAnchor.Top, UIxAnchor.Center);
		return instance;
	}

	/// <summary>
	/// Three point builders: this one is parented and offset in scaled pixels from the centre, the
	/// next takes an absolute position, and the third is a tappable button that only plays sfx on
	/// touch down.
	/// </summary>
	protected static UISprite BuildWinScreenPoint(UIToolkit manager, UIObject container, string spriteName, int xOffset, int yOffset, int depth = -1)
	{
		UISprite point = manager.addSprite(spriteName, 0, 0, depth, true);
		point.setSize(point.width * ScaleFactor, point.height * ScaleFactor);
		point.parentUIObject = container;
		point.pixelsFromCenter(Mathf.RoundToInt(yOffset * ScaleFactor), Mathf.RoundToInt(xOffset * ScaleFactor));
		return point;
	}

	protected static UISprite BuildWinScreenPoint(UIToolkit manager, string spriteName, float x, float y)
	{
		UISprite point = manager.addSprite(spriteName, 0, 0, -1, true);
		point.setSize(point.width * ScaleFactor, point.height * ScaleFactor);
		point.positionFromCenter(y, x);
		return point;
	}

	protected UIButton BuildWinScreenPoint(string spriteName, float x, float y, string sfx)
	{
		UIButton point = UIButton.create(kitManager, spriteName, spriteName, tag: -4);
		point.setSize(point.width * ScaleFactor, point.height * ScaleFactor);
		point.positionFromCenter(y, x);
		point.autoRefreshPositionOnScaling = false;
		EnsureTapArea(point, END_MENU_MINUMUM_TAP_AREA * ScaleFactor);
		point.centerize();
		point.onTouchDown += button => 
		{
			sound.PlayGenericSound(sfx);
		};
		
		return point;
	}

	/// <summary>
	/// Animates an orb label from its old count to GameProgress's current count. A "+n" or negative
	/// delta text drifts one label height up or down over 2 s while fading, then destroys itself.
	/// The label then counts by one every 0.01 s. Each call bumps animateEndMenuOrbChangeCount, so
	/// an older running loop sees a mismatch and stops. Example: label "120", lastKnownOrbCount 0
	/// and 170 orbs give "+50" and 50 steps.
	/// </summary>
	protected IEnumerator AnimateEndMenuOrbChange(UIText font, UITextInstance label)
	{
		int textOrbs = int.Parse(label.text);
		// lastKnownOrbCount of 0 means no earlier animation, so the label's own text is the start.
		int startingValue = lastKnownOrbCount == 0 ? textOrbs : lastKnownOrbCount;
		int finalValue = GameProgress.instance.orbsCollected;
		int delta = finalValue - startingValue;
		int sign = Math.Sign(delta);
		string deltaText = String.Format(sign >= 0 ? "+{0}" : "{0}", delta);
		var moneyPopText = font.addTextInstance(deltaText, 0f, 0f, label.textScale, label.depth - 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Center);
		moneyPopText.parentUIObject = label;
		// Placed at the label's right edge while parented to the label, then handed to the label's
		// parent before the drift starts.
		moneyPopText.positionFromRight(0f);
		moneyPopText.parentUIObject = label.parentUIObject;
		moneyPopText.positionTo(2f, moneyPopText.localPosition + new Vector3(0, sign * label.height * ScaleFactor), Easing.Linear.easeInOut);
		moneyPopText.alphaTo(2f, 0f, Easing.Linear.easeInOut).onComplete = moneyPopText.destroy;
		lastKnownOrbCount = finalValue;
		
		int textValue = startingValue;
		int inc = Math.Sign(finalValue - textOrbs);
		int animationIndex = ++animateEndMenuOrbChangeCount;
		while (animationIndex == animateEndMenuOrbChangeCount && textValue != finalValue)
		{
			textValue += inc;
			label.text = textValue.ToString();
			yield return new WaitForSeconds(0.01f);
		}
	}

	/// <summary>
	/// After delay, cross-fades: the first sprite goes to transparent while the second goes to
	/// opaque, both over fadeSpeed seconds.
	/// </summary>
	protected IEnumerator AnimateFadeTo(UISprite firstSprite, UISprite secondSprite, float delay, float fadeSpeed)
	{
		yield return new WaitForSeconds(delay);
		
		firstSprite.alphaTo(fadeSpeed, 0, Easing.Linear.easeInOut);
		secondSprite.alphaTo(fadeSpeed, 1, Easing.Linear.easeInOut);
	}

	protected static UISprite BuildEndOrbIcon(UIToolkit manager, float x, float y)
	{
		var icon = manager.addSprite(ORB_CURRENCY_SPRITE_NAME, 0, 0, 2);
		icon.setSize(icon.width * ScaleFactor, icon.height * ScaleFactor);
		icon.positionFromCenter(y, x);
		icon.centerize();

		return icon;
	}

	/// <summary>
	/// Caption shows "+50". The reward comes from the replay-upload-started event rather than the
	/// tap. receivedReplayOrbs is captured per built button, so each button pays out once: it saves
	/// progress and animates orbText. An "Off" Everyplay preference disables and greys the backing.
	/// </summary>
	protected EndMenuComplexButton BuildEndEveryplayButton(float x, float y, Color color, UIText font, float fontScale, UITextInstance orbText)
	{
		var button = BuildEndMenuComplexButton(x, y, color, EVERYPLAY_SPRITE_NAME, font, fontScale, "+" + 50, ShareReplay);
		
		bool receivedReplayOrbs = false;
		ShareReplayUploadStarted += () =>
		{
			if(receivedReplayOrbs == false)
			{
				GameProgress.instance.orbsCollected += 50;
				GameProgress.instance.Save();
				StartCoroutine(AnimateEndMenuOrbChange(font, orbText));
				receivedReplayOrbs = true;
			}
		};

		if(UserPrefs.String["Everyplay"] == "Off")
		{
			button.backing.disabled = true;
			button.Color = Utility.UI_DISABLED_COLOR;
		}

		return button;
	}

	/// <summary>
	/// Same share action and Everyplay preference check as BuildEndEveryplayButton, but with no
	/// caption and no orb reward.
	/// </summary>
	protected EndMenuIconButton BuildEndEveryplayIconButton(float x, float y, Color color)
	{
		var button = BuildEndMenuIconButton(x, y, color, EVERYPLAY_SPRITE_NAME, ShareReplay);

		if(UserPrefs.String["Everyplay"] == "Off")
		{
			button.backing.disabled = true;
			button.Color = Utility.UI_DISABLED_COLOR;
		}

		return button;
	}

	protected EndMenuComplexButton BuildEndFacebookButton(float x, float y, Color color, UIText font, float fontScale, UITextInstance orbText, string text)
	{
		// Declared before assignment so the lambda can capture the button it belongs to.
		EndMenuComplexButton facebookButton = null;
		facebookButton = BuildEndMenuComplexButton(x, y, color, FACEBOOK_SPRITE_NAME, font, fontScale, "+" + 50, () =>
		{
			if(FacebookWrapper.IsFacebookAvailable())
			{
				// The reward runs in the share callback, which disables the button so the 50 orbs
				// cannot be earned twice from it.
				FacebookWrapper.ShareWithFacebook(text, "https://social.example/game-page", () =>
				                                  {
					facebookButton.backing.disabled = true;
					facebookButton.Color = Utility.UI_DISABLED_COLOR;
					GameProgress.instance.orbsCollected += 50;
					GameProgress.instance.Save();
					StartCoroutine(AnimateEndMenuOrbChange(font, orbText));
				});
			}
			else
			{
				UserDialog.ShowDialog("Facebook", "Currently Unavailable", "Dismiss", null, null);
			}
		});

		// Unavailable is only greyed, not disabled, so a tap still reaches the dialog branch.
		if(FacebookWrapper.IsFacebookAvailable() == false)
		{
			facebookButton.Color = Utility.UI_DISABLED_COLOR;
		}

		return facebookButton;
	}

	/// <summary>
	/// Shares without a reward or a completion callback; unavailability greys the icon and a tap
	/// shows a dialog.
	/// </summary>
	protected EndMenuIconButton BuildEndFacebookIconButton(float x, float y, Color color, string text)
	{
		EndMenuIconButton button = null;
		button = BuildEndMenuIconButton(x, y, color, FACEBOOK_SPRITE_NAME, () =>
		                                      {
			if(FacebookWrapper.IsFacebookAvailable())
			{
				FacebookWrapper.ShareFacebook(text, "https://social.example/game-page");
			}
			else
			{
				UserDialog.ShowDialog("Facebook", "Currently Unavailable", "Dismiss", null, null);
			}
		});
		
		if(FacebookWrapper.IsFacebookAvailable() == false)
		{
			button.Color = Utility.UI_DISABLED_COLOR;
		}
		
		return button;
	}

	protected EndMenuComplexButton BuildEndTwitterButton(float x, float y, Color color, UIText font, float fontScale, UITextInstance orbText, string text)
	{
		EndMenuComplexButton twitterButton = null;
		// Mirrors BuildEndFacebookButton: success disables the button and awards 50 orbs once,
		// while an unavailable service is greyed but stays tappable for the dialog.
		twitterButton = BuildEndMenuComplexButton(x, y, color, TWITTER_SPRITE_NAME, font, fontScale, "+" + 50, () =>
		{
			if(TwitterWrapper.IsTwitterAvailable())
			{
				TwitterWrapper.ShareWithTwitter(text, () =>
				{
					twitterButton.backing.disabled = true;
					twitterButton.Color = Utility.UI_DISABLED_COLOR;
					GameProgress.instance.orbsCollected += 50;
					GameProgress.instance.Save();
					StartCoroutine(AnimateEndMenuOrbChange(font, orbText));
				});
			}
			else
			{
				UserDialog.ShowDialog("Twitter", "Currently Unavailable", "Dismiss", null, null);
			}
		});
		
		if(TwitterWrapper.IsTwitterAvailable() == false)
		{
			twitterButton.Color = Utility.UI_DISABLED_COLOR;
		}
		
		return twitterButton;
	}

	/// <summary>
	/// Reward-free share, like BuildEndFacebookIconButton.
	/// </summary>
	protected EndMenuIconButton BuildEndTwitterIconButton(float x, float y, Color color, string text)
	{
		EndMenuIconButton button = null;
		button = BuildEndMenuIconButton(x, y, color, TWITTER_SPRITE_NAME, () =>
		                                {
			if(TwitterWrapper.IsTwitterAvailable())
			{
				TwitterWrapper.ShareTwitter(text);
			}
			else
			{
				UserDialog.ShowDialog("Twitter", "Currently Unavailable", "Dismiss", null, null);
			}
		});
		
		if(TwitterWrapper.IsTwitterAvailable() == false)
		{
			button.Color = Utility.UI_DISABLED_COLOR;
		}
		
		return button;
	}

	/// <summary>
	/// Each completed autoreversing pulse starts a new one with the same arguments, so the colour
	/// keeps cycling between UI_ENABLED_COLOR and pulseToColor.
	/// </summary>
	protected static void PulseSprite(UISprite sprite, float duration, Color pulseToColor)
	{
		var anim = new UIAnimation(sprite, duration, UIAnimationProperty.Color, Utility.UI_ENABLED_COLOR, pulseToColor, Easing.Sinusoidal.easeInOut, true);
		anim.autoreverse = true;
		anim.onComplete += () =>
		{
			PulseSprite(sprite, duration, pulseToColor);
		};
			
		sprite.manager.StartCoroutine(anim.animate());
	}

	/// <summary>
	/// A tinted backing button with an icon child one depth step in front of it (z - 1).
	/// </summary>
	protected class EndMenuIconButton
	{
		public UIButton backing;
		public UISprite icon;
		public Color backingTint;

		protected EndMenuIconButton(Color tint)
		{
			backingTint = tint;
		}

		private EndMenuIconButton() : this(Utility.UI_ENABLED_COLOR)
		{}
		
		public static EndMenuIconButton Create(UIToolkit manager, string iconName, float scale, Color tint, GenericSoundScript sound, Action action)
		{
			EndMenuIconButton button = new EndMenuIconButton(tint);
			
			button.backing = BuildEndMenuButton(manager, BACKING_SPRITE_NAME, action, sound);
			button.backing.color = button.backingTint;
			
			button.icon = button.backing.manager.addSprite(iconName, 0, 0, Mathf.RoundToInt(button.backing.position.z - 1));
			button.icon.setSize(button.icon.width * ScaleFactor * scale, button.icon.height * ScaleFactor * scale);
			button.icon.parentUIObject = button.backing;
			button.icon.positionCenter();
			
			return button;
		}
		
		public virtual UISprite[] Sprites
		{
			get
			{
				return new UISprite[] {backing, icon};
			}
		}

		/// <summary>
		/// The backing multiplies its own tint by value, so passing a disabled colour darkens a
		/// tinted backing but keeps its hue, while the icon takes value directly.
		/// </summary>
		public virtual Color Color
		{
			set
			{
				backing.color = backingTint * value;
				icon.color = value;
			}
		}
	}
	
	/// <summary>
	/// Adds a small orb and a caption under the icon, centred as a pair.
	/// </summary>
	protected class EndMenuComplexButton : EndMenuIconButton
	{
		public UISprite orb;
		public UITextInstance caption;

		private EndMenuComplexButton(Color tint) : base(tint)
		{}
		
		private EndMenuComplexButton() : this(Utility.UI_ENABLED_COLOR)
		{}
		
		public static EndMenuComplexButton Create(UIToolkit manager, string iconName, Color tint, UIText font, float fontScale, string captionText, GenericSoundScript sound, Action action)
		{
			EndMenuComplexButton button = new EndMenuComplexButton(tint);
			
			button.backing = BuildEndMenuButton(manager, BACKING_SPRITE_NAME, action, sound);
			button.backing.color = button.backingTint;
			
			int depth = Mathf.RoundToInt(button.backing.position.z - 1);
			button.icon = button.backing.manager.addSprite(iconName, 0, 0, depth);
			button.icon.setSize(button.icon.width * ScaleFactor, button.icon.height * ScaleFactor);
			button.icon.parentUIObject = button.backing;
			button.icon.pixelsFromCenter(Mathf.RoundToInt(-20 * ScaleFactor), 0, UIyAnchor.Center, UIxAnchor.Center);
			
			button.orb = button.backing.manager.addSprite(ORB_CURRENCY_SPRITE_NAME, 0, 0, depth, true);
			button.orb.setSize(button.orb.width * 0.3f * ScaleFactor, button.orb.height * 0.3f * ScaleFactor);
			button.orb.parentUIObject = button.backing;
			
			button.caption = font.addTextInstance(captionText, 0f, 0f, 2.2f * ScaleFactor * fontScale, 0, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Center);
			button.caption.parentUIObject = button.backing;
			button.caption.depth = depth;
			button.caption.autoRefreshPositionOnScaling = false;
			
			// Centres orb and caption side by side with a 5-pixel gap by shifting them to opposite
			// sides of centre. Example with ScaleFactor 1, orb 31 and caption 65: total 101, orb
			// offset (101-31)/2 = 35, caption offset -(101-65)/2 = -18.
			float totalLength = button.orb.width + button.caption.width + 5 * ScaleFactor;
			button.orb.pixelsFromBottom(Mathf.RoundToInt(-22 * ScaleFactor), Mathf.RoundToInt((totalLength - button.orb.width) / 2), UIyAnchor.Center, UIxAnchor.Center);
			button.caption.pixelsFromBottom(Mathf.RoundToInt(-15 * ScaleFactor), Mathf.RoundToInt(-(totalLength - button.caption.width) / 2), UIyAnchor.Center, UIxAnchor.Center);
			
			return button;
		}
		
		/// <summary>
		/// Adds the orb; the caption is a text instance and is recoloured through Color instead.
		/// </summary>
		public override UISprite[] Sprites
		{
			get
			{
				return new List<UISprite>(base.Sprites) {orb}.ToArray();
			}
		}

		public override Color Color
		{
			set
			{
				base.Color = value;
				orb.color = value;
				caption.setColorForAllLetters(value);
			}
		}
	}
	
	/// <summary>
	/// Uses real time so the 60 s wait still passes when Time.timeScale is 0. Afterwards sleep
	/// returns to the system setting; UnpauseGame sets NeverSleep.
	/// </summary>
	private static IEnumerator DelayScreenTimeout() 
	{
		var finish = Time.realtimeSinceStartup + 60;
		while (Time.realtimeSinceStartup < finish) 
		{
			yield return null;
		}
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	/// <summary>
	/// Music handler, sound, blur and the main camera must exist when Awake runs.
	/// ignoreListenerPause lets this object's sounds, such as menu clicks, play while AudioListener
	/// is paused.
	/// </summary>
	protected virtual void Awake()
	{
		pauseState = PauseState.Playing;
		music = GameObject.Find("MusicHandler").GetComponent<MusicHandler>();
		hearts = new LinkedList<UISprite>();
		sound = GetComponent<GenericSoundScript>();
		audio.ignoreListenerPause = true;
		pauseRequested = false;
		tipCount = 0;
		blur = Camera.main.GetComponent<BlurEffect>();
		_pauseButtonVisible = true;
		
		analyticsFullPlayEventName = "Play " + Application.loadedLevelName;
		// Orb count at level load, kept for subclasses to compare against at the end screen.
		startingOrbCount = GameProgress.instance.orbsCollected;
	}

	protected virtual void Start()
	{
		if (kitManager == null)
		{
			kitManager = UI.firstToolkit;
		}
		// A black cover at twice the screen size fades to clear over 2 s, giving the level a
		// fade-in; FadeScreen later reuses it.
		screenCover = kitManager.addSprite("filler.png", 0, 0, 10, true);
		screenCover.setSize(Screen.width * 2, Screen.height * 2);
		screenCover.positionCenter();
		screenCover.color = Color.black;
		FadeScreen(Color.clear, screenFadeDuration);
		
		// Bars are 1.5x screen width and start collapsed by letterBoxDefault; LetterBox expands
		// them.
		topLetterBox = kitManager.addSprite("filler.png", 0, 0, 5);
		topLetterBox.setSize(Screen.width * 1.5f, topLetterBox.height);
		topLetterBox.color = Color.black;
		topLetterBox.pixelsFromTop(-1);
		topLetterBox.scale = letterBoxDefault;

		bottomLetterBox = kitManager.addSprite("filler.png", 0, 0, 5);
		bottomLetterBox.setSize(Screen.width * 1.5f, bottomLetterBox.height);
		bottomLetterBox.color = Color.black;
		bottomLetterBox.pixelsFromBottom(-1);
		bottomLetterBox.scale = letterBoxDefault;
		
		// Subscribes to a static event; OnDestroy must remove it.
		Everyplay.UploadDidStart += HandleUploadDidStart;
		
		if(Everyplay.FaceCamIsSessionRunning()) 
		{
			Everyplay.FaceCamSetPreviewBorderWidth(1);
			Everyplay.FaceCamSetPreviewSideWidth(EVERYPLAY_FACECAM_SIDE);
			PositionFacecam();
		}
		
		FlurryWrapper.LogEvent(analyticsFullPlayEventName, true);
	}

	/// <summary>
	/// Menu or Escape pauses only from Playing and only when pausable. Otherwise it toggles, which
	/// unpauses from Paused and does nothing in End.
	/// </summary>
	protected virtual void Update()
	{
		if (InputManager.MenuWasPressed || Input.GetKeyDown(KeyCode.Escape))
		{
			if (pauseState == PauseState.Playing)
			{
				if(Pausable)
				{
					PauseGame();
				}
			}
			else
			{
				TogglePause();
			}
		}
	}
	
	/// <summary>
	/// A suspend while unpausable is remembered in pauseRequested and replayed when Pausable
	/// becomes true.
	/// </summary>
	protected virtual void OnApplicationPause(bool pause)
	{
		pauseRequested |= pause;
		if(pause)
		{
			PauseGame();
		}
		// Audio stays paused on resume while the game is paused; UnpauseGame brings it back.
		AudioListener.pause = pause || pauseState == PauseState.Paused;
	}

	protected virtual void OnDestroy()
	{
		Everyplay.StopRecording();
		
		Everyplay.UploadDidStart -= HandleUploadDidStart;
	}

	/// <summary>
	/// Starts the subclass's Tip coroutine; the returned Coroutine lets a caller yield until the
	/// tip ends.
	/// </summary>
	public Coroutine ShowTip(string text, float duration = tipDuration)
	{
		return StartCoroutine(Tip(text, duration));
	}

	/// <summary>
	/// Subclass hooks: visibility setters, the tip, controls and pause-menu display, the win and
	/// lose coroutines that ShowEnd starts, and the heart steps that ChangeHearts calls.
	/// </summary>
	protected abstract bool PauseButtonVisibility { set; }
	protected abstract bool GameMenuVisibility { set; }
	protected abstract bool MenuVisibility { set; }
	
	protected abstract void PositionFacecam();
	protected abstract IEnumerator Tip(string text, float duration);
	protected abstract void ShowControls();
	protected abstract void HideControls();
	protected abstract void ShowPauseMenu();
	protected abstract void HidePauseMenu();
	
	protected abstract IEnumerator ShowWinMenu();
	protected abstract IEnumerator ShowLoseMenu();

	protected abstract void UpdateMusicButton();
	protected abstract void AddHeart();
	protected abstract void RemoveHeart();

	public void LetterBox()
	{
		// Y scale that makes a bar 50 scaled pixels tall. Example: a 2-pixel filler frame with
		// ScaleFactor 1 gives scale 25.
		Vector3 scale = new Vector3(1, letterBoxSize * ScaleFactor / GetManager.frameForFilename("filler.png").height, 1);
		topLetterBox.scaleTo(0.5f, scale, Easing.Sinusoidal.easeOut);
		bottomLetterBox.scaleTo(0.5f, scale, Easing.Sinusoidal.easeOut);
		PauseButtonVisible = false;
		UIVisible = false;
	}
	
	public void UnLetterBox()
	{
		topLetterBox.scaleTo(0.5f, letterBoxDefault, Easing.Sinusoidal.easeOut);
		bottomLetterBox.scaleTo(0.5f, letterBoxDefault, Easing.Sinusoidal.easeOut);
		// The pause button comes back only if pausing is currently allowed.
		PauseButtonVisible = Pausable;
		UIVisible = true;
	}

	public void FadeLetterBox(Color to, float duration = screenFadeDuration)
	{
		topLetterBox.colorTo(duration, to, Easing.Linear.easeInOut);
		bottomLetterBox.colorTo(duration, to, Easing.Linear.easeInOut);
	}

	public void FadeLetterBox(float duration = screenFadeDuration)
	{
		FadeLetterBox(Color.clear, duration);
	}

	/// <summary>
	/// Animates from the cover's current colour, so successive fades chain smoothly.
	/// </summary>
	public Coroutine FadeScreen(Color fadeTo, float duration = screenFadeDuration)
	{
		return screenCover.manager.StartCoroutine(
				new UIAnimation(screenCover, duration, UIAnimationProperty.Color, screenCover.color, fadeTo, Easing.Linear.easeInOut).animate()
		);
	}

	public Coroutine FadeScreen(float duration = screenFadeDuration)
	{
		return FadeScreen(Color.black, duration);
	}

	/// <summary>
	/// Saves the current timeScale before zeroing it so UnpauseGame can restore it. It also
	/// remembers the pause button's visibility, since the pause UI may change it. A PauseScreen
	/// component, if set, replaces the subclass pause menu and disables controls.
	/// </summary>
	public void PauseGame()
	{
		if (Pausable && pauseState == PauseState.Playing)
		{
			Everyplay.PauseRecording();

			pauseRequested = false;

			if((OnPause != null))
			{
				OnPause();
			}
			
			pauseState = PauseState.Paused;
			AudioListener.pause = true;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			
			timeScale = Time.timeScale;
			Time.timeScale = 0;
			
			TutorialAnimationController[] tutorials = (TutorialAnimationController[]) FindObjectsOfType(typeof(TutorialAnimationController));
			foreach (TutorialAnimationController animation in tutorials)
			{
				animation.Visible = false;
			}

			previousPauseButtonVisible = PauseButtonVisible;
			MenuVisibility = true;
			blur.enabled = true;
			if (pauseScreen)
			{
				pauseScreen.Show();
				DisableControls();
			}
			else
			{
				ShowPauseMenu();
			}
		}
	}

	protected virtual void DisableControls()
	{
	}

	protected virtual void EnableControls()
	{
	}
	
	/// <summary>
	/// Reverses PauseGame in mirror order, restoring timeScale, the pause button and recording. It
	/// forces sleep to NeverSleep for gameplay.
	/// </summary>
	public void UnpauseGame()
	{
		if (pauseState == PauseState.Paused)
		{
			if((OnUnpause != null))
			{
				OnUnpause();
			}
			
			pauseState = PauseState.Playing;
			AudioListener.pause = false;
			PlayMusic();
			HideControls();
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			Time.timeScale = timeScale;
			
			TutorialAnimationController[] tutorials = (TutorialAnimationController[]) FindObjectsOfType(typeof(TutorialAnimationController));
			foreach (TutorialAnimationController animation in tutorials)
			{
				animation.Visible = true;
			}

			MenuVisibility = false;
			blur.enabled = false;
			if (pauseScreen)
			{
				pauseScreen.Hide();
				EnableControls();
			}
			else
			{
				HidePauseMenu();
			}

			PauseButtonVisible = previousPauseButtonVisible;

			Everyplay.ResumeRecording();
		}
	}

	public void TogglePause()
	{
		switch (pauseState)
		{
			case PauseState.Playing:
				PauseGame();
				break;
			
			case PauseState.Paused:
				UnpauseGame();
				break;
			
			default:
				break;
		}
	}

	/// <summary>
	/// Runs only from Playing, so a second call or a call while paused does nothing. Recording
	/// stops before the win or lose menu starts.
	/// </summary>
	public void ShowEnd(bool next, float rot = 0)
	{
		if(pauseState == PauseState.Playing)
		{
			pauseState = PauseState.End;

			TutorialAnimationController[] tutorials = (TutorialAnimationController[]) FindObjectsOfType(typeof(TutorialAnimationController));
			foreach (TutorialAnimationController animation in tutorials)
			{
				animation.Visible = false;
			}
			
			UIVisible = false;
			Everyplay.FaceCamSetPreviewVisible(false);
			Everyplay.StopRecording();
			
			if (next)
			{
				StartCoroutine(ShowWinMenu());
			}
			else
			{
				StartCoroutine(ShowLoseMenu());
			}

			StartCoroutine(DelayScreenTimeout());

			// Counts play time toward a review prompt only while the stored reviewed version
			// differs from the current one. Example: 25 stored minutes plus a 6-minute level gives
			// 31; a win resets it to 0, otherwise 31 is stored.
			string version = UserPrefs.String["ReviewedVersion"];

			if (version.Equals(Utility.Version) == false)
			{
				float minutesSinceReviewPrompt = UserPrefs.Float["MinutesSinceReviewPrompt"] + Time.timeSinceLevelLoad / 60;

				if (next && minutesSinceReviewPrompt > minutesBetweenReviewPrompts)
				{
					UserPrefs.Float["MinutesSinceReviewPrompt"] = 0;
				}
				else
				{
					UserPrefs.Float["MinutesSinceReviewPrompt"] = minutesSinceReviewPrompt;
				}
			}
		}
	}
	
	/// <summary>
	/// Beats only the first heart, and ignores calls while a beat is running; the completion
	/// handler clears heartbeat to allow the next one.
	/// </summary>
	public void AnimateHeart(float length)
	{
		if(hearts.Count > 0 && heartbeat == null) 
		{
			heartbeat = hearts.First.Value.scaleFromTo(length, heartAnimation, Vector3.one, Easing.Bounce.easeOut);
			heartbeat.onComplete = () => {heartbeat = null;};
		}
	}

	/// <summary>
	/// Ends the timed analytics event started in Start. Music is stopped when leaving from the
	/// pause state; progress is reverted before the loading scene takes over.
	/// </summary>
	public void LoadMainMenu()
	{
		FlurryWrapper.EndTimedEvent(analyticsFullPlayEventName);
		if(pauseState == PauseState.Paused)
		{
			music.audio.Stop();
		}
		Screen.orientation = ScreenRotationManager.preferredLandscape;
		GameProgress.Revert();
		LoadingScene.Load();
	}

	public void ReloadLevel()
	{
		FlurryWrapper.EndTimedEvent(analyticsFullPlayEventName);
		if(pauseState == PauseState.Paused)
		{
			music.audio.Stop();
		}
		GameProgress.Revert();
		LoadingScene.Load(Application.loadedLevel);
	}
	
	/// <summary>
	/// Advances only when the current level is marked completed.
	/// </summary>
	public static void LoadNextLevel()
	{
		if(GameProgress.instance[Application.loadedLevelName].completed)
		{
			PurchaseUtil.LoadNextGateOrLevel();
		}
	}
	
	/// <summary>
	/// Turning music off stops it now; turning it on only updates the button, and music restarts
	/// through PlayMusic on unpause.
	/// </summary>
	public void ToggleMusic()
	{
		UserPrefs.Boolean["Music"] = !UserPrefs.Boolean["Music"];
		if(UserPrefs.Boolean["Music"] == false)
		{
			StopMusic();
		}
		UpdateMusicButton();
	}

	public void ToggleVibrate()
	{
		if(GetVibrateButtonFunction() == true)
		{
			UpdateVibrateButton();
		}
	}

	protected virtual void UpdateVibrateButton()
	{
	}
	
	protected bool GetVibrateButtonFunction()
	{
		return false;
	}

	protected void StopMusic()
	{
		if(music != null)
		{
			music.audio.Stop();
		}
	}
	
	protected void PlayMusic()
	{
		if(music != null)
		{
			music.Play();
		}
	}

	/// <summary>
	/// Each heart sits x scaled pixels further right than the previous one. Example: x 40, xOffset
	/// 10, ScaleFactor 1, and two existing hearts give a left offset of 90. It grows in from zero
	/// scale.
	/// </summary>
	protected void AddHeart(UIToolkit toolkit, string fileName, UIObject container, int x, int xOffset, int y)
	{
		UISprite heart = toolkit.addSprite(fileName, 0, 0);
		heart.setSize(heart.width * ScaleFactor, heart.height * ScaleFactor);
		heart.parentUIObject = container;
		heart.pixelsFromTopLeft(Mathf.RoundToInt(y * ScaleFactor), Mathf.RoundToInt((x * ScaleFactor) * hearts.Count + xOffset * ScaleFactor));
		ActuallyCenterize(heart);
		
		hearts.AddLast(heart);
		
		heart.scaleFromTo(slideInDuration, Vector3.zero, Vector3.one, Easing.Linear.easeInOut);
	}

	/// <summary>
	/// Removes the last heart from the list at once, so counts stay correct during its fade. It
	/// swaps in spriteName at that frame's size, fades over 0.25 s and destroys it. Any running
	/// heartbeat is stopped first.
	/// </summary>
	protected void RemoveHeart(string spriteName)
	{
		if(hearts.Count > 0)
		{
			if(heartbeat != null)
			{
				heartbeat.stop();
			}
			
			UISprite heart = hearts.Last.Value;
			hearts.RemoveLast();
			Rect frame = heart.manager.frameForFilename(spriteName);
			heart.setSpriteImage(spriteName);
			heart.setSize(frame.width * ScaleFactor, frame.height * ScaleFactor);
			heart.alphaTo(slideInDuration, 0, Easing.Linear.easeInOut).onComplete = heart.destroy;
		}
	}
	
	/// <summary>
	/// Calls the subclass hooks once per unit; for example, delta -2 runs RemoveHeart twice, and
	/// zero does nothing.
	/// </summary>
	protected void ChangeHearts(int delta)
	{
		if(delta > 0)
		{
			for(var i=0; i<delta; ++i)
			{
				AddHeart();
			}
		}
		else if(delta < 0)
		{
			for(var i=0; i>delta; --i)
			{
				RemoveHeart();
			}
		}
	}

	/// <summary>
	/// WaitForSeconds uses scaled time, so the 5 s display stalls while the game is paused. The
	/// label then fades for 1 s and destroys itself.
	/// </summary>
	protected static IEnumerator ShowLevelName(UIText font, float scale)
	{
		var text = font.addTextInstance("Level " + Application.loadedLevelName, 0, 0, scale * ScaleFactor, 4);
		text.pixelsFromBottomRight(Mathf.RoundToInt(26 * ScaleFactor), Mathf.RoundToInt(26 * ScaleFactor));
		yield return new WaitForSeconds(5);
		text.alphaTo(1f, 0, Easing.Linear.easeInOut).onComplete = text.destroy;
	}

	protected void ShareReplay()
	{
		Everyplay.ShowSharingModal();
	}
	
	/// <summary>
	/// Forwards the upload-start notification to end-screen listeners such as the replay reward in
	/// BuildEndEveryplayButton.
	/// </summary>
	private void HandleUploadDidStart(int videoId)
	{
		if(ShareReplayUploadStarted != null)
		{
			ShareReplayUploadStarted();
		}
	}
};
