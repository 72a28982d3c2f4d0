/*
 * Sets the playback speed of this object's default Animation clip once, at Start.
 */
using UnityEngine;

public class AnimationSpeed : MonoBehaviour
{
    [Tooltip("The speed the animation should play")]
    public float speed = 0.1f;
     
    void Start()
    {
        animation[animation.clip.name].speed = speed; 
    }
}
