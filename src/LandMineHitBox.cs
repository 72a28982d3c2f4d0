using UnityEngine;

/// <summary>
/// This class provides hitbox triggers for the Land Mine. It allows for design conviency,
/// such that the child hitbox objects can be moved around in the editor independantly
/// from the mine's sprite.
/// </summary>
public class LandMineHitBox : MonoBehaviour
{
    /// <summary>
    /// A reference to the parent object storing global values; landmine's AI class.
    /// </summary>
    protected LandMineSprite _parent;

	// Use this for initialization
	void Awake ()
	{
        _parent = transform.parent.GetComponent<LandMineSprite>();
	}
	
    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Every hitbox reports to the sprite, so the hitbox contact rules are kept in one
            // place in HitBoxCollide.
            _parent.HitBoxCollide();
        }
    }
}
