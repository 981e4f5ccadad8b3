using UnityEngine;

public class look_at_cam : MonoBehaviour {

	// Update is called once per frame
	void FixedUpdate () {
		// Turns the object every physics step to face the main camera.
		transform.LookAt (Camera.main.transform.position);
	}
}
