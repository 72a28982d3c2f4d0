/*
 * Keeps a Sad or Happy animal sitting and crying until it is collected. Collection happens when
 * the player touches it while it is not flying and has no cage, or when Update finds no cage and
 * uncaged false. Any other status removes the component without collecting. Crying runs one of two
 * ways. With singleCryFrame, a coroutine loops on timed waits. Otherwise the sprite's finish event
 * counts "Sad" plays and cries after cryCount of them. RemoveSitting destroys the rings, drops the
 * event handler and then destroys the component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(AnimalBase))]

public class AnimalSitting : MonoBehaviour {
	
	private AnimalBase _animal;
	private OTAnimatingSprite _sprite;
	private PlatformSound _sounds;
	public int cryCount = 4;
	public int ringCount = 4;
	public GameObject CryRingPrefab;
	/// <summary>
	/// Stays null when the animal is not Sad at Awake or no prefab is set; the cries then
	/// activate no rings.
	/// </summary>
	private BabyRing[] _rings;
	public bool singleCryFrame;
	private int cageAnimCount;
	
	private void Awake () {
		_animal = GetComponent<AnimalBase>();
		_sprite = GetComponentInChildren<OTAnimatingSprite>();
		_sounds = GetComponent<PlatformSound>();
		// Rings are made only if the animal is Sad at this moment, so _animal must already be set.
		GenerateRings(transform, ringCount);

	}

	private void Start () {
		if (singleCryFrame) {
			StartCoroutine(SingleFrameCry());
		}
		else {
			_sprite.onAnimationFinish += OnAnimationFinish;
		}
	}

	private void Update () {
		switch (_animal.status) {
			case AnimalStatus.Sad :
				UpdateSitting();
				break;
			case AnimalStatus.Happy :
				UpdateSitting();
				break;
			// Every status other than Sad or Happy ends sitting without calling CollectAnimal.
			default :
				RemoveSitting();
				break;
		}
	}

	private void OnTriggerStay (Collider other) {
		if (other.CompareTag("Player") && _animal.status != AnimalStatus.Fly && _animal.Cage == null) {
			AnimalCollected();
		}
	}

	public void RemoveSitting () {
		DestroyRings();
		if (!singleCryFrame) {
			_sprite.onAnimationFinish -= OnAnimationFinish;
		}
		// Only this component is destroyed, and Unity stops the coroutines it started.
		Destroy(this);
	}

	private void UpdateSitting () {
		if (_animal.Cage == null && !_animal.uncaged) {
			AnimalCollected();
		}
	}

	private void AnimalCollected () {
		_animal.CollectAnimal();
		RemoveSitting();
	}

	private void GenerateRings (Transform parent, int ringCount) {
		if (_animal.status == AnimalStatus.Sad && CryRingPrefab != null) {
			_rings = new BabyRing[ringCount];

			for (int i = 0; i < ringCount; i++) {
				GameObject sparks;
				sparks = Instantiate(CryRingPrefab);
				sparks.transform.parent = parent;
				sparks.transform.position = parent.position;
				_rings[i] = sparks.GetComponent<BabyRing>();
				// Ring numbers are squares: ringCount 4 gives 1, 4, 9 and 16.
				_rings[i].ringNumber = (i + 1) * (i + 1);
			}
		}
	}
	
	private void DestroyRings () {
		if (_rings != null) {
			for (int i = 0; i < ringCount; i++) {
				Destroy(_rings[i].gameObject);
			}
		}
	}

	public void OnAnimationFinish (OTObject owner) {
		switch (_sprite.animationFrameset) {
			case "Sad" :
				// With cryCount 4, the fourth finished "Sad" play starts AnimalCry. Finishing
				// "Cry" matches no case, so nothing more happens until the cry ends.
				++cageAnimCount;
				if (cageAnimCount >= cryCount) {
					StartCoroutine(AnimalCry());
				}
				else {
					_sprite.PlayOnce("Sad");
				}
			break;
		}
	}

	private IEnumerator AnimalCry () {
		_sprite.PlayOnce("Cry");
		_sounds.PlayGenericSound("Cry");

		if (_rings != null) {
			foreach (BabyRing ring in _rings) {
				ring.Activate();
			}
		}

		// The wait lasts as long as the cry clip. Then the count resets, and "Sad" replays only if
		// the animal is still Sad, which restarts the counting cycle.
		yield return new WaitForSeconds (_sounds["Cry"].length);
		cageAnimCount = 0;
		if (_animal.status == AnimalStatus.Sad) {
			_sprite.PlayOnce("Sad");
		}
	}

	private IEnumerator SingleFrameCry () {
		bool loop = true;
		// A fixed 0.8 second delay before the first cry.
		yield return new WaitForSeconds (0.8f);

		while (loop) {
			if (_animal.status == AnimalStatus.Sad) {
				_sprite.PlayOnce("Cry");
				_sounds.PlayGenericSound("Cry");

				if (_rings != null) {
					foreach (BabyRing ring in _rings) {
						ring.Activate();
					}
				}
				yield return new WaitForSeconds (_sounds["Cry"].length);
				
				if (_animal.status == AnimalStatus.Sad) {
					_sprite.PlayOnce("Sad");
					// One second of "Sad" between cries.
					yield return new WaitForSeconds (1);
				}
			}
			else if (_animal.status == AnimalStatus.Happy) {
				// While Happy, it waits a frame at a time. Any other status ends the loop.
				yield return null;
			}
			else {
				loop = false;
			}
		}
	}
}
