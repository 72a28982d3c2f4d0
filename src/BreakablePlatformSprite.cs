/*
 * Shows the breaking platform. Its sprite and collider start off, and the parent arms the collider
 * while the player attacks. When the player touches it, the sprite appears, the parent starts
 * breaking, and the particle effect plays on it.
 */
using UnityEngine;

public class BreakablePlatformSprite : MonoBehaviour {
  
  PlatformPlayer _player;
  BreakablePlatformBase _parent;
  OTSprite _sprite;
  ParticleSpriteDestroy _particle;

  
  private void Awake()
  {
    _player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlatformPlayer>();
    _parent = transform.parent.GetComponent<BreakablePlatformBase>();
    _sprite = GetComponent<OTSprite>();
    _particle = transform.parent.GetComponent<ParticleSpriteDestroy>();
  }
	

  protected void Start()
  {
    _sprite.enabled = false;
    collider.enabled = false;
  }
	
  private void OnTriggerEnter(Collider other) {
    
    if(other.CompareTag("Player"))
    {
      _sprite.enabled = true;      
      _parent.BeginBreaking();
      _particle.StartParticle(_player, _sprite, true, true);
    }
  }
}
