using UnityEngine;

/// <summary>
/// Moves by real time, so bubbles keep moving while the game is paused (Time.timeScale 0).
/// </summary>
public class UnscaledPhysicsObject : MonoBehaviour {

	public Vector3 velocity;

	void Update () {
		transform.position += velocity * Time.unscaledDeltaTime;
	}
}
