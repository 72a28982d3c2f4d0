/*
 * Shows a temporary shield that breaks any obstacle it touches, then blinks as a warning and
 * switches itself off. Recharge starts the Protect coroutine, and a shared counter lets only the
 * most recent recharge start the blinking or the shutdown.
 */
using UnityEngine;
using System.Collections;

public class FallingForcefield : MonoBehaviour

{

	public float preWarnDuration = 6f;
	public float warningDuration = 4f;
	
	int protectCount;
	bool warn;
	OTSprite sprite;
	double blinkToggleTime;
	
	
	protected void Awake()
	{
		protectCount = 0;
		warn = false;
		sprite = GetComponent<OTSprite>();
		blinkToggleTime = 0;
	}

	protected void Start()
	{
		// The shield begins hidden until Recharge is called.
		Stop();
	}
	
	protected void Update()
	{
		if (warn) {
			if (Time.realtimeSinceStartup > blinkToggleTime) {
				// Real time is used, so the blink ignores time scaling; visible phases last 0.01s
				// and hidden ones 0.025s.
				blinkToggleTime = Time.realtimeSinceStartup + (sprite.visible ? 0.01 : 0.025);
				sprite.visible = !sprite.visible;
			}
		}
		else {
			sprite.visible = true;
		}
	}


	protected void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Obstacle")) {
			other.GetComponent<FallingObstacle>().Break();
		}
	}





	public void Recharge()
	{
		StartCoroutine(Protect());
	}
	
	public void Stop()
	{
		gameObject.SetActive(false);
	}
	
	
	
	protected IEnumerator Protect()
	{
		// Each call stamps itself; a second recharge raises protectCount to 2, so the earlier
		// call's checks fail and it does nothing more.
		int count = ++protectCount;
		
		gameObject.SetActive(true);
		warn = false;
		sprite.visible = true;
		
		yield return new WaitForSeconds(preWarnDuration);
		
		if (count == protectCount) {
			warn = true;
			
			yield return new WaitForSeconds(warningDuration);
			
			if (count == protectCount) {
				Stop();
			}
		}
	}
	
}
