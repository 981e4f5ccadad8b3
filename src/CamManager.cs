/*
 * Moves the Player car's camera to its next view: the children of the car's CAM, one active at a
 * time, in turn.
 */
using UnityEngine;

public class CamManager : MonoBehaviour {
	public int view;

	public void ChangeView(){
		Transform cam = GameObject.FindGameObjectWithTag ("Player").GetComponent<Car> ().Cam;
		view = (view + 1) % cam.childCount;
		for (int i = 0; i < cam.childCount; i++) {
			cam.GetChild (i).gameObject.SetActive (i == view);
		}
	}
}
