/*
 * Maps input to the ship's target horizontal velocity each frame: up or W gives -1, down or S
 * gives 1, and otherwise the negated left-stick Y, which the ship clamps to [-1, 1].
 */
using UnityEngine;

[RequireComponent(typeof(Spaceship))]
public class SpaceshipControls : MonoBehaviour {
    private Spaceship spaceship;
    
    void Awake() {
        spaceship = GetComponent<Spaceship>();
    }
    
    public void Update() {
        if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W)) {
            spaceship.TargetHorizontalVelocity = -1f;
        }
        else if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S)) {
            spaceship.TargetHorizontalVelocity = 1f;
        }
        else {
            spaceship.TargetHorizontalVelocity = -InControl.InputManager.ActiveDevice.LeftStickY.Value;
        }
    }
}
