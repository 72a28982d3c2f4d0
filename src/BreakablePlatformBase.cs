/*
 * Drives a breakable platform through four states with two colliders: a solid box collider the
 * player stands on, and a child sprite's collider that starts the break. While the player is
 * nearby and not attacking, the platform is solid and listed in the player's platforms. While the
 * player attacks, it is non-solid and the sprite collider is armed. Once breaking starts, state
 * changes stop and the platform waits to be destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(PlatformSound))]
[RequireComponent(typeof(BoxCollider))]
public class BreakablePlatformBase : MonoBehaviour {

  public enum Status {
    Sitting,
    PlatformDisabled,
    Breaking,
    Idle
  }

  public Status _status = Status.Idle;


  BreakablePlatformSprite spriteController;
  BreakablePlatformDetector detector;
  BoxCollider _boxCollider;
  PlatformSound _sound;
  Platform _platform;
  PlatformPlayer _player;

  protected void Awake()
  {
    _sound = GetComponent<PlatformSound>();
    _platform = new Platform(gameObject);
    _player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
    _boxCollider = GetComponent<BoxCollider>();
    spriteController = GetComponentInChildren<BreakablePlatformSprite>();
    detector = GetComponentInChildren<BreakablePlatformDetector>();
  }
	
	// Called to initialize the platform's properties
  protected void Start()
  {
    gameObject.layer = GameObject.FindWithTag("Level").GetComponent<PlatformLevel>().platformLayer;
  }

  public void UpdateStatus()
  {
    if(_player.CheckAttacking())
    {
      DisablePlatform();
    }
    else
    {
      EnablePlatform();
    }
  }
  
  public void Activate()
  {
    // Only an idle platform reacts to the player arriving. Later checks come through UpdateStatus.
    if(_status == Status.Idle)
    {
      UpdateStatus();
    }
  }
  public void Deactivate()
  {
    // A breaking platform keeps its state, so it cannot fall back to Idle.
    if(_status != Status.Breaking)
    {
      spriteController.collider.enabled = false;
      _boxCollider.enabled = false;
      _player.Platforms.Remove(_platform);
      _status = Status.Idle;
    }
  }
  
  public void EnablePlatform()
  {
    if(_status == Status.Idle || _status == Status.PlatformDisabled)
    {
      spriteController.collider.enabled = false;
      _boxCollider.enabled = true;
      _status = Status.Sitting;
      
      _player.Platforms.Add(_platform);
    }
  }
  
  public void DisablePlatform()
  {
    if(_status == Status.Idle || _status == Status.Sitting)
    {
      spriteController.collider.enabled = true;
      _boxCollider.enabled = false;
      _status = Status.PlatformDisabled;
      
      _player.Platforms.Remove(_platform);
    }
  }
  
  public void BeginBreaking()
  {
    _player.AttackMadeContact();
    // Deactivate runs before the status becomes Breaking, so it still turns off both colliders and
    // drops the platform from the player's list. Destroying the detector stops further trigger
    // calls.
    Deactivate();
    Destroy(detector.gameObject);
    _status = Status.Breaking;
    
    _sound.PlaySoundAtPoint("Break", transform.position);
  }
  
  public void Destroy() {
    Destroy(gameObject);
  }
}
