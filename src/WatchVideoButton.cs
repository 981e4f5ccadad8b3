/*
 * Pulses the button's scale and switches its text every 2 seconds. The timer starts at 0, so
 * "WATCH VIDEO" appears on the first step.
 */
using UnityEngine;
using UnityEngine.UI;

public class WatchVideoButton : MonoBehaviour {

	public Text text;
	private float timer;
	private bool show_watch_video;
	// Update is called once per frame
	void FixedUpdate () {
		if (timer > 0) {
			timer -= 0.02f;
		} else {
			timer = 2;
			show_watch_video = !show_watch_video;
			if(show_watch_video){
				text.text = "WATCH VIDEO";
			}else{
				text.text = "GET FREE 500$";
			}
		}
		transform.localScale = new Vector3 (1 + Mathf.PingPong (Time.time * 0.5f, 0.1f), 1 + Mathf.PingPong (Time.time * 0.5f, 0.1f), 1);
	}
}
