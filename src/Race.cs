/*
 * Runs a two-car race between the player and an AI bot. Awake spawns both cars in WaitMode and
 * gives the bot its power. It then starts the countdown coroutine, which releases both cars after
 * "Go!". FixedUpdate decides the result once, pays the Prize on a win and then holds both cars
 * braked. The win or lose coroutine shows its message and loads the garage scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Race : MonoBehaviour {
	public GameObject CarPrefab;
	public AudioSource horn_sound;
	public Transform[] spawns;
	public GameObject player;
	public GameObject bot;
	public Text status;
	public bool Finished;
	public Transform finish;
	public bool Win;
	// Use this for initialization
	void Awake () {
		int rand = UnityEngine.Random.Range(0, spawns.Length);
		int rand2 = 0;
		// The bot takes spawn 1 when the player has spawn 0, and spawn 0 otherwise, so at least
		// two spawns are needed.
		if(rand == 0){
			rand2 = 1;
		}else{
			rand2 = 0;
		}
		player = Instantiate(CarPrefab, spawns[rand].position, spawns[rand].rotation);
		bot = Instantiate(CarPrefab, spawns[rand2].position, spawns[rand2].rotation);
		player.GetComponent<Car> ().WaitMode = true;
		bot.GetComponent<Car> ().WaitMode = true;
		bot.GetComponent<Car>().AI = true;
		StartCoroutine (player.GetComponent<Car> ().ShiftUp ());
		StartCoroutine (bot.GetComponent<Car> ().ShiftUp ());
		bot.GetComponent<Car> ().gameObject.tag = "Bot";
		bot.GetComponent<Car> ().Cam.gameObject.SetActive (false);
		// Bot SHP is the player's SHP plus a random 1 to 2 times Prize/100, truncated, minus 5.
		// With Prize 1000 and a draw of 1.5 that is 15 - 5, so 10 above the player.
		bot.GetComponent<Car>().SHP = player.GetComponent<Car>().SHP + (int)(UnityEngine.Random.Range(1f,2f) * (PlayerPrefs.GetInt("Prize") / 100f));
		bot.GetComponent<Car> ().SHP -= 5;
		StartCoroutine (StartRace ());
	}

	public IEnumerator StartRace(){
		status.text = "3";
		yield return new WaitForSeconds (1);
		horn_sound.Play ();
		status.text = "2";
		yield return new WaitForSeconds (1);
		horn_sound.Play ();
		status.text = "1";
		yield return new WaitForSeconds (1);
		horn_sound.Play ();
		status.text = 	"Go!";
		yield return new WaitForSeconds (0.4f);
		player.GetComponent<Car> ().WaitMode = false;
		bot.GetComponent<Car> ().WaitMode = false;
		StartCoroutine(player.GetComponent<Car>().ShiftUp());
		bot.GetComponent<Car>().gear = 1;
		bot.GetComponent<Car> ().EBrakeValue = 0;
		player.GetComponent<Car> ().EBrakeValue = 0;
		yield return new WaitForSeconds (1.2f);
		status.text = string.Empty;
	}

	public IEnumerator WinRace(){
		status.text = "You Win!";
		yield return new WaitForSeconds (1);
		status.text = "+" + PlayerPrefs.GetInt("Prize").ToString () + "$";
		yield return new WaitForSeconds (2);
		Application.LoadLevelAsync ("garage");
	}

	public IEnumerator LoseRace(){
		status.text = "You Lose!";
		yield return new WaitForSeconds (2);
		Application.LoadLevelAsync ("garage");
	}
	void FixedUpdate(){
		if (!Finished) {
			// The result is judged only when the player reaches the finish z, by whether the
			// player is then further along z than the bot. Finished makes sure this happens only
			// once.
			if (player.transform.position.z >= finish.position.z) {
				if (player.transform.position.z > bot.transform.position.z) {
					Win = true;
					PlayerPrefs.SetInt ("Cash", PlayerPrefs.GetInt ("Cash") + PlayerPrefs.GetInt ("Prize"));
					StartCoroutine (WinRace ());
				} else {
					StartCoroutine (LoseRace ());
				}
				player.GetComponent<Car> ().WaitMode = true;
				bot.GetComponent<Car> ().WaitMode = true;
				Finished = true;
			}
		}else{
			player.GetComponent<Car> ().BrakeValue = 1;
			bot.GetComponent<Car> ().BrakeValue = 1;
			player.GetComponent<Car> ().ThrottleValue = 0;
			bot.GetComponent<Car> ().ThrottleValue = 0;
		}
		}
}
