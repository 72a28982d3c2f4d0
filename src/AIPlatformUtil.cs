/*
 * Resizes the sibling PlatformCollidableAI's box collider to fit its child sprite's collider.
 */
using UnityEngine;

public class AIPlatformUtil : MonoBehaviour 
{
    public void MatchCollider()
    {
        // Requires a PlatformCollidableAI on this same object, or this throws.
        GetComponent<PlatformCollidableAI>().UpdateColliderToSprite();
    }
}
