/*
 * Holds money, heal percent, sound and type values for a collected pickup.
 */
using UnityEngine;

public class powerup : MonoBehaviour {
	//unit
	public int add_money = 0;
	//player
	public float heal_perc = 0;
	public int soundCollect = 5;
	public int specialType = 0;
}
