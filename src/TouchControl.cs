/*
 * Relays touch UI events to the Player-tagged Car and the camera manager. It also handles pause
 * and leaving to the menu. Start shows the tilt panel for ControlsMode 0 and the arrows panel for
 * 1. When ManualGearbox is 1 it shows the gear buttons and turns off the automatic gearbox.
 */
using UnityEngine;

public class TouchControl : MonoBehaviour {
	public Car car;
	public CamManager cam_manager;
	public bool Pause;
	public GameObject PauseMenu;
	public GameObject Tilt_Controls;
	public GameObject Arrows_Controls;
	public GameObject gearbox1;
	public GameObject gearbox2;
	// Use this for initialization
	void Start () {
		// A Player-tagged car must already exist when Start runs, or this lookup has nothing to
		// find.
		car = GameObject.FindGameObjectWithTag ("Player").GetComponent<Car> ();
		Tilt_Controls.SetActive(PlayerPrefs.GetInt("ControlsMode") == 0);
		Arrows_Controls.SetActive(PlayerPrefs.GetInt("ControlsMode") == 1);
		gearbox1.SetActive (PlayerPrefs.GetInt ("ManualGearbox") == 1);
		gearbox2.SetActive (PlayerPrefs.GetInt ("ManualGearbox") == 1);
		car.AutoGearBox = PlayerPrefs.GetInt ("ManualGearbox") == 0;
	}

	public void SetThrottle(int v){
		car.ThrottleValue = v;
	}
	public void SetBrake(int v){
		car.BrakeValue = v;
	}
	public void SetEbrake(int v){
		car.EBrakeValue = v;
	}
	public void SetAxis(int v){
		car.SteerValue = v;
	}
	public void ShiftUp(){
		StartCoroutine (car.ShiftUp ());
	}
	public void ShiftDown(){
		StartCoroutine (car.ShiftDown ());
	}
	public void ChangeView(){
		cam_manager.ChangeView ();
	}
	public void SetPause(){
		Pause = !Pause;
		PauseMenu.SetActive (Pause);
	}
	public void BackToMenu(){
		if (PhotonNetwork.connected) {
			// Disconnects from Photon before the menu scene loads, so an online session does not
			// carry over into the menu.
			PhotonNetwork.Disconnect ();
		}
		Application.LoadLevel ("menu");
	}
}
