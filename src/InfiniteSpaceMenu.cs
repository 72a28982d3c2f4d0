/*
 * Builds and tears down the infinite-space menu screen. Load points the camera, selects the sprite
 * sheet named by configName, loads textures and font, then lays out buttons, headers, two playable
 * rows with scores and three medal slots per row. Every sprite or button created goes into
 * destructables and every text into textDestruct, so CleanUp can destroy the whole screen in one
 * pass. Awake must run before Load because it creates those lists. GoBack only acts once Load has
 * set the Primary state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InfiniteSpaceMenu : MenuBase
{ 
	// Sprites.
	private const string bronzeMetalName     = "infiniteSpaceMedal_BRONZE.png";
	private const string silverMetalName     = "infiniteSpaceMedal_SILVER.png";
	private const string goldMetalName       = "infiniteSpaceMedal_GOLD.png";

	/// <summary>
	/// Shared backing image from _commonManager, used both for row buttons and for medal slots.
	/// </summary>
	private const string spriteBackingName   = "button_backing.png";
	private const string backButtonName      = "back.png";
	private const string playGameLeaderboardSpriteName = "games_leaderboards_white.png";
	private const string leaderboardSpriteName = "button_Leaderboard.png";
	/// <summary>
	/// Copied into _manager.texturePackerConfigName in Load before textures are loaded, so it must
	/// be set before Load runs.
	/// </summary>
	public string configName;
	
	private UIText _font               = null;
	
	/// <summary>
	/// Holds every UISprite and UIButton Load creates (UIButton fits here, so it derives from
	/// UISprite); CleanUp destroys and empties it.
	/// </summary>
	LinkedList<UISprite> destructables;
	/// <summary>
	/// Filled only by BuildText, so every text built through it is destroyed by CleanUp even when
	/// no other reference is kept.
	/// </summary>
	LinkedList<UITextInstance> textDestruct;
	private Color scoreTextColor = new Color(.8f,.8f,.8f);
	
	// Awake.
	protected override void Awake()
	{
		base.Awake();
		// Without these, the AddLast calls in Load and its helpers would throw a
		// NullReferenceException.
		destructables = new LinkedList<UISprite>();
		textDestruct  = new LinkedList<UITextInstance>();
	}

	// Go back.
	protected override void GoBack()
	{
		// Any state other than Primary, including before Load finishes, makes back do nothing.
		switch( state )
		{
		case ShowState.Primary :
			// Shut down this menu and enable the prior.
			CleanUp();
			// CleanUp runs first so this menu's sprites and texts are gone before the mode select
			// menu is shown.
			GoToMenu(_modeSelect);
			break;
		}
	}

	// Called for first time set up of the menu.
	public override void Load()
	{
		// Convert the cameraTarget from our world position to the GUI position.
		((CameraOrthelloSmoothMoveToPosition)Camera.main.GetComponent(typeof(CameraOrthelloSmoothMoveToPosition))).target = cameraTarget.position;
		
		// Get the sprite configuration to use.
		_manager.texturePackerConfigName = configName;
		
		// Load the textures.
		_manager.loadTextureAndPrepareForUse();
		
		// Load the font.
		_font = new UIText(_commonManager, font1Name, font1Tex);

		// Drives the row 1 score label and which row 1 medals are shown.
		int bestScore = GameProgress.instance.longestSpace;

		
		// Row 2 score stays 0, so its medals appear only for a threshold of 0 or less.
		int bestScore2 = 0;

		// Back button.
		destructables.AddLast(CreateBackButton(_commonManager, backButtonName, -1));
		
		// Leaderboard button.
		UIButton leaderboardButton               = 
			BuildButton(_manager,
			            leaderboardSpriteName,
			            UIxAnchor.CENTER,
			            UIyAnchor.MIDDLE,
			            0.0f,0,0);
		IPositionablePositioningExtensions.positionFromBottomRight(leaderboardButton, -0.1f, -0.07f);
		// Tapping only shows a dialog; no leaderboard is opened.
		AttatchAnimations(leaderboardButton,()=>{
			UserDialog.ShowDialog("Leaderboards", "Leaderboards not available on this platform.", "Ok", null, null);
			return;
		});
		destructables.AddLast(leaderboardButton);
		// The title's x position is reused below to line up both row backings.
		UITextInstance zenTitle   = BuildText("INFINITE\nSPACE",
		                                      1.0f,
		                                      Color.gray,
		                                      -2,
		                                      0.0f,
		                                      0.0f);
		IPositionablePositioningExtensions.positionFromTop(zenTitle, 0.025f, -0.38f);
		
		UITextInstance scoreText   = BuildText("HIGH\nSCORE",
		                                       1.0f,
		                                       Color.white,
		                                       -2,
		                                       0.0f,
		                                       0.0f);
		// Its x becomes the column for both row scores.
		IPositionablePositioningExtensions.positionFromTop(scoreText, 0.025f, _rowHoriOffset2);


		UITextInstance bronzeText   = BuildText("BRONZE",
		                                        1.0f,
		                                        scoreTextColor,
		                                        -2,
		                                        0.0f,
		                                        0.0f);
		// The three headers at -0.18, 0 and 0.18 fix the x columns for the medal slots of both
		// rows.
		IPositionablePositioningExtensions.positionFromTop(bronzeText, 0.055f, -0.18f);
		
		UITextInstance silverText   = BuildText("SILVER",
		                                        1.0f,
		                                        scoreTextColor,
		                                        -2,
		                                        0.0f,
		                                        0.0f);
		IPositionablePositioningExtensions.positionFromTop(silverText, 0.055f, 0.0f);
		
		UITextInstance goldText   = BuildText("GOLD",
		                                      1.0f,
		                                      scoreTextColor,
		                                      -2,
		                                      0.0f,
		                                      0.0f);
		IPositionablePositioningExtensions.positionFromTop(goldText, 0.055f, 0.18f);
		
		// Row 1		
		UIButton row1Backing       = AttatchAnimations(BuildButton(_commonManager, spriteBackingName, UIxAnchor.CENTER, UIyAnchor.MIDDLE, 0.0f,0,0),()=>{
			ScreenRotationManager.Lock();
			Screen.orientation = ScreenRotationManager.preferredPortrait;
			LoadingScene.Load("InfiniteSpace");
		},0.05f);
		destructables.AddLast(row1Backing);

		// positionFromLeft gives the row its vertical place (-0.2 here, 0.15 for row 2);
		// SetPosition then replaces only x with the title's x.
		row1Backing.positionFromLeft(-0.2f);
		row1Backing.SetPosition(new Vector2(zenTitle.position.x,row1Backing.position.y));
		
		UISprite row1Image         = BuildSprite(_manager, "levelButton_S1.png", UIxAnchor.CENTER, UIyAnchor.MIDDLE );
		// Parented to the backing and centered, so the icon follows the button.
		row1Image.parentUIObject   = row1Backing;
		row1Image.positionCenter();
		destructables.AddLast(row1Image);
		
		// Row 2
		UIButton row2Backing       = AttatchAnimations(BuildButton(_commonManager, spriteBackingName, UIxAnchor.CENTER, UIyAnchor.MIDDLE, 0.0f,0,0),()=>{
			// Row 2 is a locked slot: its button only reports that it is unavailable.
			UserDialog.ShowDialog("Space Two", "Currently not available.", "Ok", null, null);
		},0.05f);
		destructables.AddLast(row2Backing);
		row2Backing.positionFromLeft(0.15f);
		row2Backing.SetPosition(new Vector2(zenTitle.position.x,row2Backing.position.y));
		
		UISprite row2Image         = BuildSprite(_manager, "LockImage.png", UIxAnchor.CENTER, UIyAnchor.MIDDLE );
		row2Image.parentUIObject   = row2Backing;
		row2Image.positionCenter();
		destructables.AddLast(row2Image);
		
		// Add scores.
		UITextInstance row1score   = BuildText(bestScore.ToString(), 
		                                       2.1f,
		                                       Color.white,
		                                       -2,
		                                       0.0f,
		                                       0.0f);
		// Score sits at the HIGH SCORE column's x and the row's y, with z forced to 0.
		row1score.position         = new Vector3(scoreText.position.x,row1Backing.position.y,0 );
		UITextInstance row2score   = BuildText(bestScore2.ToString(), 
		                                       2.1f,
		                                       Color.white,
		                                       -2,
		                                       0.0f,
		                                       0.0f);
		row2score.position         = new Vector3(scoreText.position.x,row2Backing.position.y,0 );
		
		// Each slot sits where a medal header column meets a row and is labeled with that medal's
		// required score.
		UISprite row1bronzeBacking = BuildMedalBacking(bronzeText.position.x,row1Backing.position.y, LevelMetadatas.Instance.infiniteSpace.bronze);
		UISprite row1silverBacking = BuildMedalBacking(silverText.position.x,row1Backing.position.y, LevelMetadatas.Instance.infiniteSpace.silver);
		UISprite row1goldBacking   = BuildMedalBacking(goldText.position.x  ,row1Backing.position.y, LevelMetadatas.Instance.infiniteSpace.gold);
		
		UISprite row2bronzeBacking = BuildMedalBacking(bronzeText.position.x,row2Backing.position.y, LevelMetadatas.Instance.infiniteSpace.bronze);
		UISprite row2silverBacking = BuildMedalBacking(silverText.position.x,row2Backing.position.y, LevelMetadatas.Instance.infiniteSpace.silver);
		UISprite row2goldBacking   = BuildMedalBacking(goldText.position.x  ,row2Backing.position.y, LevelMetadatas.Instance.infiniteSpace.gold);
		
		// Each threshold is tested on its own, so with bronze 100, silver 200 and gold 300, a best
		// of 250 shows bronze and silver.
		if( bestScore >= LevelMetadatas.Instance.infiniteSpace.bronze ) BuildMedalSprite(bronzeMetalName, row1bronzeBacking);
		if( bestScore >= LevelMetadatas.Instance.infiniteSpace.silver ) BuildMedalSprite(silverMetalName, row1silverBacking);
		if( bestScore >= LevelMetadatas.Instance.infiniteSpace.gold   ) BuildMedalSprite(goldMetalName  , row1goldBacking  );
		
		if( bestScore2 >= LevelMetadatas.Instance.infiniteSpace.bronze ) BuildMedalSprite(bronzeMetalName, row2bronzeBacking);
		if( bestScore2 >= LevelMetadatas.Instance.infiniteSpace.silver ) BuildMedalSprite(silverMetalName, row2silverBacking);
		if( bestScore2 >= LevelMetadatas.Instance.infiniteSpace.gold   ) BuildMedalSprite(goldMetalName  , row2goldBacking  );
		
		// Enables GoBack, which ignores other states.
		state = ShowState.Primary;
	}

	// Text builder.
	private UITextInstance BuildText( string text, float scale, Color color, int depth = -2, float xPos = 0, float yPos = 0 )
	{
		// The requested scale is multiplied by MenuBase.ScaleFactorToFit, so 2.1 gives score
		// labels 2.1 times the fitted size.
		UITextInstance textInstance = _font.addTextInstance(text, xPos, yPos, MenuBase.ScaleFactorToFit * scale, depth, color);
		textDestruct.AddLast(textInstance);
		return textInstance;
	}
	
	// Medal.
	private UISprite BuildMedalBacking(float xPos, float yPos, int scoreRequired)
	{
		// Slot backing comes from the common sheet; the medal image is added on top later only if
		// earned.
		UISprite medal = BuildSprite(_commonManager, spriteBackingName, UIxAnchor.CENTER, UIyAnchor.MIDDLE, 0.0f , 0.0f, 0 );
		medal.SetPosition(new Vector2(xPos,yPos));

		destructables.AddLast(medal);
		// The required-score label is parented to the slot and placed by
		// positionFromBottom(-0.3f); BuildText records it for CleanUp.
		UITextInstance text = BuildText(scoreRequired.ToString(), MenuBase.buttonTapScale, Color.gray, -2);
		text.parentUIObject = medal;
		text.positionFromBottom( -0.3f);
		
		return medal;
	}
	
	// Medal
	private UISprite BuildMedalSprite(string image, UISprite parent)
	{
		// Parented to the given slot and centered, so its position comes entirely from the
		// backing.
		UISprite medal = BuildSprite(_manager, image, UIxAnchor.CENTER, UIyAnchor.MIDDLE, 0.0f , 0.0f, -2 );
		medal.parentUIObject = parent;
		medal.positionCenter();
		destructables.AddLast(medal);
		return medal;
	}
	
	// Called anytime we exit the level.
	void CleanUp( )
	{
		// Hide the backing.
		_darkGui.ClearSprites();
		
		// Clear all sprites.
		foreach( UISprite x in destructables )
		{
			// Each object is destroyed before the lists are cleared below.
			x.destroy();
		}
		
		foreach (UITextInstance x in textDestruct )
		{
			x.destroy();
		}
		// Emptying the lists stops a later CleanUp from destroying the same objects again and lets
		// a new Load start fresh.
		destructables.Clear();
		textDestruct.Clear();
	}
}
