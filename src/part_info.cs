/*
 * A part's data, read from Resources/Parts/<Category>/<Part>/info: its power and its price.
 */
using UnityEngine;

public class part_info : MonoBehaviour {
	public int hp;
	public int price;
}
