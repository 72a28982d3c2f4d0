/*
 * Base for menu components. Static fields shared by every subclass hold the common managers, the
 * screen ratios and two input locks. Static builders create sprites and buttons, scale them by the
 * screen ratios and anchor them by percentage offsets. Button presses go through ButtonAction or
 * LockedButtonAction, which play a sound and run an animation before input is released. GoToMenu
 * moves between menus by disabling the current one, recording it as previousMenu and loading and
 * enabling the target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class MenuBase : MonoBehaviour {
	
	protected const float DEFAULT_SCROLL_WIDTH = 20f;
	
	public const string font1Name = "toxica";
	public const string font1Tex  = "toxica_0.png";
	public const string font2Name = "franklin";
	public const string font2Tex  = "franklin_0.png";
	public const string font3Name = "hurry_up_menu";
	public const string font3Tex  = "hurry_up_menu_0.png";
	
	public static float baseScreenWidth  = 960.00f;
	public static float baseScreenHeight = 640.00f;
	
	/// <summary>
	/// _bottomOffset also serves as the 0.1 s tween duration in GenericAnimateButton and as the
	/// text offset in BuildNoticeSprite, so changing it affects all three.
	/// </summary>
	protected const float _bottomOffset		= 0.10f;
	protected const float _bottomSideOffset	= 0.07f;
	protected const float _topOffset		= 0.50f;
	protected const float _centerSideOffset	= 0.20f;
	protected const float _rowHoriOffset1	= 0.16f;
	protected const float _rowHoriOffset2	= 0.38f;
	protected const float doubleCenterRelativeInsideColumn 	= 0.119583f; // CenterDoubleInside
	protected const float doubleCenterRelativeOutsideColumn	= 0.358750f; // CenterDoubleOutside
	/// <summary>
	/// Four horizontal offsets, left to right, mirrored around the center: -0.35875, -0.119583,
	/// 0.119583, 0.35875.
	/// </summary>
	protected static readonly float[] quadColumns={
		-doubleCenterRelativeOutsideColumn, // Far Left
		-doubleCenterRelativeInsideColumn,	// Middle Left
		 doubleCenterRelativeInsideColumn,	// Middle Right
		 doubleCenterRelativeOutsideColumn, // Far Right
	};
	
	/// <summary>
	/// A pressed button shrinks to this scale, CreateBackButton uses it to shrink the back button,
	/// and GenericUpDownAnimateButton uses it to size the highlighted touch area.
	/// </summary>
	protected const float buttonTapScale = 0.9f;
	
	protected enum ShowState {
		None = 0,
		Primary,
		Secondary
	}
	protected static readonly UIEdgeOffsets buttonTouchOffsets = new UIEdgeOffsets(0);
	
	protected const float _bottomExtraOffset = -0.12f;
	protected const float _sideExtraOffset   = -0.09f;
	
	protected const float _fadeTime = 0.5f;
	
	protected static MenuBase previousMenu = null;
	protected static ModeSelect    _modeSelect;
	protected static DarkenedGUI   _darkGui;
	protected static CrowmartMenu  _crowmartMenu;
	protected static MainMenu      _mainMenu;
	protected static GenericSoundScript _menuSound;
	protected static MusicHandler _musicHandler;
	protected static UIToolkit _manager;
	protected static UIToolkit _commonManager;
	
	/// <summary>
	/// The smaller ratio makes a scaled element fit both dimensions; with WidthRatio 2 and
	/// HeightRatio 1.5 the factor is 1.5.
	/// </summary>
	protected static float ScaleFactorToFit { get { return Mathf.Min(WidthRatio, HeightRatio); } }
	/// <summary>
	/// Both ratios default to 0, so builders called before they are set produce zero-sized sprites.
	/// </summary>
	protected static float WidthRatio;
	protected static float HeightRatio;
	
	/// <summary>
	/// ConsumeBack clears this for one frame so a back press that switched menus is not handled
	/// again by the newly enabled menu.
	/// </summary>
	protected static bool backAllowed;
	protected static Vector3 _buttonLockedAniMove = new Vector3(10, 0, 0);
	/// <summary>
	/// This is a global lock: while any button animation from ButtonAction or LockedButtonAction
	/// runs, presses on all other buttons are dropped, not queued.
	/// </summary>
	protected static bool inputAllowed = true;
	
	public Transform cameraTarget;
	protected ShowState state;
	
	/// <summary>
	/// The component starts disabled so Update does not poll input until GoToMenu enables it.
	/// Resetting the static backAllowed here affects every menu.
	/// </summary>
	protected virtual void Awake() {
		state = ShowState.None;
		backAllowed = true;
		enabled = false;
	}
	
	protected virtual void Update() {
		if(backAllowed) {
			if(Input.GetKeyDown(KeyCode.Escape) || InControl.InputManager.ActiveDevice.Action2.WasPressed) {
				GoBack();
			}
		}
	}
	
	protected static IEnumerator ConsumeBack() {
		backAllowed = false;
		yield return new WaitForEndOfFrame();
		backAllowed = true;
	}
	
	public abstract void Load();
	
	protected abstract void GoBack();
	
	/// <summary>
	/// This menu is disabled first so its Update stops. ConsumeBack still runs on it, because a
	/// disabled behaviour keeps its coroutines. The target is loaded before it is enabled.
	/// </summary>
	protected void GoToMenu(MenuBase menu) {
		enabled = false;
		previousMenu = this;
		state = ShowState.None;
		StartCoroutine(ConsumeBack());
		menu.Load();
		menu.enabled = true;
	}
	
	/// <summary>
	/// Backgrounds use the larger ratio so they cover the screen and crop any overflow; with ratios
	/// 2 and 1.5 the sprite doubles.
	/// </summary>
	protected static UISprite SetupBackground(UISprite sprite) {
		float scalar = Mathf.Max(WidthRatio, HeightRatio);
		sprite.setSize(sprite.width * scalar, sprite.height * scalar);
		sprite.positionCenter();
		return sprite;
	}
	
	/// <summary>
	/// The sprite's current size is multiplied, so a second call compounds the scaling.
	/// </summary>
	public static void ScaleToFit(UISprite sprite) {
		float scaler = ScaleFactorToFit;
		sprite.setSize(sprite.width * scaler, sprite.height * scaler);
	}
	
	public static UISprite BuildNoticeSprite(	UISprite parent, 
												UIText font, 
												LinkedList<UITextInstance> textDestructables, 
												UIToolkit manager, 
												float xPosAdjust,
												float yPosAdjust, 
												int depth,
												float scaler=1) {
		
		// The sprite is anchored to the parent's top right, and scaler enlarges both the sprite
		// and the "!" text.
		UISprite notificationSprite = BuildSprite(manager, "notification.png", UIxAnchor.Left, UIyAnchor.Top, 0f, 0f, depth);
		notificationSprite.setSize(notificationSprite.width * scaler, notificationSprite.height * scaler);
		notificationSprite.parentUIObject = parent;
		notificationSprite.positionFromTopRight(yPosAdjust, xPosAdjust, UIyAnchor.Center, UIxAnchor.Center);
		UITextInstance notificationText = font.addTextInstance("!", 0f, 0f, 1f * ScaleFactorToFit * scaler, depth - 1, Color.gray, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		// The text is parented to the sprite only so it can be centred on it, then reparented so
		// it follows parent. The caller must destroy it through textDestructables.
		notificationText.parentUIObject = notificationSprite;
		notificationText.positionFromCenter(_bottomOffset, 0f, UIyAnchor.Center, UIxAnchor.Center);
		notificationText.parentUIObject = parent;
		textDestructables.AddLast(notificationText);
		return notificationSprite;
	}
	
	/// <summary>
	/// duration is the length of the press and release scale tweens.
	/// </summary>
	protected static void GenericUpDownAnimateButton(UIButton sender, float duration = 0.05f) {
		// Handlers are added with +=, so calling this twice on one button stacks the tweens.
		sender.onTouchDown += delegate(UIButton button) {
			button.scaleTo(duration, new Vector3(buttonTapScale, buttonTapScale, buttonTapScale), Easing.Linear.easeInOut);
		};
		
		// The touch area grows by half the shrink on each side, so the shrunken button keeps about
		// its original hit area; a button 100 high gets (100 - 90) / 2 = 5 extra at the top and
		// bottom.
		int heightOffset = Mathf.RoundToInt((sender.height - sender.height * buttonTapScale) / 2);
		int widthOffset  = Mathf.RoundToInt((sender.width - sender.width * buttonTapScale) / 2);
		
		sender.highlightedTouchOffsets = new UIEdgeOffsets(	sender.normalTouchOffsets.top 		+ heightOffset,
															sender.normalTouchOffsets.left 		+ widthOffset,
															sender.normalTouchOffsets.bottom 	+ heightOffset,
															sender.normalTouchOffsets.right 	+ widthOffset);
		
		sender.onTouchUp += delegate(UIButton button) {
			button.scaleTo(duration, Vector3.one, Easing.Linear.easeInOut);
		};
	}
	
	protected static UIAnimation GenericAnimateButton(UIButton sender, float animateScaler = 1.1f) {
		UIAnimation animation;
		// The button grows from 1 to animateScaler over 0.1 s and autoreverses back; z stays 1.
		animation = sender.scaleFromTo(_bottomOffset, Vector3.one, new Vector3(animateScaler, animateScaler, 1), Easing.Bounce.easeOut);
		animation.autoreverse = true;
		return animation;
	}
	
	protected static UIAnimation LockedAnimateButton(UIButton sender) {
		// The button jumps 10 units left, scaled by ScaleFactorToFit, then eases back to where it
		// was, which gives a shake.
		return sender.positionFromTo(0.15f, sender.position - _buttonLockedAniMove * ScaleFactorToFit, sender.position, Easing.Exponential.easeInOut);
	}
	
	protected static void ButtonAction(UIButton button, System.Action callback) {
		if(inputAllowed) {
			button.disabled = true;
			inputAllowed = false;
			
			_menuSound.PlayGenericSound("ButtonPress");
			
			// The lock is released before callback runs, so a menu opened by callback can take
			// input at once.
			GenericAnimateButton(button).onComplete = new System.Action(() => {
				inputAllowed = true;
				button.disabled = false;
				callback();
			});
		}
	}
	
	protected static void LockedButtonAction(UIButton button) {
		if(inputAllowed) {
			button.disabled = true;
			inputAllowed = false;
			
			_menuSound.PlayGenericSound("ButtonLock");
			
			LockedAnimateButton(button).onComplete = new System.Action(() => {
				inputAllowed = true;
				button.disabled = false;
			});
		}
	}
	
	/// <summary>
	/// The same sprite name is used for the normal and highlighted states. The offsets are
	/// percentages of the parent, applied to the button's center.
	/// </summary>
	public static UIButton BuildButton(UIToolkit manager, string spriteName, UIxAnchor xAlign=UIxAnchor.Center, UIyAnchor yAlign=UIyAnchor.Center, float x=0, float y=0, int depth=0, int touchOffsets=5) {
		UIButton sprite = UIButton.create(manager, spriteName, spriteName, 0, 0, depth);
		ScaleToFit(sprite);
		sprite.autoRefreshPositionOnScaling = false;
		UIAnchorInfo anchorInfo = sprite.anchorInfo;
		anchorInfo.ParentUIxAnchor = xAlign;
		anchorInfo.ParentUIyAnchor = yAlign;
		anchorInfo.UIxAnchor = UIxAnchor.Center;
		anchorInfo.UIyAnchor = UIyAnchor.Center;
		anchorInfo.OffsetX = x;
		anchorInfo.OffsetY = y;
		anchorInfo.UIPrecision = UIPrecision.Percentage;
		sprite.anchorInfo = anchorInfo;
		sprite.refreshPosition();
		sprite.centerize();
		// The default touch margin is 5 on every edge; CreateBackButton widens it to 12.
		sprite.normalTouchOffsets = new UIEdgeOffsets(touchOffsets);
		
		return sprite;
	}
	
	protected static UISprite BuildSprite(UIToolkit manager, string spriteName, UIxAnchor xAlign, UIyAnchor yAlign, float x=0, float y=0, int depth=0) {
		UISprite sprite = manager.addSprite(spriteName, 0, 0, depth);
		ScaleToFit(sprite);
		sprite.autoRefreshPositionOnScaling = false;
		UIAnchorInfo anchorInfo = sprite.anchorInfo;
		anchorInfo.ParentUIxAnchor = xAlign;
		anchorInfo.ParentUIyAnchor = yAlign;
		anchorInfo.UIxAnchor = UIxAnchor.Center;
		anchorInfo.UIyAnchor = UIyAnchor.Center;
		anchorInfo.OffsetX = x;
		anchorInfo.OffsetY = y;
		anchorInfo.UIPrecision = UIPrecision.Percentage;
		sprite.anchorInfo = anchorInfo;
		sprite.refreshPosition();
		sprite.centerize();
		
		return sprite;
	}
	
	/// <summary>
	/// With a callback the button gets the press tween and ButtonAction. Without one it only gives
	/// locked feedback: a sound and a shake, and no action.
	/// </summary>
	protected static UIButton AttatchAnimations(UIButton button, System.Action callback = null, float duration = 0.05f) {
		if(callback != null) {
			GenericUpDownAnimateButton(button, duration);
			button.onTouchUpInside += delegate(UIButton b) {
				ButtonAction(b, callback);
			};
		} else {
			button.onTouchUpInside += LockedButtonAction;
		}
		return button;
	}
	
	protected UIButton CreateBackButton(UIToolkit manager, string spriteName, int depth=0) {
		UIButton button = BuildButton(manager, spriteName, UIxAnchor.Center, UIyAnchor.Center, 0f, 0f, depth);
		button.normalTouchOffsets = new UIEdgeOffsets(12);
		button.setSize(button.width * buttonTapScale, button.height * buttonTapScale);
		button = AttatchAnimations(button, GoBack);
		// The negative bottom offset places the back button partly below the bottom-left anchor.
		button.positionFromBottomLeft(-_bottomOffset, _bottomSideOffset, UIyAnchor.Center, UIxAnchor.Center);
		return button;
	}
	
	/// <summary>
	/// The new toolkit is a child of UI.instance on its layer and shares the first toolkit's
	/// material. Textures load here only when loadTextures is true.
	/// </summary>
	protected UIToolkit CreateUIToolkit(string objectName, string texturePackName, bool loadTextures=false) {
		GameObject newObj = new GameObject(objectName);
		newObj.transform.parent = UI.instance.transform;
		newObj.layer = UI.instance.layer;
		UIToolkit manager = newObj.AddComponent<UIToolkit>();
		manager.material = UI.firstToolkit.material;
		manager.texturePackerConfigName = texturePackName;
		if(loadTextures) manager.loadTextureAndPrepareForUse();
		return manager;
	}
}
