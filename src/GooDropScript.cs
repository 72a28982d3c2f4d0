using UnityEngine;
using System.Collections;

public class GooDropScript : MonoBehaviour
{
    public float yVelocity = 2.0f, lifeTime = 1.5f;
    
    // Use this for initialization
    void Start () 
    {
        StartCoroutine(DestroyTimer());
    }
    
    // Update is called once per frame
    void Update () 
    {
        // Moves by yVelocity each second, whatever the frame rate.
        transform.Translate(0.0f, yVelocity * Time.deltaTime, 0.0f, Space.World);
    }

    IEnumerator DestroyTimer()
    {
        // Each drop is destroyed after lifeTime seconds.
        yield return new WaitForSeconds(lifeTime);
        Destroy(gameObject);
    }
}
