/*
 * Picks wall and floor indices from the current dungeon, or from PVP's static values in PVP mode.
 * It then writes the five chosen sprites into the main camera's tilesetSprites.
 */
using UnityEngine;

public class Tileset : MonoBehaviour {

	public Sprite[] wallLong;
	public Sprite[] wallLongDoor;
	public Sprite[] wallShort;
	public Sprite[] wallShortDoor;

	public Sprite[] floor;

	public int tileset;
	public int tilesetFloor;

	private s2df_main_cam GC_main;
	private Version GC_version;

	private void Awake(){
		GC_main = Camera.main.GetComponent<s2df_main_cam>();
		GC_version = Camera.main.GetComponent<Version>();
	}

	public void UpdateTileset(){
		int a = GC_version.GetAtDungeon();
		tileset = GC_version.d[a].tileset;
		tilesetFloor = GC_version.d[a].tilesetFloor;

		if(GC_main.modePVP){
			tileset = PVP.tileset;
			tilesetFloor = PVP.tilesetFloor;
		}

		// Clamps to the last index that all four wall arrays share, so the writes below stay in
		// range.
		int minLength = Mathf.Min(Mathf.Min(wallLong.Length,wallLongDoor.Length), Mathf.Min(wallShort.Length,wallShortDoor.Length));
		if(tileset >= minLength){
			tileset = minLength-1;
		}
		if(tilesetFloor >= floor.Length){
			tilesetFloor = floor.Length-1;
		}

		// Slots 0 to 3 hold wall variants and slot 4 holds the floor.
		if(GC_main.tilesetSprites.Length < 5){
			GC_main.tilesetSprites = new Sprite[5];
		}
		GC_main.tilesetSprites[0] = wallLong[tileset];
		GC_main.tilesetSprites[1] = wallLongDoor[tileset];
		GC_main.tilesetSprites[2] = wallShort[tileset];
		GC_main.tilesetSprites[3] = wallShortDoor[tileset];
		GC_main.tilesetSprites[4] = floor[tilesetFloor];
	}
}
