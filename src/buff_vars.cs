/*
 * Holds a single public flag, keepSpriteColor, set in the inspector.
 */
using UnityEngine;

public class buff_vars : MonoBehaviour {

	public bool keepSpriteColor;
	
}
