/*
 * Sends a boulder's sprite along an OTShape path while adding spin each frame, and breaks it when
 * the player touches it or, with destroyOnFinish set, when its path ends. Setup copies path and
 * behaviour settings from another boulder and then calls Prepare. Prepare builds the path
 * controller, hooks the finish callback, starts the Rotate coroutine and starts the path. Awake
 * must have run first, because Prepare uses the cached sprite. DestroySelf can stop the path, then
 * plays the break sound, spawns the break effect and removes the object through pooling or
 * Destroy.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PlatformSound))]
public class Boulder_Roll : MonoBehaviour, IAIActivator
{	
	public enum Status { Rolling, Break };
	public Status status;
	public OTShape path;
	public GameObject destroyPrefab;
	/// <summary>
	/// rotation is in degrees per second and is added to the path controller's rotation while the
	/// boulder is rolling.
	/// </summary>
	public float pathDuration = 1.0f, rotation = 180.0f;
	public bool destroyOnFinish = true, disableUpVector = true, loop;
    public bool stopPathOnDestroy = true;

	public bool UsePooling { get { return _usePooling; } set { _usePooling = value; } }
	public bool _usePooling;
	
	private OTPathController pathControl;

	private PlatformPlayer _player;
	private OTSprite _sprite;
	private PlatformSound _sound;
	
	void Awake()
	{
		GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
		if(playerObject != null)
		{
			_player = playerObject.GetComponent<PlatformPlayer>();
		}
		
		_sprite = GetComponentInChildren<OTSprite>();
		_sound = GetComponent<PlatformSound>();
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			PlatformPlayer player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlatformPlayer>();
			// An attacking player is spared damage, but the boulder breaks in both cases.
			if (!player.CheckAttacking()) 
			{
				player.Injure(DamageElement.Normal);
			}

			DestroySelf();
		}
	}
	
	public void Setup(GameObject obj)
	{
		status = Status.Rolling;
		collider.enabled = true;
		
		Boulder_Roll other = obj.GetComponent<Boulder_Roll>();
		
		transform.position = other.transform.position;
		transform.localScale = obj.transform.localScale;
		GetComponent<OTSprite>().spriteContainer = obj.GetComponent<OTSprite>().spriteContainer;
		path = other.path;
		destroyPrefab = other.destroyPrefab;
		pathDuration = other.pathDuration;
		rotation = other.rotation;
		destroyOnFinish = other.destroyOnFinish;
		disableUpVector = other.disableUpVector;
		loop = other.loop;
        stopPathOnDestroy = other.stopPathOnDestroy;
		_usePooling = other.UsePooling;
		
		Prepare();
	}
	
	private void Prepare()
	{
		// With int arguments, Random.Range returns a whole number from 0 to 359, so boulders get
		// differing values for the fourth IsPathFor argument.
		float rand = Random.Range(0, 360);
		pathControl = path.IsPathFor(_sprite.gameObject, pathDuration, loop, rand);
		if(destroyOnFinish)
		{
			// Registered only when destroyOnFinish is true; otherwise reaching the end of the path
			// does not break the boulder.
			pathControl.onFinish = OnPathFinish;
		}
		if(disableUpVector)
		{
			pathControl.upVector = OTPathController.UpVector.None;
		}
		
		// Rotate starts before the path and runs until DestroySelf sets status to Break.
		StartCoroutine(Rotate());
		pathControl.Start();
	}
	
	IEnumerator Rotate()
	{
		while(status == Status.Rolling)
		{
			// For example, rotation 180 at 60 frames per second adds 3 degrees per frame.
			pathControl.addRotation += rotation * Time.deltaTime;
			yield return null;
		}
	}
	
	public void DestroySelf()
	{
        // When stopPathOnDestroy is false, the controller is not stopped here.
        if(stopPathOnDestroy) pathControl.Stop();
		_sound.PlaySoundAtPoint("Break", transform.position);
        // Setting Break ends the Rotate loop on its next pass, and disabling the collider keeps
        // further player contacts from calling DestroySelf again.
        status = Status.Break;
		collider.enabled = false;
		
		if(destroyPrefab != null)
		{
			GameObject inst = (GameObject)Instantiate(destroyPrefab, transform.position, Quaternion.Euler(0.0f, 0.0f, 0.0f));
			inst.GetComponent<ParticleSpriteDestroy>().StartParticle(_player, _sprite, false, false);
		}

		if(_usePooling)
		{
			OT.DestroyObject(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	public void OnPathFinish(OTShape thisPath, Object thisObject)
	{
		// Matches by path name, so only the finish of a path named like this boulder's own path
		// breaks it.
		if(thisPath.name == path.name)
		{
			DestroySelf();
		}
	}
}
