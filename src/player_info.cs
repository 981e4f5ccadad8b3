using UnityEngine;

public class player_info : MonoBehaviour {

	// Update is called once per frame
	void FixedUpdate () {
		// Turns the object every physics step to face the main camera.
		transform.LookAt (Camera.main.transform.position);
	}
}
