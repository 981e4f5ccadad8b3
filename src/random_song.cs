/*
 * Plays random songs back to back, with volume and muffling that follow the player's car speed.
 * Each NextTrack run waits one clip length, starts another random song and schedules itself again,
 * so the same song can repeat. FixedUpdate looks for the Player car until one exists, then sets
 * the volume and eases the low-pass cutoff.
 */
using UnityEngine;
using System.Collections;

public class random_song : MonoBehaviour {
	public AudioSource audio;
	public AudioLowPassFilter lowpass;
	public AudioClip[] Songs;
	private float clip_time;
	public Car car;
	void Start(){
		GetComponent<AudioSource> ().clip = Songs [Random.Range (0, Songs.Length)];
		GetComponent<AudioSource> ().Play ();
		clip_time = GetComponent<AudioSource> ().clip.length;
		StartCoroutine (NextTrack ());
	}

	public IEnumerator NextTrack(){
		yield return new WaitForSeconds (clip_time);
		GetComponent<AudioSource> ().clip = Songs [Random.Range (0, Songs.Length)];
		GetComponent<AudioSource> ().Play ();
		clip_time = GetComponent<AudioSource> ().clip.length;
		StartCoroutine (NextTrack ());
	}
	// Update is called once per frame
	void FixedUpdate () {
		if (car == null) {
			if(GameObject.FindGameObjectWithTag("Player") != null){
				car = GameObject.FindGameObjectWithTag("Player").GetComponent<Car>();
			}
		}else{
			// Speed 18 gives 18/45 = 0.4; the volume never drops below 0.2 and reaches 1 at speed
			// 45.
			audio.volume = Mathf.Clamp(car.Speed/45, 0.2f, 1);
			if(car.Speed > 30){
				lowpass.cutoffFrequency = Mathf.Lerp(lowpass.cutoffFrequency, 22000, 0.01f);	
			}else{
				lowpass.cutoffFrequency = Mathf.Lerp(lowpass.cutoffFrequency, 800, 0.01f);
			}
		}
	}
}
