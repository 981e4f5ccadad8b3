/*
 * Shows an achievement popup and pays its prize. names, icons and prizes are matched by index. A
 * name that is not in the list does nothing. FixedUpdate fades the CanvasGroup out during the last
 * second of the 5-second timer.
 */
using UnityEngine;
using UnityEngine.UI;
public class achievements : MonoBehaviour {
	public Sprite[] icons;
	public string[] names;
	public int[] prizes;
	public Image ico;
	public Text name_text;
	public Text prize_text;
	public float timer;

	public void ShowNow(string name){
		for (int i = 0; i < (names.Length); i++) {
			// Every matching entry pays, so a name listed twice credits both prizes.
			if(name == names[i]){
				ico.sprite = icons[i];
				name_text.text = name + "!";
				prize_text.text = "+" + prizes[i].ToString() + "$";
				PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") + prizes[i]);
				timer = 5;
			}
		}
	}

	// Update is called once per frame
	void FixedUpdate () {
		if (timer > 0) {
			timer -= 0.02f;
			GetComponent<CanvasGroup>().alpha = Mathf.Clamp(timer, 0, 1);
		}
	}
}
