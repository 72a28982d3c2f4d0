/*
 * Sprite side of the cactus mine. It only records whether the player is touching it and cannot be
 * killed.
 */
using UnityEngine;

public class CactusGooeySprite : LandMineSprite 
{
	protected override void Awake()
	{
		base.Awake();
		Vulnerable = false;
	}

	protected override void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			PlayerContact = true;
		}
	}

	/// <summary>
	/// Left empty so the base class's stay logic does not run for this sprite.
	/// </summary>
	protected override void OnTriggerStay(Collider other)
	{
	}

	protected override void OnTriggerExit(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			PlayerContact = false;
		}
	}

	/// <summary>
	/// Empty, so calls to Die have no effect on this sprite.
	/// </summary>
	public override void Die() { }
}
