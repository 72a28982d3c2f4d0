/*
 * Injures the player with normal damage on each physics step the player stays inside this trigger.
 */
using UnityEngine;

public class PlatformInjurePlayer : MonoBehaviour {


    protected PlatformPlayer player;

	/// <summary>
	/// Caches the player component on first entry, because OnTriggerStay here and in the subclass
	/// relies on it.
	/// </summary>
	protected virtual void OnTriggerEnter(Collider other){
        if (other.CompareTag("Player") && player == null) {
            player = other.GetComponent<PlatformPlayer>();
        }
	}
	
	protected virtual void OnTriggerStay(Collider other){
		if(other.CompareTag("Player")){
			player.Injure(DamageElement.Normal);
			
		}
	}
}
