/*
 * On player contact while not dead, starts a shake unless attacking, or unless already shaking
 * with maintainShake set; it marks the player Slowed on every such contact.
 */
using UnityEngine;

public class GooMonsterScript : GooTypeAIBase 
{   
    public GameObject gooDropletSpawner;
    
    protected override void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && status != Status.Death)
        {
            if (status != Status.Attacking)
            {
                if(!maintainShake || status != Status.Shaking)
                {
                    StartShake();
                }
            }

            _player.State = PlayerState.Slowed;
        }
    }
}
