/*
 * Runs a platform level: it indexes the scene's tagged platforms, counts orbs, and tracks three
 * bonus points (all big orbs, the baby animal, no lost heart) in a progress object mirrored to the
 * PlatformMenu GUI. Awake finds the player, the darkness and the desaturate effect; Start
 * subscribes to player and animal events, applies purchased items and sets the game speed. Update
 * turns the player's lead over the darkness into GUI darkness and camera saturation. The win and
 * lose overrides stop orb collection and report results to Everyplay and Flurry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlatformLevel : Level
{
	[Serializable]
	public class PurchaseBaby
	{
		public string id;
		public GameObject prefab;
	}
	
	[Serializable]
	public class PurchaseBabySkin
	{
		public string id;
		public OTAnimation animation;
		public AudioClip collectSound;
	}
	
	/// <summary>
	/// Number of big orbs that earns the orb point.
	/// </summary>
	private const int orbsNeededForPoint = 3;
	/// <summary>
	/// Time scale applied in Start.
	/// </summary>
	private const float GAME_SPEED = 1.2f;
	
	public int platformLayer = 9;
	
	public float warningHidden = 50;
	public float warningVisible = 12;
	public float desaturateHidden = 35;
	public float desaturateFull = 25;
	
	public int _orbsCollected = 0;
	private int orbMultiplier = 1;
	
	public PurchaseBaby[] purchaseBabies;
	public PurchaseBabySkin[] purchaseBabySkins;
	
	private Platform[] _platforms;
	private Dictionary<string, Platform> _namePlatformMap;
	
	private PlatformProgress progress;
	private int pointOrbsCollected;
	
	private PlatformMenu _gui;
	private bool canCollectOrbs;
	
	private Transform darknessTransform;
	private Transform playerTransform;
	private PlatformPlayer player;
	private DesaturateEffect desaturateEffect;
	
	public Platform[] Platforms
	{
		get 
		{
			// Before Awake caches the array, such as for gizmos in the editor, each read searches
			// the scene again.
			return this._platforms != null ? this._platforms : this.FindAllPlatforms();
		}
	}
	
	public bool OrbPoint
	{
		get 
		{
			return this.progress.allOrbsCollected;
		}
		// Each point setter updates both the saved progress and its GUI marker.
		protected set 
		{
			this.progress.allOrbsCollected = value;
			this._gui.OrbPoint = value;
		}
	}
	
	public bool AnimalPoint
	{
		get 
		{
			return this.progress.animalCollected;
		}
		protected set 
		{
			this.progress.animalCollected = value;
			this._gui.BabyPoint = value;
		}
	}
	
	public bool HeartPoint
	{
		get 
		{
			return this.progress.didntLoseHeart;
		}
		protected set 
		{
			this.progress.didntLoseHeart = value;
			this._gui.HeartPoint = value;
		}
	}
	
	private int OrbsCollected
	{
		get 
		{
			return _orbsCollected;
		}
		set 
		{
			// The count never drops below zero; the GUI shows the stored value.
			this._orbsCollected = Mathf.Max(0, value);
			_gui.OrbCount = this._orbsCollected;
		}
	}
	
	protected void Start()
	{
		
		foreach (Platform p in this.Platforms) 
		{
			if(!p.IsSliding())
			{
				p.Collider.gameObject.layer = platformLayer;
			}
		}
		
		PlatformPlayer currentPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<PlatformPlayer>();
		
		currentPlayer.OnDeath += Lose;

		if (UserPrefs.String["Everyplay"] != "Off")
		{
			currentPlayer.OnPlayerStarted += Everyplay.StartRecording;
		}

		currentPlayer.OnHealthChanged += this.CheckHeartPoint;
		currentPlayer.OnTemporaryHealthChanged += this.CheckHeartPoint;
		
		// Set on progress directly, so the GUI's heart marker is not touched here.
		this.progress.didntLoseHeart = true;
		
		AnimalBase animal = GameObject.FindWithTag("Animal").GetComponent<AnimalBase>();
		animal.OnCollected += delegate(AnimalBase a)
		{
			AnimalPoint = true;
		};
		animal.OnDeath += delegate(AnimalBase a)
		{
			AnimalPoint = false;
		};
		
		this.CheckForPurchases();
		
		// Example: 1.2 makes the level run 20% faster than real time.
		Time.timeScale = GAME_SPEED;
		
	}
	
	protected void Update()
	{
		if(this.playerTransform != null)
		{
			this._gui.AttackPillsCount = Mathf.CeilToInt(this.player.AttackMeter);
			if(this.darknessTransform != null)
			{
				float distance = this.playerTransform.position.x - this.darknessTransform.position.x;
				// Not clamped. Example: distance 31 with warningHidden 50 and warningVisible 12
				// gives 1 - 31 / 38 ≈ 0.18.
				this._gui.DarknessOverlay = 1 - (distance / (this.warningHidden - this.warningVisible));
				
				// Example: with desaturateFull 25 and desaturateHidden 35, distance 25 or less
				// gives 0 and 60 or more gives 1.
				this.desaturateEffect.saturation = Mathf.Clamp01((distance - this.desaturateFull) / this.desaturateHidden);
			}
		}
	}
	
	public void OnDrawGizmos() 
	{
		PlatformPlayer player = (PlatformPlayer) GameObject.FindObjectOfType(typeof(PlatformPlayer));
		
		foreach (Platform p in this.Platforms) 
		{
			if(!p.IsSliding())
			{
				// Platforms the player's handler reports as colliding draw cyan; the rest draw
				// blue.
				Gizmos.color = (player != null && player.Handler != null && player.Handler.IsColliding(p) ? Color.cyan : Color.blue);
				p.Rectangle.DrawGizmo();
			}
		}
	}
	
	public void CollectOrbs(int delta)
	{
		if(this.canCollectOrbs && delta != 0)
		{
			// Example: delta 5 with the orb doubler adds 10; negative deltas subtract but the
			// setter stops at zero.
			this.OrbsCollected += delta * this.orbMultiplier;
		}
	}
	
	public void CollectBigOrb()
	{
		if(this.canCollectOrbs)
		{
			pointOrbsCollected++;
			// Only the collect that reaches exactly three sets the point; later big orbs just
			// raise the GUI count.
			if(this.pointOrbsCollected == orbsNeededForPoint)
			{
				this.OrbPoint = true;
			}
			
			this._gui.BigOrbCount = pointOrbsCollected;
		}
	}
	
	protected override LevelProgressDetail ProgressDetail
	{
		get
		{
			return this.progress;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		this._gui = this.GetComponent<PlatformMenu>();
		
		this.pointOrbsCollected = 0;
		this._orbsCollected = 0;
		this._namePlatformMap = new Dictionary<string, Platform>();
		// Cached here so Start, Update and the name map all share one array.
		this._platforms = this.FindAllPlatforms();
		
		this.canCollectOrbs = true;
		
		this.player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		this.playerTransform = this.player.transform;
		
		GameObject darknessObj = GameObject.FindWithTag("TheDarkness");
		if(darknessObj != null)
		{
			this.darknessTransform = darknessObj.transform;
		}
	
		this.desaturateEffect = Camera.main.GetComponent<DesaturateEffect>();
		if(!this.desaturateEffect.enabled)
		{
			this.desaturateEffect.enabled = true;
		}
		
		this.progress = new PlatformProgress();
		
		foreach(Platform p in this.Platforms)
		{
			// Dictionary.Add throws if two platforms' colliders share a name.
			this._namePlatformMap.Add(p.Collider.name, p);
		}
		
		player.AttackMeterFilled += this._gui.ExplodeAttackMeter;
	}
	
	protected override void WinDetails(bool playMusic)
	{
		// Orbs picked up after winning no longer count.
		this.canCollectOrbs = false;
		
		if (playMusic) 
		{
			var musicHandler = (MusicHandler) GameObject.FindObjectOfType(typeof(MusicHandler));
			if (musicHandler != null) 
			{
				musicHandler.FadeIn(musicHandler.audio);
				musicHandler.PlayWinMusic();
				musicHandler.audio.loop = false;
			}
		}

		var everyplayData = new Dictionary<string, object>();
		// Each point is converted to a display string through Utility.FRIENDLY_BOOL_NAMES.
		everyplayData.Add("baby_point", Utility.FRIENDLY_BOOL_NAMES[this.progress.animalCollected]);
		everyplayData.Add("orbs_point", Utility.FRIENDLY_BOOL_NAMES[this.progress.allOrbsCollected]);
		everyplayData.Add("heart_point", Utility.FRIENDLY_BOOL_NAMES[this.progress.didntLoseHeart]);
		
		Everyplay.SetMetadata(everyplayData);

		FlurryWrapper.EndTimedEvent(PauseMenu.analyticsFullPlayEventName, new Dictionary<string, string>
		{
			{"Result", "Win"},
			{"Orbs Collected", OrbsCollected.ToString()},
			{"Baby Point", Utility.FRIENDLY_BOOL_NAMES[this.progress.animalCollected]},
			{"Orbs Point", Utility.FRIENDLY_BOOL_NAMES[this.progress.allOrbsCollected]},
			{"Heart Point", Utility.FRIENDLY_BOOL_NAMES[this.progress.didntLoseHeart]}
		});
		
	}
	
	protected override void LoseDetails()
	{
		// Losing discards the level's orbs through the property, so the GUI shows zero too.
		this.OrbsCollected = 0;
		this.canCollectOrbs = false;
		
		this._gui.AttackPillsCount = 0;

		FlurryWrapper.EndTimedEvent(PauseMenu.analyticsFullPlayEventName, new Dictionary<string, string>
		{
			{"Result", "Lose"}
		});
	}
	
	protected override void SaveWinDetails()
	{
		// Adds this run's orbs to the saved total.
		GameProgress.instance.orbsCollected += OrbsCollected;
	}
	
	protected override void CheckForPurchases()
	{
		bool saveProgress = false;
		
		PlatformPlayer player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		// Temporary hearts and head starts are consumed on use and mark progress for saving; the
		// orb doubler is only read.
		if(GameProgress.instance.IsPurchaseActive("TempHeart"))
		{
			player.TemporaryHealth ++;
			
			GameProgress.instance.RemovePurchase("TempHeart");
			saveProgress = true;
		}
	
		// Skipped on level 1-1 or when no darkness exists; otherwise the darkness is moved 75
		// units back along x. Relies on Awake having set darknessTransform.
		if(GameProgress.instance.IsPurchaseActive("HeadStart") && Application.loadedLevelName != "1-1" && this.darknessTransform != null)
		{
			TheDarkness darkness = this.darknessTransform.GetComponent<TheDarkness>();
			darkness.transform.Translate(-75, 0, 0);
			darkness.DisplayFlash("orb_Hit.png");
			
			GameProgress.instance.RemovePurchase("HeadStart");
			saveProgress = true;
		}
		
		if(GameProgress.instance.IsPurchaseActive("OrbDoubler"))
		{
			this.orbMultiplier = 2;
		}
		
		// Only the first active baby purchase with a prefab spawns a follower at the player.
		for(int i = 0; i < this.purchaseBabies.Length; i++)
		{
			if(GameProgress.instance.IsPurchaseActive(this.purchaseBabies[i].id) && this.purchaseBabies[i].prefab != null)
			{
				AnimalBase follower = ((GameObject) Instantiate(this.purchaseBabies[i].prefab, player.transform.position, Quaternion.identity)).GetComponent<AnimalBase>();
				
				follower.settings.offsets.offsetX += 0.3f;
				follower.settings.offsets.offsetY += 0.4f;
				follower.SetupContainer();
				break;
			}
		}
		
		if(saveProgress)
		{
			// The save runs through a BackgroundWorker component with GameProgress.Save as its
			// task.
			this.gameObject.AddComponent<BackgroundWorker>().task = new System.Threading.ThreadStart(GameProgress.instance.Save);
		}
	}
	
	public bool CheckBabySkinPurchase(AnimalBase animal)
	{
		// The first active skin is applied and true is returned; false means the animal keeps its
		// default look.
		for(int i = 0; i < this.purchaseBabySkins.Length; i++)
		{
			if(GameProgress.instance.IsPurchaseActive(this.purchaseBabySkins[i].id))
			{
				OTAnimatingSprite sprite = animal.GetComponentInChildren<OTAnimatingSprite>();
				
				// Clearing the container lets SetupContainer rebuild the sprite from the new
				// animation.
				sprite.spriteContainer = null;
				sprite.animation = this.purchaseBabySkins[i].animation;
				animal.SetupContainer();
				animal.PlayAnimation();
				
				if(purchaseBabySkins[i].collectSound != null)
				{
					animal.GetComponent<GenericSoundScript>()["Saved"] = purchaseBabySkins[i].collectSound;
				}
				
				return true;
			}
		}
		
		return false;
	}
	
	public Platform GetPlatformByName(string name)
	{
		// Returns null for a null or unknown name, or before Awake builds the map.
		if(name != null && this._namePlatformMap != null &&this._namePlatformMap.ContainsKey(name))
		{
			return this._namePlatformMap[name];
		}
		
		return null;
	}
	
	private Platform[] FindAllPlatforms()
	{
		GameObject[] neutralPlatforms = GameObject.FindGameObjectsWithTag("Platform");
		GameObject[] climbablePlatforms = GameObject.FindGameObjectsWithTag("ClimbablePlatform");
		GameObject[] ceilingClimbablePlatforms = GameObject.FindGameObjectsWithTag("CeilingClimbablePlatform");
		
		// Layout: neutral platforms first, then climbable, then ceiling-climbable. Example: 4, 2
		// and 3 fill indices 0–3, 4–5 and 6–8.
		Platform[] platforms = new Platform[neutralPlatforms.Length + ceilingClimbablePlatforms.Length + climbablePlatforms.Length];
		
		for (int i = 0; i < neutralPlatforms.Length; i++) 
		{
			platforms[i] = new Platform(neutralPlatforms[i]);
		}
		
		for(int i = 0; i < climbablePlatforms.Length; i++)
		{
			platforms[i + neutralPlatforms.Length] = new Platform(climbablePlatforms[i]);
		}
		
		for(int i = 0; i < ceilingClimbablePlatforms.Length; i++)
		{
			platforms[i + neutralPlatforms.Length + climbablePlatforms.Length] = new Platform(ceilingClimbablePlatforms[i]);
		}
		
		return platforms;
	}
	
	private void CheckHeartPoint(int delta)
	{
		// Any loss of normal or temporary health clears the heart point for the rest of the level.
		if(delta < 0)
		{
			this.HeartPoint = false;
		}
	}
}
