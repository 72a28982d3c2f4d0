/*
 * Owl whose head sprite turns toward the player based on horizontal distance. When the parent's
 * DarknessCheck fires onPull, the head is destroyed and the body shows frame pulledIndex. The
 * parent's collider is also turned off, its DarknessPull is enabled, and this component is
 * disabled.
 */
using UnityEngine;

public class Owl : MonoBehaviour {

	public float frontCheck = 3f;
	public int pulledIndex = 11;
	
	private OTAnimatingSprite headSprite;
	private PlatformPlayer player;
	private HeadDirection headDirection = HeadDirection.Front;

	private Vector3 lastPlayerPos;

	private enum HeadDirection {
		Left,
		Front,
		Right
	}
	
	private void Awake(){
		
		headSprite = GetComponentInChildren<OTAnimatingSprite>();
		player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		
		lastPlayerPos = Vector3.zero;
		
		DarknessCheck check = transform.parent.GetComponent<DarknessCheck>();
		DarknessPull pull = transform.parent.GetComponent<DarknessPull>();
		
		pull.enabled = false;
		
		OTSprite bodySprite = GetComponent<OTSprite>();
		
		check.onPull += delegate {
			
			pull.enabled = true;
			transform.parent.collider.enabled = false;
			Destroy(headSprite.gameObject);
			bodySprite.frameIndex = pulledIndex;
			enabled = false;
				
		};
	}
	
	private void Start(){
		
		headSprite.PlayOnce("Front");
		
	}
	
	private void Update(){
		
		if(player != null)
			lastPlayerPos = player.transform.position;
		
		// From Front, the head turns Left when the player is more than frontCheck units to the
		// left, and Right when more than frontCheck to the right. It returns to Front once the
		// player is within range. For example, with frontCheck 3 and the owl at x 10: player at 6
		// gives 4 > 3, so Left; player at 8 gives 2 < 3, so Front.
		switch(headDirection){
		case HeadDirection.Left:
			
			if(transform.position.x - lastPlayerPos.x < frontCheck){
				headSprite.PlayOnce("Front");
				headDirection = HeadDirection.Front;
			}
			
			break;
			
		case HeadDirection.Front:
			
			if(transform.position.x - lastPlayerPos.x > frontCheck){
				headSprite.PlayOnce("Left");
				headDirection = HeadDirection.Left;
			}else if(lastPlayerPos.x - transform.position.x > frontCheck){
				headSprite.PlayOnce("Right");
				headDirection = HeadDirection.Right;
			}
			
			break;
			
		case HeadDirection.Right:
			
			if(lastPlayerPos.x - transform.position.x < frontCheck){
				headSprite.PlayOnce("Front");
				headDirection = HeadDirection.Front;
			}
			
			break;
		}
	}
	
}
