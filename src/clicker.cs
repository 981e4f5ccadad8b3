/*
 * Adds one to the score on each primary click and shows it. The title hides once the score is
 * above zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class clicker : MonoBehaviour {

	public int my_score;
	public Text game_name;
	public Text score_text;
	// Use this for initialization
	void Start () {
		score_text.text = my_score.ToString ();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButtonDown (0)) {
			my_score++;
			score_text.text = my_score.ToString();
			if (my_score > 0){
				game_name.gameObject.SetActive(false);
			}
		}
	}
}
