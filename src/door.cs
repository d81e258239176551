/*
 * Opening turns off the upper, lower and blocker objects together, and does nothing if any of the
 * three is unassigned.
 */
using UnityEngine;

public class door : MonoBehaviour {

	public GameObject upper;
	public GameObject lower;
	public GameObject blocker;
	public int move_to;
	
	public void open_door ()
	{
		if (upper == null || lower == null || blocker == null) {return;}
		upper.SetActive(false);
		lower.SetActive(false);
		blocker.SetActive(false);
	}
}
