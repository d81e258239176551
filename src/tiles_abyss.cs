/*
 * Swaps this object's sprite to one picked by index from an inspector-assigned tileset.
 */
using UnityEngine;

public class tiles_abyss : MonoBehaviour {
	SpriteRenderer spriteRen;
	public Sprite[] tileset = new Sprite[4];

	void Awake(){
		// abyss_set_tile relies on this cached renderer, so Awake must run first.
		spriteRen = GetComponent<SpriteRenderer> ();
	}

	public void abyss_set_tile(int num){
		if (num < 0 || num >= tileset.Length) {
			// do nothing, invalid num
			return;
		}

		spriteRen.sprite = tileset [num];
	}

}
