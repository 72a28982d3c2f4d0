/*
 * Scrolls an object opposite to the spaceship's velocity, so the world moves past a ship that
 * stays in view.
 */
using UnityEngine;

public class SpaceObject : MonoBehaviour
{
    public float movementMultiplier = 1;

    private Spaceship spaceship;

    protected void Awake()
    {
        spaceship = GameObject.FindWithTag("Player").GetComponent<Spaceship>();
        OTSprite sprite = GetComponent<OTSprite>();
        if (sprite != null)
        {
            sprite.position = transform.localPosition;
        }
    }

    protected void FixedUpdate()
    {
        // A movementMultiplier below 1 makes the object drift slower, as if farther away.
        transform.Translate(-spaceship.Velocity * movementMultiplier * Time.deltaTime, Space.World);
    }
}
