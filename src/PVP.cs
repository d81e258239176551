/*
 * Holds the state of a player-versus-player match: the mode, which controller drives each of the
 * four forces, their scores, and the bots' champion picks. Awake caches the main camera's
 * components, so every instance method relies on it having run. StartNewMatch clears scores and
 * draws champions for the bots. Each RoundOver credits a point, refreshes the GUI and passes the
 * round text to the main camera. CheckWinnerForce then compares scores against maxScore. The
 * static helpers return random or fixed number arrays for map building.
 */
using UnityEngine;

public class PVP : MonoBehaviour {

	public int pvpMode = 0;
	public int playWith = 0;

	public int round = 0;

	/// <summary>
	/// One controller per force, with -1 for no controller.
	/// </summary>
	public int[] forceControl = new int[]{-1,-1,-1,-1};
	public int[] forceScore = new int[4];
	public int[] forceBotChamp = new int[4];

	public int maxScore = 5;

	private s2df_main_cam GC_main;
	private Version GC_version;
	private GUI GC_gui;

	private void Awake(){
		GC_main = Camera.main.GetComponent<s2df_main_cam>();
		GC_version = Camera.main.GetComponent<Version>();
		GC_gui = Camera.main.GetComponent<GUI>();
	}

	public int lastWinner = -1;

	public string[] forceChampName = new string[]{"-","-","-","-"};

	public static Color[] forceColors = new Color[]{
		GSF.hsbColor(235,75,100),
		GSF.hsbColor(0,100,70),
		GSF.hsbColor(120,80,82),
		GSF.hsbColor(50,100,60)
	};
	public static Color[] forceColors2v2 = new Color[]{
		GSF.hsbColor(235,75,100),
		GSF.hsbColor(210,75,100),
		GSF.hsbColor(0,100,70),
		GSF.hsbColor(20,100,80)
	};
	public static string[] forceTag = new string[]{
		"<color=#4050ffff>",
		"<color=#990000ff>",
		"<color=#33ff33ff>",
		"<color=#998000ff>"
	};
	public static int tileset = 0;
	public static int tilesetFloor = 2;

	public void SetPVPMode(int mode, int pwith){
		pvpMode = mode;
		playWith = pwith;
	}

	/// <summary>
	/// Copies entries below 4 into the four slots and sets missing ones to -1, then fails if two
	/// slots share a controller. For example, {0,2,2} becomes {0,2,2,-1} and returns false. The
	/// slots stay overwritten even on failure.
	/// </summary>
	public bool SetForceControl(int[] fc){
		if(fc == null
		|| fc.Length <= 0
		){
			return false;
		}

		for(int i=0; i<forceControl.Length; i++){
			if(i < fc.Length
			&& fc[i] < 4
			){
				forceControl[i] = fc[i];
			}else{
				forceControl[i] = -1;
			}
		}

		for(int i=0; i<forceControl.Length; i++){
			for(int j=0; j<forceControl.Length; j++){
				if(i == j){
					continue;
				}
				if(forceControl[i] == -1
				|| forceControl[j] == -1
				){
					continue;
				}
				if(forceControl[i] == forceControl[j]){
					return false;
				}
			}
		}

		return true;
	}

	public void StartNewMatch(){
		forceScore = new int[4];
		round = 0;
		// Each champion index is added twice and drawn without replacement, so no champion goes to
		// more than two forces.
		System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
		for(int i=0; i<GC_version.championNames.Count; i++){
			list.Add(i);
			list.Add(i);
		}
		for(int i=0; i<forceBotChamp.Length; i++){
			int rnd = Random.Range(0,list.Count);
			forceBotChamp[i] = list[rnd];
			list.RemoveAt(rnd);
		}
	}

	/// <summary>
	/// Returns the highest-numbered force at or above maxScore, or -1 if there is none. In mode 2,
	/// forces 0 and 1 map to team 0 and forces 2 and 3 to team 1. Teammates score together, so more
	/// than one winner is expected there and the warning is skipped. lastWinner changes only when a
	/// winner is found.
	/// </summary>
	public int CheckWinnerForce(){
		int w = -1;
		int count = 0;
		for(int i=0; i<forceScore.Length; i++){
			if(forceScore[i] >= maxScore){
				w = i;
				count ++;
			}
		}
		if(count > 1 && pvpMode != 2){
			print("multiple winners?");
		}
		if(w >= 0){
			if(pvpMode == 2){
				if(w <= 1){
					w = 0;
				}else{
					w = 1;
				}
			}
			lastWinner = w;
		}
		return w;
	}

	/// <summary>
	/// lastForce is 1-based, so a value of 1 credits forceScore[0]. A value outside 1 to 4, or no
	/// players left, makes a draw, and the GUI scores are not refreshed.
	/// </summary>
	public void RoundOver(int playersLeft, int lastForce){
		string text = "\n\n";
		if(playersLeft <= 0
		|| (lastForce-1 < 0 || lastForce-1 >= forceScore.Length)
		){
			text += "Draw!";
		}else{
			if(pvpMode == 2){ //players lose or win together in 2v2
				if(lastForce == 1){ //player is in group 1
					forceScore[0] ++;
					forceScore[1] ++;
					text += GC_gui.GetForceText(0, ": +1");
				}else{ //player is in group 2
					forceScore[2] ++;
					forceScore[3] ++;
					text += GC_gui.GetForceText(1, ": +1");
				}
			}else{ //normal ffa
				forceScore[lastForce-1] ++;
				text += GC_gui.GetForceText(lastForce-1, ": +1");
			}
			for(int i=0; i<forceScore.Length; i++){
				GC_gui.ingUpdatePVP(i, forceChampName[i], forceScore[i]);
			}
		}

		GC_main.RoundOver(text);
	}

	/// <summary>
	/// Spawns the prefab off-map at (-10,-10) under the players' parent, then registers it with the
	/// main camera.
	/// </summary>
	public GameObject CreateChampion(int i, int choice){
		string name = GC_version.GetChampionPrefab(choice);
		GameObject obj = GSF.createObj(GC_main.parent_players, name, -10,-10);
		obj.GetComponent<obj_player>().PLAYER_number = i;
		GC_main.add_player(obj);
		return obj;
	}
	
	public static int[] GetAbyssArray(){
		// The upper bound is exclusive, so size is 6 to 10. For size 8, mid is 3 to 6 and the
		// result is {mid,7,9}.
		int size = Random.Range(6,11);
		int mid = 0;
		int a = 0;
		int b = 0;
		if(size == 6){
			mid = Random.Range(1,6);
			a = 6;
			b = 9;
		}else if(size == 7){
			mid = Random.Range(2,6);
			a = 7;
			b = 9;
		}else if(size == 8){
			mid = Random.Range(3,7);
			a = 7;
			b = 9;
		}else if(size == 9){
			mid = Random.Range(4,7);
			a = 7;
			b = 9;
		}else if(size == 10){
			mid = Random.Range(5,8);
			a = 7;
			b = 9;
		}
		return new int[]{mid,a,b};
	}

	public static int[] GetDestrArray(){
		int en1 = 10; //eveunits
		int en2 = 25; //enemies
		int en3 = 25; //destrs
		int nt = 25; //plain
		// With the values shown, tmp is 25 and the result is the rising totals {10,25,50,75}. The
		// clamp keeps the second entry at least 5 if the other shares pass 95.
		int tmp = 100-nt-en3-en2;
		if(tmp < 5){
			tmp = 5;
		}
		return new int[]{en1,tmp,en2+tmp,en2+tmp+en3};
	}
}
