/*
 * Holds five drop chances with their power-up names, and in Start turns the chances into running
 * totals.
 */
using UnityEngine;

public class destr_drop : MonoBehaviour {

	public int chance_A;
	public int chance_B;
	public int chance_C;
	public int chance_D;
	public int chance_E;
	
	public string pu_A;
	public string pu_B;
	public string pu_C;
	public string pu_D;
	public string pu_E;
	// Use this for initialization
	void Start () 
	{
		// Working from E downward keeps each sum built from the raw lower chances, and zero
		// chances stay zero. For example, A=10, B=0, C=5 gives C=15 and B=0.
		if (chance_E > 0) {chance_E += (chance_A+chance_B+chance_C+chance_D);}
		if (chance_D > 0) {chance_D += (chance_A+chance_B+chance_C);}
		if (chance_C > 0) {chance_C += (chance_A+chance_B);}
		if (chance_B > 0) {chance_B += (chance_A);}
	}
}
