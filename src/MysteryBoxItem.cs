/*
 * Gives the Player a random reward when they touch the box. Start reads the part categories of
 * the Player's car, which holds each category's parts after its stock one. It then picks either a
 * car from cars or a random part within a random category. FixedUpdate turns the box toward the
 * camera and fades its tint in while active and out once collected. GetPrize saves the reward to
 * PlayerPrefs and destroys the box and its text 3 seconds later.
 */
using UnityEngine;
using System;
public class MysteryBoxItem : MonoBehaviour {

	public string[] categories;
	public string[] parts;
	public string[] cars;
	public bool NewCar;
	public string target_category;
	public string target;
	public bool active;
	public TextMesh info;
	// Use this for initialization
	void Start () {
		Car car = GameObject.FindGameObjectWithTag("Player").GetComponent<Car>();
		categories = car.parts_categories;
		for(int i = 0; i < categories.Length; i++){
			// Keeps only the text after the last '/'.
			categories[i] = categories[i].Split('/')[categories[i].Split('/').Length-1];
		}
		// The integer Random.Range excludes its maximum, so this draws 0 to 9 and gives a car one
		// time in ten.
		if(UnityEngine.Random.Range(0,10) == 5){
			target = cars[UnityEngine.Random.Range(0,cars.Length)];
			NewCar = true;
		}else{
			int rand = UnityEngine.Random.Range(0, categories.Length);
			Transform category = car.transform.Find(categories[rand]);
			parts = new string[category.childCount-1];
			for(int z = 0; z < parts.Length; z++){
				parts[z] = category.GetChild(z+1).name;
			}
			target_category = categories[rand];
			target = parts[UnityEngine.Random.Range(0,parts.Length)];
		}
		active = true;
	}
	void FixedUpdate(){
		transform.LookAt(Camera.main.transform.position);
		if(active){
			GetComponent<MeshRenderer>().material.SetColor("_TintColor", new Color(0.5f,0.5f,0.5f,Mathf.Lerp(GetComponent<MeshRenderer>().material.GetColor("_TintColor").a, 1, 0.1f)));
			info.text = string.Empty;
		}else{
			GetComponent<MeshRenderer>().material.SetColor("_TintColor", new Color(0.5f,0.5f,0.5f,Mathf.Lerp(GetComponent<MeshRenderer>().material.GetColor("_TintColor").a, 0, 0.1f)));
			info.text = target + " " + target_category + "!";
			info.transform.localPosition += info.transform.up *  0.01f;
		}
	}
	void OnTriggerEnter(Collider col){
		if(col.CompareTag("Player") && active){
			GetPrize();
		}
	}

	public void GetPrize(){
		if(NewCar){
			PlayerPrefs.SetInt(target, 1);
			active = false;
			info.transform.parent = Camera.main.transform;
			GameObject.Find("notification_fx").GetComponent<AudioSource>().Play ();
			Destroy(info.gameObject, 3);
			Destroy(this.gameObject, 3);
		}else{
			// Stores the part in the first empty slot from slot0 to slot99; if all 100 are taken,
			// nothing is stored and the box stays active.
			for(int i = 0; i < 100;i++){
				if(PlayerPrefs.GetString("slot" + i).Length == 0){
					PlayerPrefs.SetString("slot" + i, target_category + "/" + target);
					active = false;
					info.transform.parent = Camera.main.transform;
					GameObject.Find("notification_fx").GetComponent<AudioSource>().Play ();
					Destroy(info.gameObject, 3);
					Destroy(this.gameObject, 3);
					i = 100;
				}
			}
			}

	}
}
