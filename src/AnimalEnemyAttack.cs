/*
 * Lets an animal attack IKillable enemies that its detector reports, either by firing a projectile
 * prefab or, when none is set, by hunting the enemy and dashing into it. enemies holds those
 * currently in range, and canAttack gates new attacks. Delay closes the gate for a cooldown,
 * reopens it, then starts the next attack if any enemy remains, which keeps attacks repeating
 * while enemies stay in range.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimalEnemyAttack : MonoBehaviour {

	public GameObject projectilePrefab;
	public float checkDelay = 0.25f;
	public float meleeCastLength = 4;
	public float meleeTimeLength = 0.5f;
	public float meleeSpeed = 15;
	public float cooldownTime = 2;
	public bool hasAttackAnimation;

	private AnimalBase _base;
	private OTAnimatingSprite _sprite;
	private PlatformSound _sound;
	private List<Transform> enemies;
	private bool canAttack = true;
	public bool enemyInSight { get; private set; }

	private void Awake () {
		_base = GetComponent<AnimalBase> ();
		_sprite = GetComponentInChildren<OTAnimatingSprite> ();
		_sound = GetComponent<PlatformSound>();
		enemies = new List<Transform> ();

	}


	/// <summary>
	/// Only enemies carrying IKillable are tracked; during a cooldown they are just recorded, and
	/// Delay picks them up afterwards.
	/// </summary>
	public void OnEnemySpot(Transform enemy){
		IKillable killable = (IKillable)enemy.GetComponent (typeof(IKillable));
		if (killable != null) {
			enemies.Add (enemy);
			if (canAttack) {
				if (projectilePrefab != null) {
					ShootProjectile ();
				} else {
					StartCoroutine (EnemyHunt (enemy));
				}
			}
		}
	}

	public void OnEnemyExit(Transform enemy){
		enemies.Remove (enemy);
	}

	/// <summary>
	/// Fires at the first vulnerable enemy in list order, aiming at the centre of its collider
	/// bounds. With no vulnerable enemy it waits checkDelay and tries again, and an empty list
	/// starts nothing.
	/// </summary>
	void ShootProjectile () {
		if( enemies.Count != 0 )
		{
			if (enemies.Contains (null)) {
				enemies.RemoveAll (obj => obj == null);	
			}
			
			Transform target = null;

			
			for (int i = 0; i < enemies.Count; i++) {
				IKillable killable = (IKillable)enemies[i].GetComponent (typeof(IKillable));
				if(killable.Vulnerable){
					target = enemies[i];
					break;
				}
			}
			if(target != null){
				if(hasAttackAnimation){
					_sprite.PlayOnce("Attack");
				}
				if(target.collider != null){
					Vector3 enemyCenter = target.collider.bounds.center;
					Vector2 direction = new Vector2(enemyCenter.x - transform.position.x,                                                   
					                                enemyCenter.y - transform.position.y);
					direction /= direction.magnitude;
					
					GameObject projectileGO = (GameObject)Instantiate(projectilePrefab, transform.position, Quaternion.identity);
					AnimalProjectile projectile = projectileGO.GetComponentInChildren<AnimalProjectile>();
					projectile.direction = direction;
					
					StartCoroutine(Delay(cooldownTime));


					_sound.PlayGenericSound("Attack");
				}
				else {
					// A target without a collider is dropped, and no cooldown is started.
					enemies.Remove(target);
					Debug.LogWarning("Object collider not longer exists: " + target.name);
				}
			}
			else {
				StartCoroutine(Delay(checkDelay));
			}
		}
	}

	void CleanEnemyList ()
	{
		if (enemies.Contains (null)) {
			enemies.RemoveAll (obj => obj == null);	
		}
	}

		
	/// <summary>
	/// Points the animal's target at the enemy, so normal flying closes the distance, and checks
	/// once per frame. The hunt ends when the enemy leaves the list or becomes invulnerable, which
	/// returns the animal to the player.
	/// </summary>
	private IEnumerator EnemyHunt (Transform enemy){
		_base.targetTransform = enemy;
		canAttack = false;
		bool seeking = true;
		
		IKillable killable = (IKillable)enemy.GetComponent (typeof(IKillable));
		
		do {
			if (enemies.Contains (null)) {
				enemies.RemoveAll (obj => obj == null);	
			}
			
			if (enemies.Contains (enemy) && killable.Vulnerable) {
				if(_base.targetTransform != enemy)
				{
					_base.targetTransform = enemy;
				}
				
				Vector3 enemyCenter = enemy.collider.bounds.center;
				
				Vector2 direction = new Vector2 (enemyCenter.x - transform.position.x,                                                   
				                                 enemyCenter.y - transform.position.y);
				direction /= direction.magnitude;
				
				// Only colliders on the enemy's own layer are tested; a hit within 3 units on the
				// enemy itself starts the dash.
				int layerMask = 1 << enemy.gameObject.layer;
				
				RaycastHit hitInfo;
				if (Physics.Raycast (transform.position, new Vector3(direction.x, direction.y, 0), out hitInfo, 3f, layerMask)) {
					if(hitInfo.collider == enemy.collider)
					{
						// Attacking takes the animal out of the Fly branch of AnimalBase.Update,
						// so only the dash moves it.
						_base.status = AnimalStatus.Attacking;
						StartCoroutine(AnimateAttack(meleeTimeLength, direction, meleeSpeed));
						seeking = false;
					}
				}
				yield return null;
			}
			else {
				_base.ResetTargetObject();
				seeking = false;
				StartCoroutine(Delay(checkDelay));
			}
		} while(seeking);
	}

	/// <summary>
	/// Dashes in a straight line for length seconds; the defaults of speed 15 over 0.5 seconds
	/// cover about 7.5 units.
	/// </summary>
	private IEnumerator AnimateAttack (float length, Vector2 direction, float speed)
	{
		if (hasAttackAnimation) {
			_sprite.PlayLoop ("Attack");
		} 
		float startTimer = Time.time;
		while (Time.time - startTimer < length) {
			float change = speed * Time.deltaTime;
			transform.Translate (direction.x * change, direction.y * change, 0);
			yield return null;
		}
		_base.PlayAnimation ();
		_base.status = AnimalStatus.Fly;
		StartCoroutine (Delay (cooldownTime));
	}
	
	private IEnumerator Delay(float delay){
		canAttack = false;
		yield return new WaitForSeconds(delay);
		canAttack = true;

		enemies.RemoveAll (obj => obj == null);
		if (enemies.Count > 0) {
			if (projectilePrefab != null) {
				ShootProjectile ();
			} 
			else {
				StartCoroutine (EnemyHunt (enemies [0]));
			}
		}

	}
}
