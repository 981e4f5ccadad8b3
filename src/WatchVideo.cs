/*
 * Pulses the button's scale and switches its text every 1.5 seconds. ShowAd adds 500 to Cash
 * before showing the ad, refreshes the bank text and hides the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class WatchVideo : MonoBehaviour {
	public Ads ads_manager;
	public Text Bank;
	public Text text;
	private float bounce;
	private float timer = 1.5f;
	void Start(){
		text.text = "GET\n500$";
	}
	void FixedUpdate(){
		bounce = Mathf.PingPong(Time.time / 2, 0.1f);
		transform.localScale = new Vector3(1 + bounce, 1 + bounce, 1);
		if (timer > 0) {
			// Takes 0.02 off per fixed step, so 1.5 lasts 75 steps.
			timer -= 0.02f;		
		} else {
			if (text.text == "WATCH\nVIDEO") {
				text.text = "GET\n500$";
			} else {
				text.text = "WATCH\nVIDEO";
			}
			timer = 1.5f;
		}
	}
	public void ShowAd(){
		PlayerPrefs.SetInt ("Cash", PlayerPrefs.GetInt ("Cash") + 500);
		ads_manager.ShowAd ();
		Bank.text = PlayerPrefs.GetInt ("Cash").ToString () + "$";
		gameObject.SetActive (false);
	}
}
