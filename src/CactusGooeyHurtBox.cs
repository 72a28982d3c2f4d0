/*
 * Hurts a vulnerable player on contact and makes the owning CactusGooey withdraw.
 */
using UnityEngine;

public class CactusGooeyHurtBox : MonoBehaviour 
{
	private PlatformPlayer _player;

	private CactusGooey _cactus;

	private void Awake()
	{
		// The hurt box must sit two levels below the CactusGooey in the hierarchy.
		_cactus = transform.parent.parent.GetComponent<CactusGooey>();
	}

	private void OnTriggerStay(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			if (_player == null)
			{
				_player = other.GetComponent<PlatformPlayer>();
			}

			if (_player.Vulnerable)
			{
				_player.Injure(DamageElement.Normal);
				_cactus.Withdraw();
			}
		}
	}
}
