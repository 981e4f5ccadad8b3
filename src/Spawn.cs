/*
 * Spawns the car whose index is stored under the "Car" key. It uses Photon by prefab name when
 * connected and a local instance otherwise. It then applies the menu, night headlight and snow
 * settings to that car.
 */
using UnityEngine;

public class Spawn : MonoBehaviour {
	public float Snow;
	public bool Night;
	public GameObject[] Cars;
	public GameObject car;
	public bool menu;
	void Awake(){
		SpawnCar (PlayerPrefs.GetInt ("Car"));
	}

	public void SpawnCar(int c){
		if (!PhotonNetwork.connected) {
			car = Instantiate (Cars [c], this.transform.position, this.transform.rotation);
		} else {
			car = PhotonNetwork.Instantiate (Cars [c].name, this.transform.position, this.transform.rotation, 1);
		}
		if (menu) {
			car.GetComponent<Car>().Driveble = false;
		}
		if (Night) {
			car.transform.Find("Headlights").gameObject.SetActive(true);
		}
		car.GetComponent<Car>().Snow = Snow;
	}
}
