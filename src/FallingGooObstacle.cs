/*
 * When the player enters the trigger, spreads splatterCount goo splatters evenly around the screen
 * center through FallingGUI.Splatter.
 */
using UnityEngine;

public class FallingGooObstacle : UnityEngine.MonoBehaviour {
    public int splatterCount = 30;
    public int screenSections = 4;
	
    protected void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player") && splatterCount > 0) {
            if (screenSections < splatterCount) {
                screenSections = splatterCount;
            }

            FallingGUI level = GameObject.FindWithTag("Level").GetComponent<FallingGUI>();
            // The circle is split into screenSections arcs, and splatter i gets a random angle
            // inside arc floor(i * angleRatio) plus one shared random offset. For example, 2
            // splatters over 4 sections use arcs 0 and 2, on opposite sides.
            float targetAngle = Mathf.PI * 2f / screenSections;
            float angleRatio = (float)screenSections / (float)splatterCount;
            float angleOffset = Random.value * targetAngle;

            for (int i = 0; i < splatterCount; i++) {
                float angle = (Random.value + Mathf.FloorToInt(i * angleRatio)) * targetAngle + angleOffset;
                float distance = Random.Range(0.05f, 0.4f);
                Vector2 pos = new Vector2(distance * Mathf.Cos(angle), distance * Mathf.Sin(angle));
                level.Splatter(pos);
            }
        }
    }
}
