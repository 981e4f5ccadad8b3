/*
 * Shows a video ad through the ad service.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class Ads : MonoBehaviour {

	public void ShowAd(){
		Advertisement.Show ();
	}
}
