using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

public class GUI : MonoBehaviour {

	public GameObject parentGUI, parentFixed, objButtonsPS, objFullscreenImage;
	private bool scriptStarted = false;
	private bool isWebPlayer;
	//main vars
		//lokal scripts
		private s2df_main_cam GC_main; //main camera script
		private Version GC_version;
		private PVP GC_pvp;
		//skript intern vars
		private int[] atGUI = new int[4]; //gui status of all players:
		// 0: player not in game yet (but can join)
		// 1: at hero parameters
		// 2: in dungeon (wait screen as long as other players are on hero parameters or shops)
		// 3: not ingame (no input)
		// 4: new rare item selection
		// 5: new rare item selection (wait screen as long as other players are on new item selection screen)
		// 6: inventory (after pressing A, by atB=2)
		// 7: start screen (atB=0, creats/disappears after atA=2)
		// memory: last status before shopping, via prepare
		// 8: dungeon page shows up (first page; first map choice)		NameHeroPage
		// 9: new hero name input
		// 10: hero class prepared
		// 11: reselect dungeon (in dungeon of timer=0)
		// 12: prepare new map (screen with buttons type 0 equips, 1 stats, 2 inventory, 3 blacksmith, 4 play, 5 leave to mainmenu
		// 13: blacksmith item choice
		// 14: pause menu
		
		// multiplayer: 15: pvp mode choice menu
		// 16: pvp teams choice
		// 17: not in pvp game, wait for others (immediatly jumps to 18?)
		// 18: choose champ first (before wait screen)
		// 19: pvp options
		// 20: pvp wait screen until others are done
		// 21: pvp pause menu
		// 22: pvp win screen (based on user code but also for other players)
		// 23: dungeon lost (screen can come from not atTimer>0), exp and gold are lost.
		// 24: prepare before next stage (skip dungeon selection)
		// 25: stage/dungeon cleared (first time)
		// 26: wait screen before next stage start
		// 27: load a previous created hero
		// 28: create new hero (choose class)
		// 29: new angel blessing
		// 30: new devil blessing
		// 31: wait screen after new blessing
		// 32: splash screen
		// 33: how to play screen
		private GameObject[] textObjs = new GameObject[4]; //menu text per player
	[HideInInspector]
	public int babo = -1; //player which is in menu control (-1 if none, even when multiple players at -1). only for alpha when multiple people are playing, in future "start and joine game"-state
	private string tagColorSel = "<color=#888800ff>";
	private string tagColorPosSel = "<color=#31466fff>";
	private string tagSelClose = "</color>";
	private string tagEqu = "<color=#884400ff>";
	private string tagVal = "<color=#009900ff>";
	private string tagError = "<color=#990000ff>";
	private string tagGold = "<color=#f5c856ff>";
	private string tagGrey = "<color=#666666ff>";
	private string tagDarkGrey = "<color=#444444ff>";
	private string tagColorClose = "</color>";
	
	//button strings
	private string[] buttons = { "<color=#009900ff>A</color>", "<color=#0049ffff>X</color>", "<color=#cc2c00ff>B</color>", "<color=#f2c001ff>Y</color>", "<color=#888888ff>Start</color>", "<color=#888888ff>Back</color>", "<color=#888888ff>LB</color>", "<color=#888888ff>RB</color>" };
	private string[] buttonsKB_A = { "<color=#009900ff>[S]</color>", "<color=#0049ffff>[A]</color>", "<color=#cc2c00ff>[D]</color>", "<color=#f2c001ff>[W]</color>", "<color=#888888ff>Start</color>", "<color=#888888ff>Back</color>", "<color=#888888ff>LB</color>", "<color=#888888ff>[E]</color>" };
	private string[] buttonsKB_B = { "<color=#009900ff>[5]</color>", "<color=#0049ffff>[4]</color>", "<color=#cc2c00ff>[6]</color>", "<color=#f2c001ff>[8]</color>", "<color=#888888ff>Start</color>", "<color=#888888ff>Back</color>", "<color=#888888ff>LB</color>", "<color=#888888ff>[9]</color>" };
	private string[] colorsPS = { "<color=#7aa1f5ff>", "<color=#ff80ffff>", "<color=#ff7458ff>", "<color=#00f8f5ff>" };
	private string[][] xbya = { new string[]{"X", "B", "Y", "A"}, new string[]{"X", "B", "Y", "A"}, new string[]{"X", "B", "Y", "A"}, new string[]{"X", "B", "Y", "A"} };
	private bool showKeyboard = true;
//content parsing
		private List<List<List<string>>> content = new List<List<List<string>>>(); //2 d list per player, content[0][0][0] is "Ok" button
		private List<List<List<int>>> posSelections = new List<List<List<int>>>(); //x,y position per possible selection
		private List<List<int>> posSelIndex = new List<List<int>>(); //x position per possible selection; for checking A or B input and changing displayed text
		[HideInInspector]
		public List<List<int>> storeNumbers = new List<List<int>>(); //int number for each player (x and y pos), last value is string length
		string[] displayNew = new string[4];
		private Point[] atSelection = new Point[4]; //position on screen
		[HideInInspector]
		public Point[] atContent = new Point[4]; //x at NPC, y last menu
//special vars
		int[] modeHori = new int[4], modeVert = new int[4]; //special arrow select styles, 0=select, 1=page
		int[] goBackToState = new int[]{ -1, -1, -1, -1 };
		string[] displayError = new string[]{ string.Empty, string.Empty, string.Empty, string.Empty };
		float[] displayErrorCD = new float[4]; //delete error text after 1 second
		//inventory vars
		private List<List<List<Item>>> cloneInv = new List<List<List<Item>>>(); //save all items (last is equipped if any) for inventory
		//pvp vars
		private int[] pvpForceControl = new int[]{ -1,-1,-1,-1 }; //bonus force display text
	
	//ingame 
		bool showIGGandGreenlight = true;
		public GameObject[] ingameFrame = new GameObject[4]; //show appropriate background and sprites for each player
		public GameObject[] ingameClassIcon = new GameObject[4]; //corresponding class icon
		public GameObject[] ingameExpBG = new GameObject[4]; //corresponding exp bg
		public GameObject[] ingameExpBar = new GameObject[4]; //corresponding exp bar
		private float expBarLen = 3.4f;
		private GameObject[] ingameText = new GameObject[4]; //txt in frame; "Lvl: XX exp: YYY.Y%"
		private GameObject[] itValue = new GameObject[4];
		private GameObject[] itLevel = new GameObject[4], itLevelValue = new GameObject[4];
//textures
		public Sprite[] images = new Sprite[0]; //0=new weapon, 1=skull, 2=healer, 3=robe char, 4=cloth char, 5=head, 6=chest, 7=hands, 8=legs, 9=legs-, 10=huge unknown, 11=empty round bg, 12=armored fighter, 13=sword fighter, 14=sword angel, 15=balanced fighter, 16=dual swords angel, 17=speed fighter, 18=angel container, 19=mini skull, 20=no item, 21=warrior champ, 22=spear guy, 23=roman soldier, 24=paladin fighter, 25=knight fighter, 26=pvp gui, 27=kb_standard, 28=half skeleton half keyboard, 29=claw skeleton, 30=helme skeleton, 31=shopping skeleton
		public GameObject[] backgroundImage = new GameObject[4], backgroundFrame = new GameObject[4], logoImage = new GameObject[5]; //for new items etc. logo: 0=logo, 1=width, 2=height, 3=version, 4=credits
//Actual Variables
		float[] ingToughness = new float[4], ingThread = new float[4];
		int[] ingGold = new int[4], ingLevel = new int[4];
		float[] ingExp = new float[4];
	// Use this for initialization
	void Awake() {
		if(ingameExpBG[0]!=null)	expBarLen = ingameExpBG[0].transform.localScale.x;
		GC_main = Camera.main.GetComponent<s2df_main_cam>();
		GC_version = Camera.main.GetComponent<Version>();
		GC_pvp = Camera.main.GetComponent<PVP>();
	}
	/// <summary>
	/// Runs once. Both the per-player lists and ini depend on the main camera script having
	/// finished loading.
	/// </summary>
	public void Start_custom(){		//called from main cam after some loadings are done
		if(scriptStarted)	return;
		SystemButtons();
		logoImage[3].guiText.text = GC_version.GetVersionText();
		for(int i=0;i<4;i++){
			content.Add(new List<List<string>>());
			posSelections.Add(new List<List<int>>());
			cloneInv.Add(new List<List<Item>>());
			posSelIndex.Add (new List<int>());
			storeNumbers.Add (new List<int>());
			displayNew[i] = string.Empty;
			atSelection[i] = new Point(0, 0);
			atContent[i] = new Point(0, 0);
			newHeroName.Add(new List<string>());
		}
		ini();
		scriptStarted = true;
	}
	// Update is called once per frame
	void Update () {
		// Error timers count down only while the menu UI is active.
		if(!scriptStarted || !GC_main.UI_pause)	return;
		//update player display error
		for(int i=0;i<displayErrorCD.Length;i++){
			if(displayErrorCD[i] > 0f){
				displayErrorCD[i] -= Time.deltaTime;
				if(displayErrorCD[i] <= 0f) displayError[i] = string.Empty;
			}
		}
	}
	//=================== set up ==========================
	private void SystemButtons(){
		bool playstationButt = false; //playstation button style
		if(playstationButt){
			GUIText tempT = objButtonsPS.guiText;
			for(int i=0;i<xbya.Length;i++){
				xbya[i] = new string[]{ colorsPS[1]+tempT.text[1]+tagColorClose, colorsPS[2]+tempT.text[2]+tagColorClose, colorsPS[3]+tempT.text[3]+tagColorClose, colorsPS[0]+tempT.text[0]+tagColorClose };
			}
		}else{
			for(int i=0;i<xbya.Length;i++){
				xbya[i] = new string[]{ buttons[1], buttons[2], buttons[3], buttons[0] };
			}
			//show left-handed keyboard
			RefreshShowKeyboard();
		}
		Destroy(objButtonsPS);
	}
	/// <summary>
	/// showKeyboard is forced to false first, because ButtonsShowKeyboard returns early when the
	/// value is unchanged. Only player 0 gets keyboard labels.
	/// </summary>
	public void RefreshShowKeyboard(){
		if(!showKeyboard)	return;
		showKeyboard = false;
		ButtonsShowKeyboard(true, 0);
	}
	/// <summary>
	/// The flag is shared by all players while the labels belong to player i, so a call for another
	/// player with the same value is skipped.
	/// </summary>
	public void ButtonsShowKeyboard(bool show, int i){
		if(show == showKeyboard)	return;
		showKeyboard = show;
		if(show){
			if(GC_main.activeKeyboardType == 1)
				xbya[i] = new string[]{ buttonsKB_B[1], buttonsKB_B[2], buttonsKB_B[3], buttonsKB_B[0] };
			else
				xbya[i] = new string[]{ buttonsKB_A[1], buttonsKB_A[2], buttonsKB_A[3], buttonsKB_A[0] };
		}else{
			xbya[i] = new string[]{ buttons[1], buttons[2], buttons[3], buttons[0] };
		}
	}
	public void DebugText(string t){
		logoImage[5].guiText.text = t;
	}
	/// <summary>
	/// Central state switch for player i. It sets the layout (logo, centred text, menu images)
	/// first and then the page content. goBackSta, when 0 or more, overrides input_back for this
	/// state. Modes reset to cursor selection, and some states set page mode afterwards.
	/// </summary>
	public void changeState(int i, int s, int goBackSta){		//normal state change, changes gui
		atGUI[i] = s;
		goBackToState[i] = goBackSta;
		parentGUI.SetActive(true);
		//show input is valid
		GC_main.CallInputPause(i);
		//reset modes
		modeHori[i] = 0;
		modeVert[i] = 0;
		//default change of logo size etc.
		if(s == 0 || s == 17){	//before start (press X), wait pvp choose team to start
			SetShowLogo(false, false);
			SetShowMenuImages(i, false);
			PlayerSetCenterText(i, false);
		}else if(s == 7 || s == 8 || s == 15){	//start, dungeon choice or pvp mode. show credits with logo again
			SetShowLogo(true, true);
			PlayerSetCenterText(i, true);
		}else if(s == 14 || s == 21 || s == 22 || s == 23 || s == 25 || s == 19){	//pause screens or scores. not logo
			SetShowLogo(true, false);
			PlayerSetCenterText(i, true);
		}else if(s == 3){
			PlayerSetCenterText(i, false);	//empty screen
		}else if(s == 32 || s == 33){	//splash screen or how to play; not logo but image screen or text page
			SetShowLogo(false, false);
			PlayerSetCenterText(i, true);
		}else{	//not logo, menu images. e.g. if entered parentGUI = true if babo=-1 during coming from start screen
			SetShowLogo(false, false);
			SetShowMenuImages(i, true);
			PlayerSetCenterText(i, false);
		}
		// player status change
		if(s == 0 || s == 17){	//start screen (s=0), pvp wait to switch teams (s=17)
			List<List<string>> ns = new List<List<string>>();
			List<string> nc = new List<string>();
			string displayStr = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\nPress "+xbya[i][3];
			nc.Add(displayStr);
			ns.Add(nc);
			ChangeContentNew(i, ns, 0);
		}else if(s == 1){	//player stats
			List<List<string>> ns = GetContentStats(i);
			modeHori[i] = 1;
			ChangeContentNew(i, ns, 0);
		}else if(s == 2 || s == 5 || s == 20 || s == 26 || s == 31){	//dungeon, enditem, stage or wavewait screen, blessing wait screen, wait for others screen
			List<List<string>> ns = new List<List<string>>();
			List<string> nc = new List<string>();
			string displayStr = PlayerTag(i)+"Waiting for\nother players...";
			nc.Add(displayStr);
			ns.Add(nc);
			ChangeContentNew(i, ns, 0);
		}else if(s == 3){	//not ingame (but can be pvp waitscreen)
			List<List<string>> ns = new List<List<string>>();
			List<string> nc = new List<string>();
			string displayStr = string.Empty;
			nc.Add(displayStr);
			ns.Add(nc);
			ChangeContentNew(i, ns, 0);
		}else if(s == 4){	//new rare item wait screen
			List<List<string>> ns = GetContentNewItem(i);
			modeHori[i] = 1;
			ChangeContentNew(i, ns, 0);
		}else if(s == 6){	//inventory
			List<List<string>> ns = GetContentInventory(i);
			modeHori[i] = 1;
			ChangeContentNew(i, ns, 0);
		}else if(s == 7){	//start screen press X
			GC_main.PlayMusic(1);	//restart music
			for(int n=0;n<4;n++){
				GC_main.heroNames[n] = string.Empty;	//delete hero names
			}
			GC_main.dungeon_level = -1;	//reset global dungeon control
			List<List<string>> ns = new List<List<string>>();
			List<string> nc = new List<string>();
			string displayStr = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\nPress "+tagGrey+"[Enter]"+tagColorClose+" or "+xbya[1][3];
			if(showIGGandGreenlight){
				displayStr += tagGrey+"\n\n\n\n\n\nClick on "+tagGold+"Indiegogo"+tagColorClose+" or "+tagVal+"Greenlight"+tagColorClose+" \nand help legends of pixelia.\nThank you!"+tagColorClose;
			}
			nc.Add(displayStr);
			ns.Add(nc);
			ChangeContentNew(i, ns, 0);
		}else if(s == 8){	//first shop state
			GC_main.PlayMusic(1);	//restart music
			for(int n=0;n<4;n++){
				GC_main.heroNames[n] = string.Empty;	//delete hero names
				// Choosing the mode belongs to babo, so every other player leaves the game and is
				// moved to the empty state.
				if(n!=babo){
					GC_main.player_active[n] = false;
					changeState(n, 3);
				}
			}
			GC_main.dungeon_level = -1;	//reset global dungeon control
			List<List<string>> ns = GC_version.GetContentChooseMode(i);
			ChangeContentNew(i, ns, 0);
		}else if(s == 9){	//select load or create hero
			GC_main.PlayMusic(1);	//restart music
			GC_main.heroNames[i] = string.Empty;
			if(i==babo)	GC_main.dungeon_level = -1;	//reset global dungeon control
			GC_main.UpdateSaveFiles();
			// With no save files there is nothing to load, so the player goes straight to class
			// choice and Back leads to mode choice (8), or for any other player out of the game (0).
			if(GC_main.saveFiles == null || GC_main.saveFiles.Count <= 0){
				changeState(i, 28, i==babo ? 8 : 0);	//if no heros -> create hero, going back goes to mode choice
				return;
			}
			List<List<string>> ns = new List<List<string>>();
			List<string> nc = new List<string>();
			string displayStr = "- Adventure -\n\nLoad an old hero or\ncreate a new one?\n\n";
			displayStr += "[ [[Load Hero]] ]\n[ [[New Hero]] ]\n\n[ [[Back]] ]\n";
			nc.Add(displayStr);
			ns.Add(nc);
			ChangeContentNew(i, ns, 0);
		}else if(s == 10){	//enter name
			GC_main.PlayMusic(1);	//restart music
			GC_main.heroNames[i] = string.Empty;
			if(i==babo)	GC_main.dungeon_level = -1;	//reset global dungeon control
			ResetHeroName(i);
			List<List<string>> ns = GetContentNameHero(i);
			ChangeContentNew(i, ns, 0);
		}else if(s == 11){	//dungeon selection
			GC_main.PlayMusic(1);	//restart music
			GC_main.dungeon_level = -1;
			List<List<string>> ns = GetContentChooseDungeon(i);
			modeHori[i] = 1;
			ChangeContentNew(i, ns, 0);
			// Page mode with change -1 wraps to the last page, which is the highest dungeon
			// reached, without playing a sound.
			input_selH(i, -1, false);	//select the new dungeon, if there's a new dungeon to go to
		}else if(s == 12 || s == 24){	//2nd shop and prepare in later stages
			GC_main.PlayMusic(1);	//restart music
			List<List<string>> ns = GetContentPrepare(i, s);
			ChangeContentNew(i, ns, 0);
		}else if(s == 13){	//blacksmith
			GC_main.PlayMusic(1);	//restart music
			List<List<string>> ns = GetContentBlacksmith(i);
			modeHori[i] = 1;
			ChangeContentNew(i, ns, 0);
		}else if(s == 14){		//pause when in dungeon
			// Pause and game over are shown only to babo. Every other player gets the empty
			// screen.
			if(i!=babo){	//only the hero who muted the game can unmute it
				changeState(i, 3);
				return;
			}
			List<List<string>> ns = new List<List<string>>();
			List<string> nc = new List<string>();
			string displayStr = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n- Pause -\n\n";
			displayStr += "[ [[Resume]] ]\n[ [[Leave Dungeon]] ]\n";
			nc.Add(displayStr);
			ns.Add(nc);
			ChangeContentNew(i, ns, 0);
		}else if(s == 15){	//choose a pvp mode (deathmatch; 1vs1; 2vs2)
			GC_main.PlayMusic(1);	//restart music
			List<List<string>> ns = new List<List<string>>();
			List<string> nc = new List<string>();
			string displayStr = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n- Versus -\n\nChoose a PvP mode:\n\n";
			displayStr += "[ [[Death Match]] ]\n[ [[1 vs 1]] ]\n[ [[2 vs 2]] ]\n\n[ [[Back]] ]\n";
			nc.Add(displayStr);
			ns.Add(nc);
			ChangeContentNew(i, ns, 0);
		}else if(s == 16){ //choose pvp teams
			GC_main.PlayMusic(1);	//restart music
			PVPSetDefaultTeams(i);
			List<List<string>> ns = GetContentSetTeams(i);
			// A null team page means an unsupported pvp mode, so champion choice follows at once.
			if(ns==null){
				SelCharPVP(i);
				return;
			}
			ChangeContentNew(i, ns, 0);
		}else if(s == 18){	//select character after teams
			GC_main.PlayMusic(1);
			List<List<string>> ns = GetContentPVPChampions(i);
			modeHori[i] = 1;
			ChangeContentNew(i, ns, 0);
		}else if(s == 19){	//pvp options
			GC_main.PlayMusic(1);	//restart music
			List<List<string>> ns = GetContentOptions(i);
			ChangeContentNew(i, ns, 0);
		}else if(s == 21){ 	//pvp pause (only keyboard esc)
			if(i!=babo){	//only the hero who muted the game can unmute it
				changeState(i, 3);
				return;
			}
			List<List<string>> ns = new List<List<string>>();
			List<string> nc = new List<string>();
			string displayStr = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n- Pause -\n\n";
			displayStr += "[ [[Resume]] ]\n[ [[Team Settings]] ]\n";
			nc.Add(displayStr);
			ns.Add(nc);
			ChangeContentNew(i, ns, 0);
		}else if(s == 22){	//pvp end
			List<List<string>> ns = new List<List<string>>();
			List<string> nc = new List<string>();
			int winTeam = GC_pvp.lastWinner;
			string displayStr = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n- Match Over -\n\n"+GetForceText(winTeam, "\nwon the match.")+"\n\nWhat to do next?\n\n";
			displayStr += "[ [[Play Again]] ]\n[ [[Team Settings]] ]\n";
			nc.Add(displayStr);
			ns.Add(nc);
			ChangeContentNew(i, ns, 0);
		}else if(s == 23){	//player dead (just for host yet)
			if(i!=babo){	//only the boss decides what to do next
				changeState(i, 3);
				return;
			}
			List<List<string>> ns = new List<List<string>>();
			List<string> nc = new List<string>();
			string displayStr = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n- Game Over -\n\nWhat to do next?\n\n";
			displayStr += "[ [[Restart Dungeon]] ]\n[ [[Leave Dungeon]] ]\n";
			nc.Add(displayStr);
			ns.Add(nc);
			ChangeContentNew(i, ns, 0);
		}else if(s == 25){	//dungeon complete
			List<List<string>> ns = GetContentDungeonClear(i);
			ChangeContentNew(i, ns, 0);
		}else if(s == 27){	//load hero
			GC_main.PlayMusic(1);
			GC_main.heroNames[i] = string.Empty;	//delete hero names
			if(i==babo)	GC_main.dungeon_level = -1;	//reset global dungeon control
			GC_main.UpdateSaveFiles();
			if(GC_main.saveFiles == null || GC_main.saveFiles.Count <= 0){
				changeState(i, 28, 8);	//if no heros -> create hero, going back goes to mode choice
				return;
			}
			List<List<string>> save = GetContentLoadHero(i);
			if(save.Count < 1){
				changeState(i, 28, 8);	//if no heros -> create hero, going back goes to mode choice
				return;
			}
			modeHori[i] = 1;
			ChangeContentNew(i, save, 0);
		}else if(s == 28){	//create new hero
			GC_main.PlayMusic(1);	//restart music
			GC_main.heroNames[i] = string.Empty;
			if(i==babo)	GC_main.dungeon_level = -1;	//reset global dungeon control
			List<List<string>> save = GetContentCreateHero(i);
			modeHori[i] = 1;
			ChangeContentNew(i, save, 0);
		}else if(s == 29 || s == 30){	//new blessing
			List<List<string>> ns = GetContentNewBlessing(i, s);
			ChangeContentNew(i, ns, 0);
		}else if(s == 32){	//splash screen
			List<List<string>> save = new List<List<string>>();
			List<string> saveIt = new List<string>();
			string displayStr = string.Empty;
			saveIt.Add(displayStr);
			save.Add(saveIt);
			ChangeContentNew(i, save, 0);
			// States are set per player 0-3 during ini, so the splash image is set once, when the
			// last player is set.
			if(i == 3)	SetFullscreenImage(images[18]); //set image only on last run (this state is just called on start)
		}else if(s == 33){	//how to play
			GC_main.PlayMusic(1);	//restart music
			List<List<string>> save = GetContentHowToPlay(i);
			modeHori[i] = 1;
			ChangeContentNew(i, save, 0);
		}else{	//ingame
			showIngame(i);	//set hud frame and exp transparent
			return;
		}
		// Menu states hide the in-game HUD for this player.
		setActiveIngame(i, false);	//hide ingame hud (for menu items)
	}
	public void changeState(int i, int s){
		changeState(i, s, -1);
	}
	//button inputs
	public void input_okay(int i){
		// Dispatches the confirm button by state. Most handlers read the cursor through GetSelNum.
		int atSt = atGUI[i];
		GC_main.PlaySound(9);
		if(atSt == 0){	//join the game
			GC_main.player_active[i] = true;
			changeState(i, 9);
		}else if(atSt == 1){	//stat action (add points)
			StatsAction(i);
		}else if(atSt == 3 || atSt == 7){	//introducing this is babo (character choice active)
			SetBabo(i);
		}else if(atSt == 4){	//new rare item equip
			EvNewItem(i);
		}else if(atSt == 6){	//inventory action
			InventoryAction(i);
		}else if(atSt == 8){	//choose dungeon mode
			GC_version.EvChooseMode(i);
		}else if(atSt == 9){	//load/create hero event
			EvLoadCreateHero(i);
		}else if(atSt == 10){	//enter name of hero
			EvNameHero(i);
		}else if(atSt == 11){	//choose dungeon
			EvChooseDungeon(i);
		}else if(atSt == 12){	//shop before dungeon
			EvPrepare(i);
		}else if(atSt == 13){	//blacksmith
			EvBlacksmith(i);
		}else if(atSt == 14){	//pause menu
			ChoosePauseMenu(i);
		}else if(atSt == 15){	//pvp mode
			EvPVPMode(i);
		}else if(atSt == 16){	//pvp teams
			EvPVPTeams(i);
		}else if(atSt == 17){	//check to cancel pvp team leave
			GC_main.player_active[i] = true;
			SelCharPVP(i);
		}else if(atSt == 18){	//pvp character choice
			EvChooseChampion(i);
		}else if(atSt == 19){	//pvp options
			EvOptions(i);
		}else if(atSt == 21){	//pvp pause menu
			ChoosePauseMenuPVP(i);
		}else if(atSt == 22){	//pvp result
			EvMatchOver(i);
		}else if(atSt == 23){	//player dead
			EvGameOver(i);	//back to hero parameters
		}else if(atSt == 24){	//shop before next dungeon stage
			EvStageClearPrepare(i);
		}else if(atSt == 25){	//dungeon accomplished
			//back to shop; a dead hardcore hero cannot go on, as in LeaveDungeon
			for(int n=0;n<4;n++){
				obj_player pl = GC_main.player_active[n] ? GC_main.player_heroes[n].GetComponent<obj_player>() : null;
				if(pl && pl.isHardcore && pl.numDeaths > 0){
					changeState(n, 27);	//to load hero
				}else if(n==babo){
					changeState(n, 11);	//to dungeon select
				}else if(GC_main.player_active[n]){
					changeState(n, 12);	//to upgrade before dungeon (or first stage)
				}else{
					changeState(n, 0);	//to stay away
				}
			}
		}else if(atSt == 27){	//select the displayed hero
			EvLoadHero(i);
		}else if(atSt == 28){	//choose hero class
			GC_version.EvCreateHero(i);
		}else if(atSt == 29 || atSt == 30){	//blessing okay
			EvNewBlessing(i, atSt);
		}else if(atSt == 33){	//end of how to play -> main menu	
			if(i == babo)	input_back(i);
		}
	}
	public void input_back(int i){
		int atSt = atGUI[i];
		GC_main.PlaySound(8);
		GC_main.StopSound(9);	//stop item jingle
		// A back target stored by changeState wins over all the per-state rules below. Going back
		// to the start screen (0) leaves the game, as Back on state 9 does.
		if(goBackToState[i] >= 0){
			if(goBackToState[i] == 0)	GC_main.player_active[i] = false;
			changeState(i, goBackToState[i]);
		}
		else if (atSt == 9){	//something went wrong, load/create hero; this hero leave game
			// When babo backs out of load/create, everyone returns to the mode choice. Any other
			// player backing out leaves the game.
			if(i==babo){	//if self creates issue
				for(int n=0;n<4;n++){
					if(n==babo){
						changeState(n, 8);	//to start dungeon choice
					}else{
						changeState(n, 3);	//hide rest of players
					}
				}
			}else{	//if someone else creates issue, this player leaves
				GC_main.player_active[i] = false;
				changeState(i, 0);	//player not ingame
			}
		}else if(atSt == 2){	//ingame; return to hero param
			changeState(i, 12);
		}else if(atSt == 5){	//new item from monster
			changeState(i, 4);	//wait for others to decide
		}else if(atSt == 6 || atSt == 1){	//return to hero param/shops screen, no evaluation
			changeState(i, 12);
			if(atSt == 6)	atSelection[i].y = 2;	//item selection to inventory
			else atSelection[i].y = 1;	//stats to hero screen
			UpdateDisplayNew(i);
		}else if(atSt == 8){	//choose mode: player and babo are reset
			GC_main.player_active[i] = false; //'hide' persons
			babo = -1;
			changeState(i, 7);
		}else if(atSt == 10){	//delete last symbol
			newNameRemoveSymbol(i, true);
		}else if(atSt == 11){	//back to load hero choice
			GoBackToLoadHero(i);
		}else if(atSt == 12){	//shop before dungeon (back leads to dungeon choice and lead to hero choice)
			if(i == babo)	changeState(i, 11);
			else			GoBackToLoadHero(i);
		}else if(atSt == 13){	//blacksmith back to shops screen, no evaluation (has selection)
			changeState(i, 12);
			atSelection[i].y = 3;	//item selection to blacksmith
			UpdateDisplayNew(i);
		}else if(atSt == 14 || atSt == 21){	//ingame pause; just babo can do that
			if(i == babo)	GC_main.SetPause(false);
		}else if(atSt == 15 && i == babo){	//pvp mode
			changeState(i, 8);	//back to dungeon choice screen
			atSelection[i].y = GC_version.indexPVP;	//pvp mode position selection
			UpdateDisplayNew(i);
		}else if(atSt == 16 && i == babo){	//pvp teams, boss back just to 15
			for(int j=0;j<4;j++){
				if(j==babo){
					changeState(j, 15);	//boss back to pvp mode selection screen
					if(GC_pvp.pvpMode >= 1 && GC_pvp.pvpMode <= 2){
						atSelection[i].y = GC_pvp.pvpMode;	//pvp mode position selection
						UpdateDisplayNew(i);
					}
				}else{
					changeState(j, 3);	//hide rest of players
				}
			}
		}else if(atSt == 18){	//pvp champions, everyone back to teams
			if(i == babo)	changeState(i, 16);
			else {
				GC_main.player_active[i] = false;
				changeState(i, 17);
			}
		}else if(atSt == 19 && i == babo){	//pvp options
			changeState(i, 8);	//back to mode choice
			atSelection[i].y = GC_version.indexOptions;	//option position selection
			UpdateDisplayNew(i);
		}else if(atSt == 20){	//back to champ choice
			changeState(i, 18);
		}else if(atSt == 27){	//load hero
			changeState(i, 9);	//back to create/load screen
		}else if(atSt == 28){	//new hero class
			changeState(i, 9);	//back to create/load screen
			atSelection[i].y = 1;
			UpdateDisplayNew(i);
		}else if(atSt == 33 && i == babo){	//how to play back to main menu
			changeState(i, 8);
			atSelection[i].y = GC_version.indexHowToPlay;
			UpdateDisplayNew(i);
		}		//blessings have no back button
	}
	private void input_start(int i){
		int atSt = atGUI[i];
		if(atSt == 10){	//name choice
			newNameStart(i);	//send name away
		}else if(atSt == 14 || atSt == 21){	//pause (21 is pvp), no other player needs access
			if(i == babo)	GC_main.SetPause(false);
		}
	}
	/// <summary>
	/// Barrier for shared screens. Each call returns early until every relevant player has reached
	/// state s, so only the last player to arrive starts the next step. States 2 and 20 count
	/// active players. States 5, 26 and 31 count players in game, while the hide and start loops of
	/// 26 use active players.
	/// </summary>
	private void checkAtGUI(int s){		//check if multiple players are part of evaluation
		bool[] act = GC_main.player_active;
		if(s == 2){	//dungeon start, start first map
			for(int n=0;n<act.Length;n++){
				if(act[n]){
					if(atGUI[n] != s) return;	//stop here if a player with statt=s is not waiting
				}
			}
			// The game action runs before players are moved to -1, because changeState(-1) shows
			// the in-game HUD and hides the menu.
			GC_main.StartDungeon();
			for(int n=0;n<act.Length;n++){	//hide not playing players
				if(!act[n]) changeState(n, 3);
			}
			for(int n=0;n<act.Length;n++){ //start dungeon (and go set to -1) player who accepted (babo included)
				if(act[n]) changeState(n, -1);
			}
		}else if(s == 5){	//new item evaluation (failsave for all 3 cases, as here babo can be not ingame and multiple people can be interacting...
			for(int n=0;n<act.Length;n++){
				if(GC_main.IsPlayerIngame(n)){
					if(atGUI[n] != s) return;	//stop here if a player with statt=s is not waiting
				}
			}
			GC_main.end_new_item(storeNumbers);
			for(int n=0;n<act.Length;n++){	//hide not playing players
				if(!GC_main.IsPlayerIngame(n)) changeState(n, 3);
			}
			for(int n=0;n<act.Length;n++){ //start dungeon (and go set to -1) player who accepted (babo included)
				if(GC_main.IsPlayerIngame(n)) changeState(n, -1);
			}
		}else if(s == 20){	//pvp start, all players wait here until this point 
			for(int n=0;n<act.Length;n++){
				if(act[n]){
					if(atGUI[n] != s) return;	//stop here if a player with statt=s is not waiting
				}
			}
			GC_main.StartPVP();
			for(int n=0;n<act.Length;n++){	//hide not playing players
				if(!act[n]) changeState(n, 3);
			}
			for(int n=0;n<act.Length;n++){ //start dungeon (and go set to -1) player who accepted (babo included)
				if(act[n]) changeState(n, -1);
			}
		}else if(s == 26){	//stage after stage start, all players check if ready to go and wait here until everyone is ready
			for(int n=0;n<act.Length;n++){
				if(GC_main.IsPlayerIngame(n)){		//only players in game
					if(atGUI[n] != s) return;	//stop here if a player with statt=s is not waiting
				}
			}
			GC_main.ContinueDungeon();
			for(int n=0;n<act.Length;n++){	//hide not playing players
				if(!act[n]) changeState(n, 3);
			}
			for(int n=0;n<act.Length;n++){ //start dungeon (and go set to -1) player who accepted (babo included)
				if(act[n]) changeState(n, -1);
			}
		}else if(s == 31){	//blessings, almost like checkAtGUI(2) or checkAtGUI(5)
			for(int n=0;n<act.Length;n++){
				if(GC_main.IsPlayerIngame(n)){
					if(atGUI[n] != s) return;	//stop here if a player with statt=s is not waiting
				}
			}
			GC_main.HideGUI();	//leave this state
			for(int n=0;n<act.Length;n++){	//hide not playing players
				if(!GC_main.IsPlayerIngame(n)) changeState(n, 3);
			}
			for(int n=0;n<act.Length;n++){ //start dungeon (and go set to -1) player who accepted (babo included)
				if(GC_main.IsPlayerIngame(n)) changeState(n, -1);
			}
		}
	}
	
	//= = = = = = = = = =
	//= = = actions = = =
	//= = = = = = = = = =
	private void GoBackToLoadHero(int i){	//load hero from hero param/shops screen, no evaluation
		string name = GC_main.heroNames[i];
		changeState(i, 27);	//create hero or load hero
		List<string> saveFiles = GC_main.saveFiles;
		if(saveFiles == null || saveFiles.Count <= 0)	return;
		int atL = saveFiles.IndexOf(name);
		if(atL < 0 || atL >= saveFiles.Count)	return;
		ChangeContentPart(i, atL, 0);	//position selection to current hero
	}
	private void GoBackToCreateHero(int i){	//create hero class from new item
		changeState(i, 28);	//create hero class
		if(storeNumbers[i].Count <= 0)	return;
		int classN = storeNumbers[i][0];
		ChangeContentPart(i, classN, 0);	//position selection to class, which was just configured (back from name to class choice)
	}
	/// <summary>
	/// Button numbers on a page with an unequipped item: 0 Show next type, 1 Equip, 2 Sell, 3 Back.
	/// On the equipped page or an empty type, 0 is Show next type and 1 is Back.
	/// </summary>
	private void InventoryAction(int i){	//1=done; 2=drop
		int atB = GetSelNum(i);
		int invItemSelX = atContent[i].x;
		int invSelY = atContent[i].y;
		obj_player pl = GC_main.player_heroes[i].GetComponent<obj_player>();
		Item[] it = pl.eq_items;
		List<List<Item>> inv = pl.inventory;
		int invTypes = Mathf.Min(items.itemTypeName.Length, inv.Count);
		if(invTypes <= 0){
			input_back(i);
			return;
		}
		if(invSelY >= cloneInv[i].Count){
			ShowError(i, "En error occured!");
			return;
		}
		bool[] isEquipped = new bool[invTypes];
		for(int n=0;n<invTypes;n++){
			if(it[n] == null){
				isEquipped[n] = false;
			}else if(it[n].type < 0){
				isEquipped[n] = false;
			}else{
				isEquipped[n] = true;
			}
		}
		// Index 0 of a cloneInv list is the equipped item when there is one, so the real inventory
		// index is one lower.
		int tempIn = invItemSelX;
		if(isEquipped[invSelY]) tempIn--;
		//select inv type
		bool nextType = false;
		if(cloneInv[i][invSelY].Count <= 0 || (invItemSelX==0 && isEquipped[invSelY] )){
			if(atB == 0)	nextType = true;	//show next inventory type
			else{
				input_back(i);
				return;
			}
		}else if(atB == 0){		//show next inventory type
			nextType = true;
		}else if(atB == 1){	//equip
			GC_main.InventoryAction(i, invSelY, tempIn, 0);
			atContent[i].x = 0;
		}else if(atB == 2){	//drop
			GC_main.InventoryAction(i, invSelY, tempIn, 2);
			// After the last item of this type is sold, the cursor returns to the first button,
			// because the page shrinks to the empty layout.
			if(inv[invSelY].Count <= 0)	atSelection[i].y = 0;	//after dropping all matching items, go back to first button
		}else{	//back
			input_back(i);
			return;
		}
			// Moves to the next item type, wrapping to the first, and puts the cursor on its first
			// button.
			if(nextType){
				atContent[i].y++;
				if(atContent[i].y >= cloneInv[i].Count)	atContent[i].y = 0;
				atSelection[i].y = 0;	//go back to first button
			}	
		List<List<string>> cont = GetContentInventory(i);
		ChangeContentNew(i, cont, 1);
	}
	private void StatsAction(int i){ //gain stats
		int atB = GetSelNum(i);
		if(atContent[i].x != 1 || atB < 0 || atB >= 5){	//1=stats=selY (in stat upgrade section) and upgrade menus=5
			input_back(i);
			return;
		}
		obj_player pl = GC_main.player_heroes[i].GetComponent<obj_player>();
		int statPointsFree = pl.GetStatPointsFree();
		if(statPointsFree <= 0){	//leave screen
			input_back(i);
			return;
		}
		if(pl.levelUpgrades[atB] >= GSF.levelStatsMax){
			ShowError(i, "Stat at maximum!");
			return;
		}
		bool success = pl.IncreaseLevelStats(atB);
		if(!success){
			ShowError(i, "Error...");
			return;
		}
		List<List<string>> cont = GetContentStats(i);
		ChangeContentNew(i, cont, 1);
	}
	private void SetBabo(int i){	//make a hero the boss
		// Only the first claim counts while babo is set. It is cleared when babo backs out of mode
		// choice (state 8).
		if(babo >= 0)	return;
		babo = i;
		for(int p=0;p<4;p++){
			if(p == babo){
				GC_main.player_active[p] = true;
				changeState(p, 8);	//choose dungeon mode
			}else{
				changeState(p, 3);	//no shit just now, punk.
			}
		}
	}
	private void ChoosePauseMenu(int i){
		int num = GetSelNum(i);
		if(num == 0){	//resume
			GC_main.SetPause(false);
		}else if(num == 1){	//leave dungeon
			LeaveDungeon(i, false);
		}else if(num == 2){	//quit game
			QuitGame(i);
		}
	}
	private void ChoosePauseMenuPVP(int i){
		int num = GetSelNum(i);
		if(num == 0){	//resume
			GC_main.SetPause(false);
		}else if(num == 1){	//back to team settings
			TeamSettings(i);
		}else if(num == 2){	//quit game
			QuitGame(i);
		}
	}
	private void EvGameOver(int i){
		int num = GetSelNum(i);
		if(num == 0){	//restart dungeon
			RestartDungeon(i);
		}else if(num == 1){	//leave dungeon
			LeaveDungeon(i, false);
		}else{	//quit game
			QuitGame(i);
		}
	}
	private void EvMatchOver(int i){
		int num = GetSelNum(i);
		bool[] act = GC_main.player_active;
		if(num == 0){	//play again; go to 20 and make all active players wait in 20
			for (int j=0;j<act.Length; j++){
				if(!act[j])		continue;	//not ingame
				changeState(j, 20);
			}
			checkAtGUI(20);
		}else if(num == 1){	//back to team choice after pvp
			TeamSettings(i);
		}else{ //quit game
			QuitGame(i);
		}
	}
	private void TeamSettings(int i){	//only babo can do that, only after game
		if(i != babo)	return;
		GC_main.ExitToMenu();	//Set mode
		bool[] act = GC_main.player_active;
		for (int j=0; j<act.Length; j++){
			if(j==babo){	//babo
				changeState(j, 16);
			}else if(!act[j]){	//nonexistant heros
				changeState(j, 17);	//wait for teams to get known (or be zero)
			}else{				//other active players
				changeState(j, 18);
			}
		}
	}
	/// <summary>
	/// Only babo can end the run. Hardcore heroes with a death are sent to the load screen, because
	/// they cannot go on.
	/// </summary>
	public void LeaveDungeon(int i, bool successScreen){
		if(i!=babo)	return;
		GC_main.ExitToMenu();	//Set mode
		bool[] act = GC_main.player_active;
		if(successScreen){ //Hm?....
			print("success!");
		}else{	//game over or dungeon abort
			for(int k=0;k<act.Length;k++){
				if(!act[k]){
					changeState(k, 0);
				}else{
					obj_player pl = GC_main.player_heroes[k].GetComponent<obj_player>();
					if(pl.isHardcore && pl.numDeaths > 0){
						changeState(k, 27);
					}else if(k==babo){	//new dungeon
						changeState(k, 11);	//babo
					}else{
						changeState(k, 12);//all players who are still active go to shop
					}
				}
			}
		}
	}
	/// <summary>
	/// If any active hardcore hero has died, the retry turns into leaving the dungeon. Otherwise
	/// all active players wait in state 2 and the barrier starts the run again.
	/// </summary>
	private void RestartDungeon(int i){	//make everyone retry to win the last stage
		if(i != babo)	return;
		bool[] act = GC_main.player_active;
		bool gameOver = false;
		//check if someone cannot retry (hardcore gameover)
		for(int n=0;n<act.Length;n++){
			if(!act[n])	continue;
			obj_player pl = GC_main.player_heroes[n].GetComponent<obj_player>();
			if(pl.isHardcore && pl.numDeaths > 0)	gameOver = true;
		}
		if(gameOver){
			LeaveDungeon(i, false);
			return;
		}
		GC_main.SetDungeon(GC_main.atDungeon);	//restart dungeon selection manually
		for(int n=0;n<act.Length;n++){
			if(!act[n])		continue;
			changeState(n, 2);	//stay in dungeon; wait for earlier dungeon to start
		}
		checkAtGUI(2);
	}
	public void MatchOverPVP(){	//match is over, whenever that was decided. this function is called by PVP
		bool[] act = GC_main.player_active;
		for (int j=0; j<act.Length; j++){
			if(j==babo){	//babo goes to score
				changeState(j, 22);	//pvp end, pvp choice
			}else{
				changeState(j, 3);	//simple wait
			}
		}
	}
	public void GameOver(){	//called from obj_playerControl when dead
		GC_main.ExitToMenu();	//Set mode
		bool[] act = GC_main.player_active;
		for (int j=0; j<act.Length; j++){
			if(j==babo){	//babo goes to earlier stage
				changeState(j, 23);	//player dead, restart dungeon or leave
			}else{				//other players wait
				changeState(j, 3);	//simple wait
			}
		}
	}
	public void QuitGame(int i){
		if(i!=babo)	return;
		Application.Quit();
		print ("Goodbye!");
	}
	//= = = = = = = = =
	private void EvLoadCreateHero(int i){
		int selX = GetSelNum(i);	//0: Load Hero
		if(selX == 0){
			changeState(i, 27);	//load heros
		}else if(selX == 1){	//create new hero
			changeState(i, 28);	//create hero class
			//(create heros and data when name choosen)
		}else{
			input_back(i);
		}
	}
	private void EvLoadHero(int i){
		int selX = GetSelNum(i);	//0: Load and use current hero config
		if(selX == 0){
			int heroD = atContent[i].x;
			if(heroD >= 0 && heroD < GC_main.saveFiles.Count && heroD < GC_main.saveData.Count){
				HeroData HD = GC_main.saveData[heroD];
				if(HD.isHardcore && HD.numDeaths > 0){
					ShowError(i, "This hero is dead...");
					return;
				}
				loadHeroSetName(i, GC_main.saveFiles[heroD]);
			}else{
				ShowError(i, "Loading failed...");
			}
		}else{
			input_back(i);
			//go back to load/create
		}
	}
	private void EvChooseChampion(int i){	//pvp
		int selX = GetSelNum(i);
		if(selX == 0){
			int champID = atContent[i].x;
			GC_main.PlayerCreateChampion(i, champID);
			changeState(i, 20);
			checkAtGUI(20);
		}else{
			input_back(i);
		}
	}
	/// <summary>
	/// Selection numbers follow GetContentOptions: 0 keyboard type, 1-5 sound volume, 6-10 music
	/// volume, 11 Apply and 12 Back. Volumes are stored as 0-4 (selX-1 and selX-6).
	/// </summary>
	private void EvOptions(int i){	//keyboard type, sound and music, apply
		int selX = GetSelNum(i);
		// With optionsFullscreen, every entry after 11 moves up by one before dispatch.
		if(GC_main.optionsFullscreen && selX > 11)	selX++;
		if(selX == 0){	//keyboard type
			GC_main.optionsKeyboardType++;
			// The keyboard type cycles between 0 and 1.
			if(GC_main.optionsKeyboardType >= 2)	GC_main.optionsKeyboardType = 0;
		}else if(selX >= 1 && selX <= 5){	//sound volume (1-5)
			GC_main.optionsVolSound = selX - 1;
		}else if(selX >= 6 && selX <= 10){	//music volume
			GC_main.optionsVolMusic = selX - 6;
		}else if(selX == 11){
			GC_main.OptionsApplyChanges(true);
		}else{
			input_back(i);
			return;
		}
		List<List<string>> save = GetContentOptions(i);
		ChangeContentNew(i, save, 1);	//changes are shown (numbers are colored)
	}
	private void loadHeroSetName(int i, string name){
		//test name availibility
		bool nameTaken = false;
		string errorNote = "Hero already used!";
		//list of existing players
		for(int n=0;n<GC_main.heroNames.Length;n++){
			if(name == GC_main.heroNames[n]){
				nameTaken = true;
				break;
			}
		}
		if(nameTaken){
			ShowError(i, errorNote);
			return;
		}
		NameOkayGoOn(i, name);
	}
	private void ResetHeroName(int i){
		newHeroName[i].Clear();
		for(int n=0;n<heroNameLen;n++){
			newHeroName[i].Add(string.Empty);
		}
	}
	private string newNameGetName(int i){
		string str = string.Empty;
		for(int n=0;n<newHeroName[i].Count;n++){
			str += newHeroName[i][n];
		}
		return str;
	}
	private string newNameGetDisplayName(int i){
		string str = string.Empty;
		for(int n=0;n<newHeroName[i].Count;n++){
			str += newHeroName[i][n].Length > 0 ? newHeroName[i][n] : tagGrey+"-"+tagColorClose;
		}
		return str;
	}
	int heroNameLen = 8;
	List<List<string>> newHeroName = new List<List<string>>(); //unmade names are '-'; names are displayed as input
	/// <summary>
	/// Writes the symbol into the slot after the last filled one. Once all heroNameLen slots are
	/// full, each new symbol overwrites the last slot. For example, "abcdefgh" plus "x" gives
	/// "abcdefgx".
	/// </summary>
	private void newNameAddSymbol(int i, int symbol){
		int place = 0;
		for(int n=0;n<newHeroName[i].Count;n++){
			if(newHeroName[i][n].Length > 0)	place = n+1;
		}
		if(place >= newHeroName[i].Count)	place = newHeroName[i].Count-1;
		newHeroName[i][place] = Save.nameSymbols[symbol];
		List<List<string>> save = GetContentNameHero(i);
		ChangeContentNew(i, save, 1);	//changes are shown (numbers are colored)
	}
	/// <summary>
	/// Clears the last filled slot. With an empty name, Back (goBack true) returns to class choice,
	/// while the Del key (goBack false) does nothing.
	/// </summary>
	private void newNameRemoveSymbol(int i, bool goBack){
		string name = newNameGetName(i);
		if(name.Length <= 0){
			if(goBack)	GoBackToCreateHero(i);	//change back and restore previously to atC
			return;
		}
		int delPos = 0;
		for(int n=newHeroName[i].Count-1;n>=0;n--){
			if(newHeroName[i][n].Length > 0)	{
				delPos = n;
				break;
			}
		}
		newHeroName[i][delPos] = string.Empty;
		List<List<string>> save = GetContentNameHero(i);
		ChangeContentNew(i, save, 1);	//changes are shown (numbers are colored)
	}
	/// <summary>
	/// A name must be non-empty and must differ from every saved hero and every hero in use this
	/// session. The name comes from the slots in order, so empty slots in between are skipped.
	/// </summary>
	private void newNameStart(int i){
		List<string> hNames = GC_main.saveFiles;
		string name = newNameGetName(i);
		if(name.Length <= 0){
			ShowError(i, "Name too short!");
			return;
		}
		//test name availibility
		bool nameTaken = false;
		string errorNote = "Name already used!";
		//list of existing characters
		for(int n=0;n<hNames.Count;n++){
			if(name == hNames[n]){
				nameTaken = true;
				break;
			}
		}
		if(nameTaken){
			ShowError(i, errorNote);
			return;
		}
		//list of existing players
		for(int n=0;n<GC_main.heroNames.Length;n++){
			if(name == GC_main.heroNames[n]){
				nameTaken = true;
				break;
			}
		}
		if(nameTaken){
			ShowError(i, errorNote);
			return;
		}
		NameOkayGoOn(i, name);	//Create new hero
	}
	/// <summary>
	/// heroNames[i] is set before the hero is created, so the name-taken checks of the other
	/// players see it at once.
	/// </summary>
	private void NameOkayGoOn(int i, string name){
		GC_main.heroNames[i] = name;
		GC_main.PlayerCreateHero(storeNumbers[i], i);	//get continuing hero stats via store numbers (getSelNum: 0-8 classes)
		if(i == babo)	changeState(i, 11);	//babo chooses the dungeon
		else			changeState(i, 12);	//others go to the prepare screen
	}
	private void EvNameHero(int i){
		int atK = GetSelNum(i);
		// Key numbers follow the order of "[[" in GetContentNameHero. The four key rows hold
		// 10+10+9+9 = 38 symbols (0-37), then Del is 38, Okay 39, Change Mode 40 and Back 41.
		if(atK >= 0 && atK <= 37){	//add character
			newNameAddSymbol(i, atK);
		}else if(atK == 38){	//remove last character
			newNameRemoveSymbol(i, false);	//changes are shown (numbers are colored)
		}else if(atK == 39){	//okay button
			newNameStart(i);
		}else if(atK == 40){	//get changed SP/HC, with 1 is Hardcore, 0 is Softcore mode
			if(storeNumbers[i].Count > 1){
				if(storeNumbers[i][1] != 1)	storeNumbers[i][1] = 1;
				else					storeNumbers[i][1] = 0;
				List<List<string>> save = GetContentNameHero(i);
				ChangeContentNew(i, save, 1);	//changes are shown (numbers are colored)
			}
		}else{	//goes back to class choice (backbutton)
			GoBackToCreateHero(i);	//change back and restore previously to atC
		}
	}
	public string GetChampName(int champID){
		// An out-of-range id gives "-".
		if(champID < 0 || champID >= GC_version.championNames.Count)
			return "-";
		return GC_version.championNames[champID];
	}
	/// <summary>
	/// storeNumbers[i] becomes [page, button]. end_new_item reads it for every player once all have
	/// chosen.
	/// </summary>
	private void EvNewItem(int i){
		int atA = GetSelNum(i);
		int atB = atContent[i].x;
		storeNumbers[i].Clear();	//kick old selection
		storeNumbers[i].Add(atB);
		storeNumbers[i].Add(atA);
		changeState(i, 5);	//wait for others to decide
		checkAtGUI(5);		//check myself, and evaluate if all player are ready
	}
	private void EvNewBlessing(int i, int s){
		int atA = GetSelNum(i);
		bool angel = s == 29;
		obj_player pl = GC_main.player_heroes[i].GetComponent<obj_player>();
		if(atA == 0){	//stat bonus
			pl.EvaluateNewBlessing(true, angel);
		}else{	//gold instead
			pl.EvaluateNewBlessing(false, angel);
		}
		changeState(i, 31);	//wait for others to decide
		checkAtGUI(31);		//check myself, and evaluate if all player are ready
	}
	private void EvChooseDungeon(int i){
		int atA = GetSelNum(i);
		if(atA == 0){	//dungeon chosen
			GC_main.SetDungeon(atContent[i].x);
			changeState(i, 12);	//go to prep
		}else{
			input_back(i);
		}
	}
		private void EvPrepare(int i){
			int atA = GetSelNum(i);
			if(atA == 0){	//start
				changeState(i, 2);	//wait for others (player who is not ready)
				checkAtGUI(2);	//and react if all other players are ready for start
			}else if(atA == 1){	//Character Stats
				changeState(i, 1);	//back return to this menu
			}else if(atA == 2){	//inventory
				changeState(i, 6);	//back return to this menu
			}else if(atA == 3){	//blacksmith
				changeState(i, 13);	//back return to this menu
			}else{
				input_back(i);
			}
		}
		/// <summary>
		/// On a page with Buy, Buy is 0 and Back is 1. Pages without Buy have only Back at 0, which
		/// reaches the guards below and leaves through them.
		/// </summary>
		private void EvBlacksmith(int i){
			int atA = GetSelNum(i);
			int atX = atContent[i].x;
			if(atA == 1){	//back screen
				input_back(i);
				return;
			}
			obj_player pl = GC_main.player_heroes[i].GetComponent<obj_player>();
			Item[] it = pl.eq_items;
			bool succesfullBuy = false;
			// The page after the last equipment slot is inventory expansion.
			if(atX < 0 || atX >= it.Length){	//failsave and choice of extension
				if(pl.invSlots >= items.invHardCap){
					input_back(i);
					return;
				}
				succesfullBuy = pl.TryUpgradeInv();
			}else{
				if(it[atX] == null || it[atX].type < 0){
					input_back(i);
					return;
				}
				if(it[atX].durability <= 0){
					input_back(i);
					return;
				}
				succesfullBuy = pl.TryUpgradeEquip(atX);	//pay for item etc.
			}
			//update screen
			if(succesfullBuy){
				List<List<string>> cont = GetContentBlacksmith(i);
				ChangeContentNew(i, cont, 1);	//dont reset position, just update text
			}else{
				ShowError(i, "Not enough gold!");
			}
		}
		private void EvStageClearPrepare(int i){
			int atA = GetSelNum(i);
			if(atA == 1){	//Character Stats
				changeState(i, 1, 24);	//back return to this menu
			}else if(atA == 2){	//inventory
				changeState(i, 6, 24);	//back return to this menu
			}else if(atA == 3){	//blacksmith
				changeState(i, 13, 24);	//back return to this menu
			}else{	//fastforward
				changeState(i, 26, 24);	//wait for others
				checkAtGUI(26);		//check myself, and evaluate if all player are ready
			}
		}
	private void EvPVPMode(int i){	//only babo can do that
		if(i != babo)	return;
		int atA = GetSelNum(i);
		if(atA == 3){	//option 3 is cancel
			input_back(i);
			return;
		}
		GC_pvp.SetPVPMode(atA, 0);
		for(int p=0;p<GC_main.player_active.Length;p++){
			if(p == babo){	//the boss sets the teams
				changeState(p, 16);
			}else{
				changeState(p, 17);	//wait for teams to look on GC_pvp for values
			}
		}
	}
	private void SelCharPVP(int i){	//champion choice
		changeState(i, 18);	//players who are in game wait for other players
	}
	
	/// <summary>
	/// Entry 2 of newItemSelection is the gold choice. Pages 0 and 1 are items and page 2 is gold.
	/// </summary>
	private List<List<string>> GetContentNewItem(int i){
		List<List<string>> save = new List<List<string>>();	//to parse
		List<string> saveIt = new List<string>();	//to parse
		obj_player pl = GC_main.player_heroes[i].GetComponent<obj_player>();
		List<Item> selectList = GC_main.newItemSelection[i];
		if(selectList.Count <= 0 || pl.InventorySlotsFree() <= 0){	//no new item choice possible
			string displayStr = PlayerTag(i);
			// A full inventory shows only the gold offer and reads selectList[2].
			if(pl.InventorySlotsFree() <= 0){	//no inv slots free
				displayStr += "- Inventory full -\nWant some gold?\n\n\n\n\n\n\nGold: "+tagGold+"+"+selectList[2].quality+tagColorClose+"\n\n";
			}else{		//other unestablished error
				displayStr += "Something went wrong.\nWant some gold?\n\nGold: "+tagGold+"+1"+tagColorClose+"\n\n";
			}
			displayStr += "[ [[okay...]] ]";
			saveIt.Add(displayStr);
			save.Add(saveIt);
			return save;
		}
		for(int j=0;j<selectList.Count;j++){
			string displayStr = PlayerTag(i)+"- Big Treasure -\nChoose "+tagGold+"1 of 3"+tagColorClose+" items:\n\n\n\n\n\n\n";
			if(j==2){
				displayStr += "<-    "+tagGold+"Gold"+tagColorClose+"    ->\n\nGold: "+tagGold+"+"+selectList[2].quality+tagColorClose+"\n\n";	//special case; gold
				displayStr += "[ [[Gold!]] ]";
			}else{
				displayStr += "<-    "+tagGold+selectList[j].name+tagColorClose+"    ->\n";
				displayStr += GetItemStats(selectList[j], i);
				displayStr += "\n"+tagEqu+"On Equip:"+tagColorClose+"\n";
				displayStr += GetItemChangeRating(i, selectList[j]);
				displayStr += "\n[ [[Equip now]] ]\n[ [[To inventory]] ]";
			}
			saveIt.Add(displayStr);
		}
		save.Add(saveIt);
		return save;
	}
	
	/// <summary>
	/// Builds one list per item type and one page per item. The equipped item comes first, followed
	/// by the inventory items. cloneInv[i] is rebuilt here and must stay in step with what is
	/// shown, because InventoryAction and UpdateBackgroundImage index into it.
	/// </summary>
	private List<List<string>> GetContentInventory(int i){
		List<List<string>> save = new List<List<string>>();	//to parse
		List<string> saveIt = new List<string>();	//to parse
		obj_player pl = GC_main.player_heroes[i].GetComponent<obj_player>();
		Item[] it = pl.eq_items;
		List<List<Item>> inv = pl.inventory;
		int invTypes = Mathf.Min(items.itemTypeName.Length, inv.Count);
		if(invTypes <= 0){
			saveIt.Add("[Error]");
			save.Add(saveIt);
			return save;
		}
		bool[] isEquipped = new bool[invTypes];
		cloneInv[i].Clear();
		//+ add equip to list clone
		for(int n=0;n<invTypes;n++){
			List<Item> x = new List<Item>();
			if(it[n] == null){
				isEquipped[n] = false;
			}else if(it[n].type < 0){
				isEquipped[n] = false;
			}else{
				x.Add(it[n]);
				isEquipped[n] = true;
			}
			if(inv[n].Count > 0){
				for(int m=0;m<inv[n].Count;m++){
					x.Add(inv[n][m]);
				}
			}
			cloneInv[i].Add(x);
		}
		for(int invT=0;invT<invTypes;invT++){
			List<string> dispSubs = new List<string>();
			// The "Show:" button names the type that comes next, wrapping to type 0 after the last
			// one.
			int invTypeForDisplay = invT+1;
			if(invTypeForDisplay >= invTypes)	invTypeForDisplay = 0;
			if(cloneInv[i][invT].Count <= 0){
				string displayStr = PlayerTag(i)+TextInfoGold(i)+"\n"+TextInfoInvFull(i)+"\n\n\n\n\n\n\n";
				displayStr += tagDarkGrey+"(Empty)"+tagColorClose+"\n";
				displayStr += "\n[ [[Show: "+items.itemTypeName[invTypeForDisplay]+"]] ]\n";
				displayStr += "\n[ [[Back]] ]\n";
				dispSubs.Add(displayStr);
			}else{

				for(int invSel=0;invSel<cloneInv[i][invT].Count;invSel++){
					string displayStr = PlayerTag(i)+TextInfoGold(i)+"\n"+TextInfoInvFull(i)+"\n\n\n\n\n\n\n";
					if(cloneInv[i][invT].Count == 1){
						displayStr += tagGold+(invSel+1)+"/"+cloneInv[i][invT].Count+tagColorClose+"\n";
					}else{
						displayStr += "<-    "+tagGold+(invSel+1)+"/"+cloneInv[i][invT].Count+tagColorClose+"    ->\n";
					}
					displayStr += tagGold+cloneInv[i][invT][invSel].name+tagColorClose+"\n";
					displayStr += GetItemStats(cloneInv[i][invT][invSel], i);
					displayStr += "\n[ [[Show: "+items.itemTypeName[invTypeForDisplay]+"]] ]\n";
					if(invSel == 0 && isEquipped[invT] ){	//index 0 is equipment in this clone
						displayStr += "\n"+tagEqu+"(Equipped)"+tagColorClose+"\n";
					}else{
						displayStr += "\n"+tagEqu+"On Equip:"+tagColorClose+"\n";
						displayStr += GetItemChangeRating(i, cloneInv[i][invT][invSel]);
						displayStr += "\n[ [[Equip Item]] ]\n[ [[Sell for "+tagGold+items.GoldValueSell(cloneInv[i][invT][invSel].quality)+tagColorClose+"]] ]\n";
					}
					displayStr += "\n[ [[Back]] ]\n";
					dispSubs.Add(displayStr);
				}
			}
			save.Add(dispSubs);
		}
		return save;
	}
	private List<List<string>> GetContentBlacksmith(int i){
		List<List<string>> save = new List<List<string>>();	//to parse
		List<string> saveIt = new List<string>();	//to parse
		obj_player pl = GC_main.player_heroes[i].GetComponent<obj_player>();
		Item[] it = pl.eq_items;
		// One page per equipment slot plus a final page for buying inventory slots, which
		// EvBlacksmith recognises by atX == it.Length.
		for(int n=0;n<it.Length+1;n++){
			string displayStr = PlayerTag(i)+"- Blacksmith -\n"+TextInfoGold(i)+"\n\n\n\n\n\n\nUpgrade:\n";
			if(n < it.Length){
				displayStr += "<-    "+tagGold+items.itemTypeName[n]+tagColorClose+"    ->\n\n";
				if(it[n] == null || it[n].type < 0){
					displayStr += tagDarkGrey+"[empty]"+tagColorClose+"\n\n";
				}else if(it[n].durability <= 0){
					displayStr += tagGold+it[n].name+tagColorClose+"\n";
					displayStr += GetItemStats(it[n], i);
					displayStr += "\nThe item's durability \nis too low. I can't \nforge it anymore.\n\n";
				}else{
					displayStr += tagGold+it[n].name+tagColorClose+"\n";
					displayStr += GetItemStats(it[n], i);
					displayStr += "\nDo you want to \nforge this item?\n\nCosts: "+tagGold+items.GoldUpgradeCosts(it[n])+" gold"+tagColorClose+"\n[ [[Buy]] ]\n";
				}
			}else{
				displayStr += "<-    "+tagGold+"Inventory"+tagColorClose+"    ->\n\n"+TextInfoInvFull(i)+"\n\n";
				if(pl.invSlots >= items.invHardCap){	//max value 
					displayStr += "Wow! \nYour inventory is \nat maximum size. \nWhy would you need \nthat much space?\n\n";
				}else{
					displayStr += "Do you need more \ninventory space?\n\nCosts: "+tagGold+pl.GetInvUpgradeCosts()+" gold"+tagColorClose+"\n[ [[Buy]] ]\n\n";
				}
			}
			displayStr += "[ [[Back]] ]\n";
			saveIt.Add(displayStr);
		}
		save.Add(saveIt);
		return save;
	}
		private List<List<string>> GetContentLoadHero(int i){
			List<List<string>> save = new List<List<string>>();	//to parse
			List<string> saveIt = new List<string>();	//to parse
			List<string> saveStr = GC_main.saveFiles;
			if(saveStr == null || saveStr.Count <= 0){
				//error
				return save;
			}
			for(int n=0;n<saveStr.Count;n++){
				string displayStr = "- Load Hero -\n\nWhich file do you\nwant to load?\n\n\n\n\n\n\n";
				if(saveStr.Count > 1){
					displayStr += "<-    [["+saveStr[n]+"]]    ->\n\n";
				}else{
					displayStr += "[ [["+saveStr[n]+"]] ]\n\n";
				}
				displayStr += GetFileInfo(n);
				displayStr += "\n\n[ [[Back]] ]\n";
				saveIt.Add(displayStr);
			}
			save.Add(saveIt);
			return save;
		}
		private List<List<string>> GetContentCreateHero(int i){
			List<List<string>> save = new List<List<string>>();	//to parse
			List<string> saveIt = new List<string>();	//to parse
			for(int n=0;n<GC_version.classNames.Count;n++){
				string displayStr = "- New Hero -\n\nWhich hero class\ndo you want to play?\n\n\n\n\n\n\n";
				displayStr += "<-    [["+GC_version.classNames[n]+"]]    ->\n\n";
				displayStr += GC_version.GetClassDescr(n, i, xbya);
				displayStr += "\n\n[ [[Back]] ]\n";
				saveIt.Add(displayStr);
			}
			save.Add(saveIt);
			return save;
		}
		private List<List<string>> GetContentHowToPlay(int i){
			List<List<string>> save = new List<List<string>>();	//to parse
			List<string> saveIt = new List<string>();	//to parse
			for(int n=0;n<4;n++){
				string displayStr = " ";
				saveIt.Add(displayStr);
			}
			save.Add(saveIt);
			return save;
		}
		private List<List<string>> GetContentPVPChampions(int i){
			List<List<string>> save = new List<List<string>>();	//to parse
			List<string> saveIt = new List<string>();	//to parse
			List<string> champNames = GC_version.championNames;
			for(int n=0;n<champNames.Count;n++){
				string displayStr = PlayerTag(i)+"Which champion do\nyou want to play?\n\n\n\n\n\n\n";
				displayStr += "<-    [["+champNames[n]+"]]    ->\n";
				displayStr += GetChampDescr(n, i);
				displayStr += "\n\n[ [[Back]] ]\n";
				saveIt.Add(displayStr);
			}
			save.Add(saveIt);
			return save;
		}
	
		private string GetFileInfo(int fileID){
			if(fileID < 0 || fileID >= GC_main.saveData.Count)	return "[ERROR]";	//should never happen
			HeroData hD = GC_main.saveData[fileID];
			if(hD.isHardcore && hD.numDeaths > 0){
				string str = tagDarkGrey+"Level "+hD.unit_level+" "+GC_version.classNames[hD.classID];
				str += "\n\nAtt. Rating: "+(hD == null ? "?" : FormatFloat(hD.offR));
				str += "\nDef. Rating: "+(hD == null ? "?" : FormatFloat(hD.defR));
				str += "\nGold: "+hD.gold;
				str += "\n\nMode: "+tagColorClose+tagError+"Hardcore"+tagColorClose;
				str += tagDarkGrey+"\n#Deaths: "+tagColorClose+tagError+hD.numDeaths+tagColorClose;
				return str;
			}
			string displayStr = "Level "+tagEqu+hD.unit_level+tagColorClose+" "+GC_version.classNames[hD.classID];
			displayStr += "\n\nAtt. Rating: "+(hD == null ? "?" : tagVal+FormatFloat(hD.offR)+tagColorClose);
			displayStr += "\nDef. Rating: "+(hD == null ? "?" : tagVal+FormatFloat(hD.defR)+tagColorClose);
			displayStr += "\nGold: "+tagGold+hD.gold+tagColorClose;
			displayStr += "\n\nMode: "+(hD.isHardcore ? tagError+"Hardcore" : tagGold+"Softcore")+tagColorClose;
			displayStr += "\n#Deaths: "+tagVal+hD.numDeaths+tagColorClose;
			return displayStr;
		}
	private List<List<string>> GetContentNameHero(int i){
		List<List<string>> save = new List<List<string>>();	//to parse
		List<string> saveIt = new List<string>();	//to parse
		string displayStr = "- Choose Name -\n\nWelcome, new hero!\nWhat is your name?\n\n";
		displayStr += newNameGetDisplayName(i)+"\n\n";
		displayStr += "[[1]]   [[2]]   [[3]]  [[4]]  [[5]]  [[6]]  [[7]]   [[8]]  [[9]]  [[0]]\n";
		displayStr += "[[q]]  [[w]]  [[e]]  [[r]]  [[t]]  [[y]]   [[u]]   [[i]]  [[o]]  [[p]]\n";
		displayStr += "[[a]]  [[s]]   [[d]]  [[f]]  [[g]]  [[h]]   [[j]]   [[k]]  [[l]]   <color=#00000000>-</color>\n";
		displayStr += "[[z]]  [[x]]   [[c]]  [[v]]  [[b]]  [[n]]  [[m]]  [[-]]  [[_]]   <color=#00000000>-</color>\n\n";
		displayStr += "[ [[Del]] ]                   [ [[Okay]] ]\n\n";
		displayStr += "Mode: "+(storeNumbers[i].Count <= 1 || storeNumbers[i][1] != 1 ? tagGold+"Softcore"+tagColorClose+"\nLose EXP on death." : tagError+"Hardcore"+tagColorClose+"\nPerma death!")+"\n";
		displayStr += "[ [[Change Mode]] ]\n\n";
		displayStr += "[ [[Back]] ]                                <color=#00000000>-</color>\n";
		saveIt.Add(displayStr);
		save.Add(saveIt);
		return save;
	}
	private List<List<string>> GetContentChooseDungeon(int i){	//dungeons up to the last reached one
		List<List<string>> save = new List<List<string>>();	//to parse
		List<string> saveIt = new List<string>();	//to parse
		int maxDungeon = 0;
		obj_player heroPl = null;
		if(GC_main.player_heroes[i] != null){
			heroPl = GC_main.player_heroes[i].GetComponent<obj_player>();
			// Lists dungeons 0 up to the last one reached, limited by the number of dungeons
			// defined.
			if(heroPl && heroPl.lastAdventureDungeon > maxDungeon){
				maxDungeon = heroPl.lastAdventureDungeon;
			}
			if(maxDungeon > GC_version.d.Length-1)	maxDungeon = GC_version.d.Length-1;
		}
		for(int n=0;n<=maxDungeon;n++){
			int lB = GC_version.d[n].dungeonLevel;
			int stN = GC_version.d[n].stages.Length;
			// Enemy level on the last stage. For example, a start of 5, a step of 3 and 4 stages
			// give 14.
			int lE = lB + GC_version.d[n].dungeonLevelStep*(stN-1);
			string displayStr = PlayerTag(i)+"- Choose Dungeon -\n\nWhere do you want\nto go adventuring?\n\n";
			if(maxDungeon > 0){
				displayStr += "<-  [["+GC_version.d[n].dungeonName+"]]  ->\n\n";
			}else{
				displayStr += "[["+GC_version.d[n].dungeonName+"]]\n\n";
			}
			displayStr += "Dungeon: "+string.Format("{0}{1}{2}", tagEqu, n+1, tagColorClose)+"\n";
			displayStr += "Stages: "+string.Format("{0}{1}{2}", tagEqu, stN, tagColorClose)+"\n";
			displayStr += "Enemy Level: "+string.Format("{0}{1}{2}", tagEqu, lB, tagColorClose)+" -> "+string.Format("{0}{1}{2}", tagEqu, lE, tagColorClose);
			if(heroPl && n < heroPl.bestDungeonTime.Count && heroPl.bestDungeonTime[n] > 0f){
				displayStr += "\n\nBest Time: "+tagGold+TimeFormat(heroPl.bestDungeonTime[n])+tagColorClose;
			}else{
				displayStr += "\n\nBest Time: "+tagError+"-"+tagColorClose;
			}
			if(heroPl && n < heroPl.bestDungeonHit.Count && heroPl.bestDungeonHit[n] >= 0){
				// Evasion is shown as 100 minus the recorded hit value.
				displayStr += "\nBest Evasion: "+string.Format("{0}{1}%{2}", tagVal, 100-heroPl.bestDungeonHit[n], tagColorClose);
			}else{
				displayStr += "\nBest Evasion: "+tagError+"-"+tagColorClose;
			}
			displayStr += "\n\n"+GC_version.d[n].dungeonDescr+"\n";
			displayStr += "\n[ [[Back]] ]\n";
			saveIt.Add(displayStr);
		}
		save.Add(saveIt);
		return save;
	}
		private List<List<string>> GetContentDungeonClear(int i){	//Dungeon clear screen
			List<List<string>> save = new List<List<string>>();	//to parse
			List<string> saveIt = new List<string>();	//to parse
			int atDungeon = GC_version.GetAtDungeon();
			int numPlayers = 0;
			for(int pla = 0; pla < GC_main.player_active.Length;pla++){
				if(GC_main.player_active[pla])	numPlayers++;
			}
			string displayStr;
			displayStr = "\n\n\n\n\n\n\n\n\n\n\n\n- Dungeon Cleared -\n\n"+tagEqu+GC_version.d[atDungeon].dungeonName+tagColorClose;
			displayStr +=  "\n\nTime: "+tagGold+TimeFormat(GC_main.dungeonTime)+tagColorClose+"\n";
			//player summary
			if(numPlayers <= 1){
				displayStr += "\n\nYour Damage: "+tagVal+(int)GC_main.dungeonDamage[i]+tagColorClose;
				displayStr += "\nYour Evasion: "+tagVal+(100-GC_main.dungeonHits[i])+"%"+tagColorClose;
			}else{
				// With several players, the highest damage and the lowest hit value are shown in
				// the highlight colour.
				int mostDamage = i, mostEvasion = i;
				for(int j=0;j<GC_main.player_active.Length;j++){
					if(!GC_main.player_active[j])	continue;
					if(GC_main.dungeonDamage[j] > GC_main.dungeonDamage[mostDamage]) mostDamage = j;
					if(GC_main.dungeonHits[j] < GC_main.dungeonHits[mostEvasion]) mostEvasion = j;
				}
				for(int j=0;j<GC_main.player_active.Length;j++){
					if(!GC_main.player_active[j])	continue;
					displayStr += "\n\n"+PlayerTag(j, false)+": ";
					displayStr += (j==mostDamage ? tagVal : tagGold)+(int)GC_main.dungeonDamage[j]+tagColorClose+" Damage, ";
					displayStr += (j==mostEvasion ? tagVal : tagGold)+(100 - GC_main.dungeonHits[j])+"%"+tagColorClose+" Evasion";
				}
			}
			displayStr +=  "\n\n[ [[Nice!]] ]\n";
			saveIt.Add(displayStr);
			save.Add(saveIt);
			return save;
		}
		/// <summary>
		/// Formats seconds as mm:ss.fff. For example, 75.5 gives "01:15.500". Negative input gives
		/// "-".
		/// </summary>
		public string TimeFormat(float _secs){
			if(_secs < 0) return "-";
			float min = Mathf.Floor(_secs / 60f);
			string minStr;
			if(min < 10) minStr = "0"+min+":";
			else		minStr = min+":";
			float seconds = _secs - min * 60f;
			if(seconds < 0f) seconds = 0f;
			string secsStr = seconds.ToString("00.000");
			return minStr+secsStr;
		}
	private List<List<string>> GetContentPrepare(int i, int s){	//prepare start, or shop after stage clear
		List<List<string>> save = new List<List<string>>();	//to parse
		List<string> saveIt = new List<string>();	//to parse
		obj_unit hero = GC_main.player_heroes[i].GetComponent<obj_unit>();
		obj_player pl = GC_main.player_heroes[i].GetComponent<obj_player>();
		int freePoints = pl.GetStatPointsFree();
		string lvl = "Level: "+tagGold+hero.unit_level+tagColorClose;
		string sPts = "Stat points: "+(freePoints > 0 ? tagVal : tagDarkGrey)+freePoints+tagColorClose;
		string gld = TextInfoGold(i);
		string invF = TextInfoInvFull(i);
		string displayStr = PlayerTag(i)+"- Prepare -\n\n";
		if(s == 24)		displayStr += tagGold+"Stage "+GC_main.atDungeonStage+" cleared!"+tagColorClose+"\n\nReady to start the\nnext stage, or do you \nneed something?\n\n";
		else			displayStr += "Ready to start, \nor do you need \nsomething?\n\n";
		displayStr += lvl + "\n" + gld + "\n\n" + sPts + "\n" + invF + "\n\n";
		displayStr += "[ [[Start!]] ]\n[ [[Character]] ]\n[ [[Inventory]] ]\n[ [[Blacksmith]] ]\n";
		if(s != 24)		displayStr += "\n[ [[Back]] ]\n";
		saveIt.Add(displayStr);
		save.Add(saveIt);
		return save;
	}
		/// <summary>
		/// Returns null for a pvpMode outside 0-2. changeState(16) then skips team setup and goes
		/// straight to champion choice.
		/// </summary>
		private List<List<string>> GetContentSetTeams(int i){
			List<List<string>> save = new List<List<string>>();	//to parse
			List<string> saveIt = new List<string>();	//to parse
			string displayStr = PlayerTag(i)+"- Team Settings -\n\nPlay with\nthese teams?\n\n[ [[Okay!]] ]\n\nWant to change the\nteam settings?\n\n"+GetForceText(0, ":");
			if(GC_pvp.pvpMode == 0){	//death match
				displayStr += " "+PVPtextFC(0)+"\n";
				displayStr += "[ [[1]] ]  [ [[2]] ]  [ [[3]] ]  [ [[4]] ]  [ [[Bot]] ]\n\n";
				displayStr += GetForceText(1, ":")+" "+PVPtextFC(1)+"\n";
				displayStr += "[ [[1]] ]  [ [[2]] ]  [ [[3]] ]  [ [[4]] ]  [ [[Bot]] ]\n\n";
				displayStr += GetForceText(2, ":")+" "+PVPtextFC(2)+"\n";
				displayStr += "[ [[1]] ]  [ [[2]] ]  [ [[3]] ]  [ [[4]] ]  [ [[Bot]] ]\n\n";
				displayStr += GetForceText(3, ":")+" "+PVPtextFC(3)+"\n";
				displayStr += "[ [[1]] ]  [ [[2]] ]  [ [[3]] ]  [ [[4]] ]  [ [[Bot]] ]\n";
			}else if (GC_pvp.pvpMode == 1){ //1vs1
				displayStr += " "+PVPtextFC(0)+"\n";
				displayStr += "[ [[1]] ]  [ [[2]] ]  [ [[Bot]] ]\n\n";
				displayStr += GetForceText(1, ":")+" "+PVPtextFC(1)+"\n";
				displayStr += "[ [[1]] ]  [ [[2]] ]  [ [[Bot]] ]\n";
			}else if(GC_pvp.pvpMode == 2){ //2vs2
				displayStr += "\n"+PVPtextFC(0)+" & "+PVPtextFC(1)+"\n";
				displayStr += "[ [[1]] ]  [ [[2]] ]  [ [[3]] ]  [ [[4]] ]  [ [[Bot]] ]\n";
				displayStr += "[ [[1]] ]  [ [[2]] ]  [ [[3]] ]  [ [[4]] ]  [ [[Bot]] ]\n\n";
				displayStr += GetForceText(1, ":")+"\n"+PVPtextFC(2)+" & "+PVPtextFC(3)+"\n";
				displayStr += "[ [[1]] ]  [ [[2]] ]  [ [[3]] ]  [ [[4]] ]  [ [[Bot]] ]\n";
				displayStr += "[ [[1]] ]  [ [[2]] ]  [ [[3]] ]  [ [[4]] ]  [ [[Bot]] ]\n";
			}else{
				return null;
			}
			displayStr += "\n[ [[Back]] ]\n";
			saveIt.Add(displayStr);
			save.Add(saveIt);
			return save;
		}
		/// <summary>
		/// An out-of-range force or a negative entry reads as Bot. Stored ids are 0-based and shown
		/// 1-based.
		/// </summary>
		private string PVPtextFC(int fc){
			if(fc < 0 || fc >= pvpForceControl.Length)
				return "Bot";
			if(pvpForceControl[fc] < 0)
				return "Bot";
			return "Player "+(pvpForceControl[fc]+1);
		}
		/// <summary>
		/// Default teams are set only while every entry is Bot (-1). The choosing player gets
		/// force 0 and the rest follow in rotation. For example, i=2 gives 2,3,0,1.
		/// </summary>
		private void PVPSetDefaultTeams(int i){	//if no team has been set, all
			int numGladiators = 4;
			if(pvpForceControl[0] >= 0 || pvpForceControl[1] >= 0 || pvpForceControl[2] >= 0 || pvpForceControl[3] >= 0)
				return;	//any other setting has been made, just check afterwards result for bullshit
			pvpForceControl[0] = i;
			pvpForceControl[1] = (i+1) % numGladiators;
			pvpForceControl[2] = (i+2) % numGladiators;
			pvpForceControl[3] = (i+3) % numGladiators;
		}
		/// <summary>
		/// Team grid numbering: 0 is Okay, and each team row holds one button per player plus Bot.
		/// With 4 players there are 4 rows of 5 buttons (1-20) and Back is 21. In 1 vs 1 there are
		/// 2 rows of 3 buttons (1-6) and Back is 7.
		/// </summary>
		private void EvPVPTeams(int i){	//only babo can do that
			if(i != babo)	return;
			int atA = GetSelNum(i);
			int botColumn = 4;
			int valBack = 21;
			if(GC_pvp.pvpMode == 1){
				botColumn = 2;
				valBack = 7;
			}
			bool isOkay = true;
			// SetForceControl receives 2 entries in 1 vs 1 and 4 otherwise. On rejection, the
			// player stays on this screen and sees an error.
			if(atA == 0){	// Okay! at position 0 -> try to send Bot -1 and Human IDs forth
				if(GC_pvp.pvpMode == 1){
					if(!GC_pvp.SetForceControl(new int[]{ pvpForceControl[0], pvpForceControl[1] })) isOkay = false;
				}else{
					if(!GC_pvp.SetForceControl(new int[]{ pvpForceControl[0], pvpForceControl[1], pvpForceControl[2], pvpForceControl[3] })) isOkay = false;
				}
			}else if(atA == valBack){
				input_back(i);
				return;
			}else{
				// The column picks the player. The last column (index botColumn) is Bot and is
				// stored as -1.
				int playerChoice = atSelection[i].x;
				if(playerChoice >= botColumn)	playerChoice = -1; //last position is Bot(-1)
				// Row 0 holds Okay, so team rows start at cursor row 1. For example, row 3, column
				// 1 sets pvpForceControl[2] = 1 (player 2).
				int pFCpos = atSelection[i].y-1;
				if(pFCpos < 0 || pFCpos >= pvpForceControl.Length){
					input_back(i);
					return;
				}
				pvpForceControl[pFCpos] = playerChoice;
				//update menu
				{
					List<List<string>> save = GetContentSetTeams(i);
					ChangeContentNew(i, save, 1);	//changes are shown (numbers are colored)
				}
				return;
			}
			if(!isOkay){
				ShowError(i, "Invalid Forces!");
				return;
			}
			SelCharPVP(i);
		}
		/// <summary>
		/// Colour comes from PVP.forceTag and is closed here. In 2 vs 2 the name becomes "Team
		/// &lt;colour&gt;".
		/// </summary>
		public string GetForceText(int force, string bonus){
			string	FCTag = PVP.forceTag[force];
			string FC = string.Empty;
			if(force == 0)	FC = "Blue";
			else if(force == 1) FC = "Red";
			else if(force == 2) FC = "Green";
			else	FC = "Yellow";
			if(GC_pvp.pvpMode == 2)	FC = "Team "+FC;
			return FCTag+FC+bonus+tagColorClose;
		}
	private List<List<string>> GetContentNewBlessing(int i, int s){
		List<List<string>> save = new List<List<string>>();	//to parse
		List<string> saveIt = new List<string>();	//to parse
		obj_player pl = GC_main.player_heroes[i].GetComponent<obj_player>();
		obj_unit unit = GC_main.player_heroes[i].GetComponent<obj_unit>();
		bool angel = s == 29;
		int statB = pl.RollNextBlessing(angel);
		float bonusValue = 0f;
		if(statB >= 0){
			if(angel)	bonusValue = GSF.blessingAngelStep[statB];
			else		bonusValue = GSF.blessingDevilStep[statB];
		}
		string displayStr = PlayerTag(i);
		if(angel)	displayStr += "- "+tagGold+"Angel"+tagColorClose+" -\n\nThank you for \nsaving me, mortal.\n\n";
		else		displayStr += "- "+tagError+"Demon"+tagColorClose+" -\n\nThank you for \nsaving me, mortal.\n\n";
		if(statB < 0){
			displayStr += "Please take this:\n\n";
		}else{
			displayStr += "Choose your reward:\n\n* Perma stat bonus:\n"+GetBlessingStatNames(statB, i)+": "+tagVal+"+"+FormatFloat(bonusValue)+tagColorClose;
			if(!angel)	displayStr += tagError+"\n(Removed on Death!)"+tagColorClose;
			displayStr += "\n[ [[Stat Bonus]] ]\n\n";
		}
		displayStr += "* Gold: "+tagGold+"+"+GSF.BlessingsGetGold(unit.unit_level, GC_main.dungeon_level)+tagColorClose+"\n[ [[Gold!]] ]\n";
		saveIt.Add(displayStr);
		save.Add(saveIt);
		return save;
	}
		private List<List<string>> GetContentOptions(int i){	//start screen, special state; no player select, just access to GUI type
		List<List<string>> save = new List<List<string>>();	//to parse
		List<string> saveIt = new List<string>();	//to parse
		string displayStr = "\n\n\n\n\n\n\n\n\n\n\n\n- Options -\n\nKeyboard Controls: ";
		if(GC_main.optionsKeyboardType == 1){	//right handed
			displayStr += "[ [[Type B]] ]\n- Move with: "+tagGold+"w, a, s, d"+tagColorClose+"   <color=#00000000>-</color>";
			displayStr += "\n<color=#00000000>-</color>                      - Skill buttons: <color=#009900ff>Numpad 5</color>, <color=#0049ffff>4</color>, <color=#cc2c00ff>6</color>, <color=#f2c001ff>8</color>, <color=#666666ff>9</color>\n";
		}else{	//left handed [default]
			displayStr += "[ [[Type A]] ]\n<color=#00000000>-</color>- Move with: "+tagGold+"arrow keys"+tagColorClose;
			displayStr += "\n<color=#00000000>-</color>    - Skill buttons: <color=#009900ff>s</color>, <color=#0049ffff>a</color>, <color=#cc2c00ff>d</color>, <color=#f2c001ff>w</color>, <color=#666666ff>e</color>\n";
		}
		displayStr += "\nSound volume: "+tagGold+GC_main.optionsVolSound+tagColorClose+"    [ [[0]] ] [ [[1]] ] [ [[2]] ] [ [[3]] ] [ [[4]] ]\n";
		displayStr += "Music volume: "+tagGold+GC_main.optionsVolMusic+tagColorClose+"    [ [[0]] ] [ [[1]] ] [ [[2]] ] [ [[3]] ] [ [[4]] ]\n";
		displayStr += "\n[ [[Apply Changes]] ]\n";
		displayStr += "\n[ [[Back]] ]\n";
		saveIt.Add(displayStr);
		save.Add(saveIt);
		return save;
	}
	private List<List<string>> GetContentStats(int i){	//0=state info + Stats, 1=upgrade, 2-6=passives, 7=blessings
		List<List<string>> save = new List<List<string>>();	//to parse
		List<string> saveIt = new List<string>();	//to parse
		string[] cont = {"Overview", "Stat Points", "Passives 1", "Passives 2", "Passives 3", "Passives 4", "Passives 5", "Blessings"};
		for(int n=0;n<cont.Length;n++){
			int prev = n-1;
			if(prev < 0)	prev += cont.Length;
			int next = n+1;
			if(next >= cont.Length)	prev -= cont.Length;
			string displayStr = PlayerTag(i)+"<-   "+cont[n]+"   ->\n\n";
			if(n == 0){	//Player Param
				displayStr += "Character info:\n\n" + GetHeroTotalStats(i);
			}else if(n == 1){	//Character Level, state upgrade point table
				displayStr += GetUpgradeText(i);
			}else if(n >= 2 && n <= 6){	//passives
				displayStr += GetHeroPassives(i, n-2); //page index 0+
			}else{	//blessing names, 7
				displayStr += GetHeroBlessings(i);
			}
			displayStr += "\n[ [[Back]] ]\n";
			saveIt.Add(displayStr);
		}
		save.Add(saveIt);
		return save;
	}
		private string GetUpgradeText(int i){
			if(i < 0 || i >= GC_main.player_heroes.Length)	return "[Error]";
			obj_player pl = GC_main.player_heroes[i].GetComponent<obj_player>();
			int freePoints = pl.GetStatPointsFree();
			int[] skills = pl.levelUpgrades;
			string displayStr = "Points left: "+(freePoints <= 0 ? tagDarkGrey : tagVal)+freePoints+tagColorClose+"\n";
			for(int n=0;n<skills.Length;n++){
				displayStr += "\n";
				//display add button first if points are left
				if(freePoints > 0)	displayStr += "[ [[";
				if(n == 0)	displayStr += "Melee";
				else if(n == 1)	displayStr += "Ranged";
				else if(n == 2)	displayStr += "Special";
				else if(n == 3)	displayStr += "Offensive";
				else if(n == 4)	displayStr += "Defensive";
				if(freePoints > 0)	displayStr += "]] ] ";
				displayStr += ": ";
				if(skills[n] > 0){
					if(skills[n] >= GSF.levelStatsMax)	displayStr += tagEqu+skills[n]+tagColorClose;
					else								displayStr += tagGold+skills[n]+tagColorClose;
				}else{
					displayStr += tagDarkGrey+skills[n]+tagColorClose;
				}
				displayStr += "\n";
				//explanation line of upgrades
				if(n == 0){
					displayStr += tagVal+"+"+tagColorClose+xbya[i][0]+" Dmg, "+tagVal+"++"+tagColorClose+"HP";
				}else if(n == 1){
					displayStr += tagVal+"+"+tagColorClose+xbya[i][1]+" Dmg, "+tagVal+"+"+tagColorClose+"Dmg, "+tagVal+"+"+tagColorClose+"Heal";
				}else if(n == 2){
					displayStr += tagVal+"+"+tagColorClose+xbya[i][2]+" Dmg, "+tagVal+"+"+tagColorClose+"Dmg, "+tagVal+"+"+tagColorClose+"Def";
				}else if(n == 3){
					displayStr += tagVal+"+++"+tagColorClose+"All Damage";
				}else if(n == 4){
					displayStr += tagVal+"+"+tagColorClose+" HP, "+tagVal+"+"+tagColorClose+"Def, "+tagVal+"+"+tagColorClose+"Heal p. R.";
				}
				//star rating below
				displayStr += "\n"+TextSkillStars(skills[n])+"\n";
			}
			return displayStr;
		}
		/// <summary>
		/// One star per 5 points, up to 8 stars. For example, 12 points give 2 lit stars.
		/// </summary>
		private string TextSkillStars(int statUpgrade){
			int filled = statUpgrade/5;
			if(filled <= 0)	return tagDarkGrey+"* * * * * * * *"+tagColorClose;
			if(filled == 1)	return tagGold+"* "+tagColorClose+tagDarkGrey+"* * * * * * *"+tagColorClose;
			if(filled == 2)	return tagGold+"* * "+tagColorClose+tagDarkGrey+"* * * * * *"+tagColorClose;
			if(filled == 3)	return tagGold+"* * * "+tagColorClose+tagDarkGrey+"* * * * *"+tagColorClose;
			if(filled == 4)	return tagGold+"* * * * "+tagColorClose+tagDarkGrey+"* * * *"+tagColorClose;
			if(filled == 5)	return tagGold+"* * * * * "+tagColorClose+tagDarkGrey+"* * *"+tagColorClose;
			if(filled == 6)	return tagGold+"* * * * * * "+tagColorClose+tagDarkGrey+"* *"+tagColorClose;
			if(filled == 7)	return tagGold+"* * * * * * * "+tagColorClose+tagDarkGrey+"*"+tagColorClose;
			if(filled >= 8)	return tagGold+"* * * * * * * *"+tagColorClose;
			return tagGold+"* * * * * * * *"+tagColorClose;
		}
		private string GetHeroTotalStats(int i){
			if(i < 0 || i >= GC_main.player_heroes.Length)	return "[Error]";
			GameObject hero = GC_main.player_heroes[i];
			obj_player pl = hero.GetComponent<obj_player>();
			obj_unit unit = hero.GetComponent<obj_unit>();
			float dmgP =		pl.GetSkillDamage(-1);
			float dmgM =		pl.GetSkillDamage(0);
			float dmgR =		pl.GetSkillDamage(1);
			float dmgX =		pl.GetSkillDamage(2);
			// Cooldown after reduction. For example, a 20% reduction on a 4 s base gives 3.2 s.
			float cdM = ((100f-pl.statCR4)/100f)*unit.baseCD[0];	//get each cool down for skill CDR, if possible
			float cdR = ((100f-pl.statCRO)/100f)*unit.baseCD[1];
			float cdX = ((100f-pl.statCR3)/100f)*unit.baseCD[2];
			float asp = 100+pl.statAS;
			float ms =	100+pl.statMS;
			float cc =	pl.statCC;
			float gcd =	pl.statGC;
			float hp =	unit.max_HP;
			float def =	pl.statDEF*(pl.statDEF_perc+100f)/100f;
			float defPerc =	GSF.getDefReduction(hero, pl);
			float lk =	pl.statLAK*(pl.statLAK_perc+100f)/100f;
			string defDmgPerc = string.Empty;
			if(defPerc < 0)	defDmgPerc = "-";
			else if(defPerc >= items.capDEFdamageReduction)	defDmgPerc = tagEqu+FormatFloat(defPerc*100)+"%"+tagColorClose;
			else											defDmgPerc = tagVal+FormatFloat(defPerc*100)+"%"+tagColorClose;
			// Heal above maxHealPerRoomPerc of max HP is shown in the capped colour.
			string lkDmgPerc = lk > hp*GSF.maxHealPerRoomPerc ? tagEqu+FormatFloat(lk)+tagColorClose : tagVal+FormatFloat(lk)+tagColorClose;
			float defRating = pl.GetDefRating();
			float offRating = pl.GetOffRating();
			
			string displayStr = "Level: "+tagGold+unit.unit_level+tagColorClose+"\n\n";
			displayStr += "Att. Rating: "+tagVal+FormatFloat(offRating)+tagColorClose+"\n";
			displayStr += xbya[i][3]+" Dmg: "+tagVal+FormatFloat(dmgP)+tagColorClose+"\n";
			displayStr += xbya[i][0]+" Dmg: "+tagVal+FormatFloat(dmgM)+tagColorClose+"\n";
			displayStr += xbya[i][1]+" Dmg: "+tagVal+FormatFloat(dmgR)+tagColorClose+"\n";
			displayStr += xbya[i][2]+" Dmg: "+tagVal+FormatFloat(dmgX)+tagColorClose+"\n";
			displayStr += xbya[i][0]+" CD: "+tagVal+FormatFloat(cdM)+tagColorClose+" sec\n";
			displayStr += xbya[i][1]+" CD: "+tagVal+FormatFloat(cdR)+tagColorClose+" sec\n";
			displayStr += xbya[i][2]+" CD: "+tagVal+FormatFloat(cdX)+tagColorClose+" sec\n";
			if(cc >= items.capCC)	displayStr += "Crit. Chance: "+tagEqu+FormatFloat(items.capCC)+"%"+tagColorClose+"\n";
			else					displayStr += "Crit. Chance: "+tagVal+FormatFloat(cc)+"%"+tagColorClose+"\n";
			if(asp >= items.capAS+100)	displayStr += "Attack Speed: "+tagEqu+FormatFloat(items.capAS+100)+"%"+tagColorClose+"\n";
			else						displayStr += "Attack Speed: "+tagVal+FormatFloat(asp)+"%"+tagColorClose+"\n";
			
			displayStr += "\n";
			displayStr += "Def. Rating: "+tagVal+FormatFloat(defRating)+tagColorClose+"\n";
			displayStr += "HP: "+tagVal+FormatFloat(hp)+tagColorClose+"\n";
			displayStr += "Defense: "+tagVal+FormatFloat(def)+tagColorClose+"\n";
			displayStr += "Def. Reduction: "+defDmgPerc+"\n";
			displayStr += "Heal per Room: "+lkDmgPerc+"\n";	//life steal on room clear
			if(gcd >= items.capGC)	displayStr += "Guard Chance: "+tagEqu+FormatFloat(items.capGC)+"%"+tagColorClose+"\n";
			else					displayStr += "Guard Chance: "+tagVal+FormatFloat(gcd)+"%"+tagColorClose+"\n";
			if(ms >= items.capMS+100)	displayStr += "Move Speed: "+tagEqu+FormatFloat(items.capMS+100)+"%"+tagColorClose+"\n";
			else					displayStr += "Move Speed: "+tagVal+FormatFloat(ms)+"%"+tagColorClose+"\n";
			return displayStr;
		}
		private string GetHeroBlessings(int i){
			obj_player pl = GC_main.player_heroes[i].GetComponent<obj_player>();
			int[] angel = pl.blessingAngel;
			int[] devil = pl.blessingDevil;
			int aTotal = 0;
			int dTotal = 0;
			for(int n=0;n<angel.Length;n++){
				aTotal += angel[n];
				dTotal += devil[n];
			}
			if(aTotal+dTotal <= 0){
				return "No blessings yet...\n";
			}
			string displayStr = string.Empty;
			if(aTotal > 0){
				displayStr += tagGold+"Angel Blessings:\n"+tagColorClose;
				for(int n=0;n<angel.Length;n++){
					if(angel[n] <= 0)	continue;
					float val = angel[n] * GSF.blessingAngelStep[n];
					displayStr += GetBlessingStatNames(n, i)+": "+tagVal+FormatFloat(val)+tagColorClose+"\n";
				}
				if(dTotal > 0)	displayStr += "\n";
			}
			if(dTotal > 0){
				displayStr += tagError+"Demon Blessings:\n(Removed on Death!)\n"+tagColorClose;
				for(int n=0;n<devil.Length;n++){
					if(devil[n] <= 0)	continue;
					float val = devil[n] * GSF.blessingDevilStep[n];
					displayStr += GetBlessingStatNames(n, i)+": "+tagVal+FormatFloat(val)+tagColorClose+"\n";
				}
			}
			return displayStr;
		}
		private string GetHeroPassives(int i, int page){
			string displayStr = string.Empty;
			obj_player pl = GC_main.player_heroes[i].GetComponent<obj_player>();
			if(page == 0)	displayStr += "Melee";
			else if(page == 1) displayStr += "Ranged";
			else if(page == 2) displayStr += "Special";
			else if(page == 3) displayStr += "Off.";
			else if(page == 4) displayStr += "Def.";
			
			displayStr += " Passives:\n\n";
			int lvlStep = GSF.passiveLevelStep;
			// Passive n+1 is lit once levelUpgrades[page]/passiveLevelStep reaches n+1.
			for(int n=0;n<8;n++){	//get passive start points
				if(pl.levelUpgrades[page]/lvlStep >= n+1){
					displayStr += tagGold;
				}else{
					displayStr += tagDarkGrey;
				}
				displayStr += "("+(n+1)+") "+GetPassiveDescr(GSF.passivesPerStat[page][n], i)+tagColorClose+"\n";
			}
			displayStr += "\nLearned by stacking \nfive stat points.\n";
			return displayStr;
		}
	private string GetItemStats(Item it, int pnum){
		string str = string.Empty;
		if(it == null || it.type < 0)	return "[empty]\n";
		int numStats = Mathf.Min(it.values.Count, it.valueMulti.Count);
		if(numStats > 0){
			for(int j=0;j<numStats;j++){
				int statType = it.values[j];
				float stat = items.GetItemSingleBonus(statType, it.valueMulti[j], it.quality, numStats);
				string statStr = FormatFloat(stat);
				if(stat < 0f)	statStr = "-"+statStr;
				else			statStr = "+"+statStr;
				if(statType == 0) str += "All Dmg: "+tagVal+statStr+tagColorClose;
				else if(statType == 1) str += "All Dmg: "+tagVal+statStr+"%"+tagColorClose;
				else if(statType == 2) str += "Skill Dmg: "+tagVal+statStr+tagColorClose;
				else if(statType == 3) str += "Skill Dmg: "+tagVal+statStr+"%"+tagColorClose;
				else if(statType == 4) str += xbya[pnum][0]+" Dmg: "+tagVal+statStr+tagColorClose;
				else if(statType == 5) str += xbya[pnum][2]+" Dmg: "+tagVal+statStr+tagColorClose;
				else if(statType == 6) str += xbya[pnum][1]+" Dmg: "+tagVal+statStr+tagColorClose;
				else if(statType == 7) str += "CD Reduction: "+tagVal+statStr+"%"+tagColorClose;
				else if(statType == 8) str += xbya[pnum][0]+" CD Red.: "+tagVal+statStr+"%"+tagColorClose;
				else if(statType == 9) str += xbya[pnum][2]+" CD Red.: "+tagVal+statStr+"%"+tagColorClose;
				else if(statType == 10) str += xbya[pnum][1]+" CD Red.: "+tagVal+statStr+"%"+tagColorClose;
				else if(statType == 11) str += xbya[pnum][0]+" Dmg: "+tagVal+statStr+tagColorClose+" & CDR";
				else if(statType == 12) str += xbya[pnum][2]+" Dmg: "+tagVal+statStr+tagColorClose+" & CDR";
				else if(statType == 13) str += xbya[pnum][1]+" Dmg: "+tagVal+statStr+tagColorClose+" & CDR";
				else if(statType == 14) str += "Crit. Chance: "+tagVal+statStr+"%"+tagColorClose;
				else if(statType == 15) str += "Att. Speed: "+tagVal+statStr+"%"+tagColorClose;
				else if(statType == 16) str += "Defense: "+tagVal+statStr+tagColorClose;
				else if(statType == 17) str += "Defense: "+tagVal+statStr+"%"+tagColorClose;
				else if(statType == 18) str += "HP: "+tagVal+statStr+tagColorClose;
				else if(statType == 19) str += "HP: "+tagVal+statStr+"%"+tagColorClose;
				else if(statType == 20) str += "Heal per Room: "+tagVal+statStr+tagColorClose;
				else if(statType == 21) str += "Heal per Room: "+tagVal+statStr+"%"+tagColorClose;
				else if(statType == 22) str += "Guard Chance: "+tagVal+statStr+"%"+tagColorClose;
				else if(statType == 23) str += "Move Speed: "+tagVal+statStr+"%"+tagColorClose;
				str += "\n";
			}
			str += "Forge Dur.: "+FreeNumTag(it.durability)+"\n";
		}
		return str;
	}
	private string GetItemChangeRating(int i, Item it){
		obj_player pl = GC_main.player_heroes[i].GetComponent<obj_player>();
		Vector2 change = pl.GetRatingChanges(it);
		string defRStr = "Def. Rating: ";
		if(change.x == 0f){
			defRStr += tagDarkGrey+"="+tagColorClose+"\n";
		}else if(change.x > 0f){
			defRStr += tagVal+"+"+FormatFloat(change.x)+tagColorClose+"\n";
		}else{
			defRStr += tagError+FormatFloat(change.x)+tagColorClose+"\n";
		}
		string offRStr = "Att. Rating: ";
		if(change.y == 0f){
			offRStr += tagDarkGrey+"="+tagColorClose+"\n";
		}else if(change.y > 0f){
			offRStr += tagVal+"+"+FormatFloat(change.y)+tagColorClose+"\n";
		}else{
			offRStr += tagError+FormatFloat(change.y)+tagColorClose+"\n";
		}
		return offRStr+defRStr;
	}
		private string FormatFloat(float stat){
			return stat.ToString("0.0");
		}
	/// <summary>
	/// Falls back to "player N" (1-based) until a hero name is set.
	/// </summary>
	private string PlayerTag(int i, bool addNL){
		string tag = "player "+(i+1);
		if(GC_main.heroNames[i].Length > 0)	tag = GC_main.heroNames[i];
		if(addNL) tag += "\n\n";
		return tag;
	}
	private string PlayerTag(int i){
		return PlayerTag(i, true);
	}
	private string InvInfo(int i){
		GameObject h = GC_main.player_heroes[i];
		return "Inv: "+(FreeNumTag(h.GetComponent<obj_player>().InventorySlotsFree()))+", Gold: "+tagGold+h.GetComponent<obj_player>().gold+tagColorClose;
	}
	private string TextInfoGold(int i){
		obj_player pl = GC_main.player_heroes[i].GetComponent<obj_player>();
		return "Gold: "+tagGold+pl.gold+tagColorClose;
	}
	/// <summary>
	/// The count colour turns to the middle colour above 50% used and to red above 90%. For
	/// example, 19/20 shows red.
	/// </summary>
	private string TextInfoInvFull(int i){
		obj_player pl = GC_main.player_heroes[i].GetComponent<obj_player>();
		int maxSlots = pl.invSlots;
		int usedSlots = pl.InventorySlotsUsed();
		float rel = ((float)usedSlots)/((float)maxSlots);
		string tagStart = "Inv. full: ";
		if(rel > 0.9f)	tagStart += tagError;
		else if(rel > 0.5f)	tagStart += tagEqu;
		else				tagStart += tagVal;
		return tagStart+usedSlots+"/"+maxSlots+tagColorClose;
	}
	private string FreeNumTag(int freeNum){
		return (freeNum > 0 ? tagVal : tagError)+freeNum+tagColorClose;
	}
    //= = = = = = =
	private void ini(){		//after script is started, call ini
		//ui
		float distToParentX = 0.202f;
		float startX = 0.215f;
		isWebPlayer = true;
		if(isWebPlayer){ showIGGandGreenlight = false; }
		for(int i=0;i<4;i++){
			float xOffset = 0.25f*i+0.125f;
			textObjs[i] = GSF.createObj(parentGUI, "TEXT_center", xOffset, 0.98f);
			ingameFrame[i].GetComponent<SpriteRenderer>().color = GC_main.player_colors[i];
			backgroundFrame[i].GetComponent<SpriteRenderer>().color = GC_main.player_colors[i];
			ingameClassIcon[i].GetComponent<SpriteRenderer>().color = GC_main.player_colors[i];
			ingameText[i] = GSF.createObj(parentFixed, "TEXT_left", distToParentX*i+startX, 0.93f);	//text at top left, values of stats
			itValue[i] = GSF.createObj(parentFixed, "TEXT_left", distToParentX*i+startX+0.1f, 0.93f);	//text at top left, values of stats
			itLevel[i] = GSF.createObj(parentFixed, "TEXT_left", distToParentX*i+startX+0.032f, 0.98f);	//level text '...'
			itLevelValue[i] = GSF.createObj(parentFixed, "TEXT_left", distToParentX*i+startX+0.102f, 0.98f);	//level value 'x y '
			ingameUpdateValues(i);
			changeText(ingameText[i], "Att. Rating:\nDef. Rating:\ngold:");
			changeText(itLevel[i], "level:\nexp:");
			// Every player starts in the splash state, which blocks input until DelayStart moves
			// player 0 to the start screen.
			changeState(i, 32);	//show splash screen
		}
		StartCoroutine("DelayStart");
	}
	/// <summary>
	/// Shows the splash for 3.5 s, then fades it out in 25 steps of 0.05 s. Alpha is (19-i)*0.05:
	/// 0.95 at i=0, 0 from i=19 on, so the last steps hold it hidden.
	/// </summary>
	IEnumerator DelayStart(){
		yield return new WaitForSeconds(3.5f);	//just showing the front screen for X seconds
		SpriteRenderer objFSIRen = objFullscreenImage.GetComponent<SpriteRenderer>();
		for(int i=0;i<25;i++){
			float al = (19 - i) * 0.05f;
			if(al < 0f)	al = 0f;
			objFSIRen.color = new Color(1f, 1f, 1f, al);
			yield return new WaitForSeconds(0.05f);	//fade out step
		}
		for(int i=0;i<4;i++){	//show menus
			if(i==0)	changeState(i, 7);
			else		changeState(i, 3);
		}	
		// Alpha is restored so that later SetFullscreenImage calls (how to play) are drawn opaque.
		objFSIRen.color = new Color(1f, 1f, 1f, 1f);
	}
	
	void PlayerSetCenterText(int i, bool center){
		float offsetX = 0.25f*i+0.125f;
		if(center)	offsetX = 0.5f;
		changeTextPosition(textObjs[i], new Vector3(offsetX, textObjs[i].transform.position.y, textObjs[i].transform.position.z));
	}
	/// <summary>
	/// logoImage[5] always stays visible. Without credits, entries 3, 4, 6 and 7 are hidden, and 6
	/// and 7 also stay hidden while showIGGandGreenlight is off.
	/// </summary>
	void SetShowLogo(bool show, bool credits){
		for(int n=0;n<logoImage.Length;n++){
			if(n == 5)	logoImage[n].SetActive(true);	//debug text always visible
			else		logoImage[n].SetActive(show);	//logo only when showing up
		}
		if(!credits){
			logoImage[3].SetActive(false);	//also text depending on credits
			logoImage[4].SetActive(false);	//logo
			logoImage[6].SetActive(false);
			logoImage[7].SetActive(false);
		}
		if(!showIGGandGreenlight){
			logoImage[6].SetActive(false);
			logoImage[7].SetActive(false);
		}
		// The full-screen image is hidden on every layout change. Splash and how to play set it
		// again afterwards.
		objFullscreenImage.SetActive(false);	//always hide fullscreen image
		if(show){		//and hide menu images, so they are active after changing
			for(int i=0;i<backgroundImage.Length;i++){
				SetShowMenuImages(i, false);
			}
		}
	}
	void SetShowMenuImages(int i, bool show){
		backgroundImage[i].SetActive(show);
		backgroundFrame[i].SetActive(show);
	}
	
	/// <summary>
	/// Text objects may carry a shadow copy that must be updated along with them.
	/// </summary>
	public static void changeText(GameObject obj, string _text){
		obj.guiText.text = _text;
		if (obj.GetComponent<GUI_text_shadow> ()){
			obj.GetComponent<GUI_text_shadow> ().changeText (_text);
		}
	}
	public static void SetActiveText(GameObject obj, bool active){
		obj.SetActive(active);
		if (obj.GetComponent<GUI_text_shadow> ()){
			obj.GetComponent<GUI_text_shadow> ().changeActive (active);
		}
	}
	void changeTextPosition(GameObject obj, Vector3 newPos){
		obj.transform.position = newPos;
		if (obj.GetComponent<GUI_text_shadow> ()){
			obj.GetComponent<GUI_text_shadow> ().changeTextPosition (newPos);
		}
	}
	/// <summary>
	/// Installs a new page set for player i. pageMode 1 keeps the current page and cursor, clamped
	/// by CheckContentXY, so a refresh after an action does not move the player. Any other mode
	/// resets the cursor to (0,0) and shows page 0 of list 0. An empty page set is ignored and the
	/// old content stays.
	/// </summary>
	private void ChangeContentNew(int i, List<List<string>> newCont, int pageMode){
		if(i < 0 || i >= 4)	return;
		if(newCont.Count <= 0)	return;
		if(newCont[0].Count <= 0)	return;
		content[i] = newCont;
		if(pageMode == 1){
			//keep the position and display last possible positions
			CheckContentXY(i);
			// Content is indexed as [y][x], with y the list and x the page, which is the reverse
			// of the Point order.
			displayNew[i] = content[i][atContent[i].y][atContent[i].x];
			ContentFindPossibleSelections(i);
			UpdateDisplayNew(i);
		}else{
			atSelection[i] = new Point(0, 0);
			ChangeContentPart(i, 0, 0);	//reset position, always
		}
	}
	
	/// <summary>
	/// Clamps only the upper bounds. A refreshed page set with fewer pages moves the view to the
	/// last page.
	/// </summary>
	private void CheckContentXY(int i){
		if(atContent[i].y >= content[i].Count)
			atContent[i].y = content[i].Count-1;
		if(atContent[i].x >= content[i][atContent[i].y].Count)
			atContent[i].x = content[i][atContent[i].y].Count-1;
	}
	/// <summary>
	/// Sets the page without touching atSelection. UpdateDisplayNew clamps the cursor into the new
	/// page's rows.
	/// </summary>
	private void ChangeContentPart(int i, int newX, int newY){
		atContent[i] = new Point(newX, newY);
		displayNew[i] = content[i][atContent[i].y][atContent[i].x];
		ContentFindPossibleSelections(i);
		UpdateDisplayNew(i);
	}
	
	/// <summary>
	/// Rebuilds the selectable map from the text shown. Every "[[" is one selectable entry, and
	/// entries are numbered in reading order across the whole text. Entries on the same line form
	/// one row of posSelections. posSelIndex keeps the character offset of each "[[" in the same
	/// order, so one selection number indexes both lists. For example, "[ [[Del]] ]   [ [[Okay]] ]"
	/// alone on a line gives the row {n, n+1}.
	/// </summary>
	private void ContentFindPossibleSelections(int i){
		posSelections[i].Clear();
		posSelIndex[i].Clear();
		string[] nChar = {"\n"};
		// Empty lines are dropped here, but the numbering still matches posSelIndex because only
		// lines holding "[[" add rows, and both walk the text from start to end.
		string[] displaySubs = displayNew[i].Split(nChar , System.StringSplitOptions.RemoveEmptyEntries); //split the string into lines
		//if the split string is empty, return nothing
		if(displaySubs.Length < 1)
			return;
		//Parse the content, and save all [[ ]] positions to a list
		int sel = 0;
		for(int n=0;n<displaySubs.Length;n++){
			if(displaySubs[n].Length <= 0)	continue;
			List<int> x = new List<int>();
			int atString = -1;
			while(true){
				atString = displaySubs[n].IndexOf("[[", atString+1);
				if(atString < 0)	break;	//if no new [[ is found in the substr
				x.Add(sel);
				sel++;		//for selY, keep number of [[ in a row before the next \n
			}
			if(x.Count > 0)	posSelections[i].Add(x);
		}
		if(posSelections[i].Count < 1)
			return;
		// Offsets are taken in the unsplit string, because ParseDisplayText cuts displayNew at
		// these positions.
		int atString2 = -1;
		while(true){
			atString2 = displayNew[i].IndexOf("[[", atString2+1);
			if(atString2 < 0)	break;	//if no new [[ is found in the substr
			posSelIndex[i].Add(atString2);
		}
	}

	/// <summary>
	/// Clamps the cursor to the current rows, then redraws the text with any pending error line
	/// added below it, and refreshes the background image for the new state and page.
	/// </summary>
	private void UpdateDisplayNew(int i){
		if(i < 0 || i >= 4)	return;
		if(posSelections[i].Count < 1){
			atSelection[i].y = 0;
			atSelection[i].x = 0;
		}else{
			//set position in available selection frame
			if(atSelection[i].y >= posSelections[i].Count)	atSelection[i].y = posSelections[i].Count-1;
			if(atSelection[i].y < 0)	atSelection[i].y = 0;
			if(atSelection[i].x >= posSelections[i][atSelection[i].y].Count)	atSelection[i].x = posSelections[i][atSelection[i].y].Count-1;
			if(atSelection[i].x < 0)	atSelection[i].x = 0;
		}
		CheckContentXY(i);
		string show = ParseDisplayText(i);
		// Errors are added only when drawing. Update clears displayError after one second, but the
		// text is redrawn only on the next input or refresh.
		if(displayError[i].Length > 0)	show += "\n"+displayError[i];
		changeText(textObjs[i], show);
		//change all textures if necessary
		UpdateBackgroundImage(i);
	}
	
	/// <summary>
	/// Turns the "[[ ]]" markers into colour tags, with the selected entry in its own colour.
	/// </summary>
	private String ParseDisplayText(int i){
		string displayStr = displayNew[i];
		int selNum = GetSelNum(i);
		// When GetSelNum is -1 or out of range, the markers stay in the text unchanged.
		if(selNum < 0 || selNum >= posSelIndex[i].Count){
			//no selection, text stays as it is
		}else{
			int indexOfsel = posSelIndex[i][selNum];
			// The selected "[[" is replaced by position first, so the general Replace below no
			// longer sees it and gives the other entries the plain selectable colour. Every "]]"
			// closes either colour.
			displayStr = displayStr.Substring(0, indexOfsel) + tagColorSel + displayStr.Substring(indexOfsel+2);
			displayStr = displayStr.Replace("[[", tagColorPosSel);
			displayStr = displayStr.Replace("]]", tagSelClose);
		}
		return displayStr;
	}
	/// <summary>
	/// Maps the cursor (row y, column x) to the running selection number. It returns -1 when the
	/// page has no selectable entry or the cursor is outside the map. Callers treat any number they
	/// do not know as Back.
	/// </summary>
	public int GetSelNum(int i){
		int atX = atSelection[i].x;
		int atY = atSelection[i].y;
		if(atY >= 0 && atY < posSelections[i].Count && atX >= 0 && atX < posSelections[i][atY].Count){
			return posSelections[i][atY][atX];
		}
		//one of the counts is zero. we want to return -1 if no position is found
		return -1;
	}
	// image changes
	private void UpdateBackgroundImage(int i){
		if(i < 0 || i >= backgroundImage.Length){
			SetBackgroundImage(i, null);
			return;
		}
		if(atGUI[i] == 18){ //pvp champion overview
			int pos = atContent[i].x;
			SetBackgroundImageColor(i, true);
			if(pos == 1)		SetBackgroundImage(i, images[13]);//sword fighter angel
			else if(pos == 2)	SetBackgroundImage(i, images[14]);	//sword fighter
			else if(pos == 3)	SetBackgroundImage(i, images[15]);	//balanced fighter
			else if(pos == 4)	SetBackgroundImage(i, images[16]);	//Dual Sword Angel
			else if(pos == 5)	SetBackgroundImage(i, images[17]);	//Speed Fighter
			else 				SetBackgroundImage(i, images[12]);	//armored fighter [0]
		}else if(atGUI[i] == 27){ //load hero choice
			List<string> files = GC_main.saveFiles;
			int pos = atContent[i].x;
			if(files == null || pos < 0 || pos >= files.Count){
				SetBackgroundImage(i, null);
				return;
			}
			HeroData hD = GC_main.saveData[pos];
			int classID = hD.classID;
			SetBackgroundImageColor(i, true);
			if(classID == 1)		SetBackgroundImage(i, images[14]);//sword fighter angel
			else if(classID == 2)	SetBackgroundImage(i, images[16]);	//Dual Sword Angel
			else 				SetBackgroundImage(i, images[12]);	//armored fighter [0]
		}else if(atGUI[i] == 28){ //new char choice
			int pos = atContent[i].x;
			SetBackgroundImageColor(i, true);
			if(pos == 1)		SetBackgroundImage(i, images[14]);//sword fighter angel
			else if(pos == 2)	SetBackgroundImage(i, images[16]);	//Dual Sword Angel
			else 				SetBackgroundImage(i, images[12]);	//armored fighter [0]
		}else if(atGUI[i] == 33){ //how to play
			int pos = atContent[i].x;
			// The how-to-play pages 1-3 use images 20-22, and every other page uses 19.
			if(pos >= 1 && pos <= 3)	SetFullscreenImage(images[19+pos]);
			else	SetFullscreenImage(images[19]);	//HTP start
		}else if(i >= GC_main.player_heroes.Length || GC_main.player_heroes[i] == null){
			SetBackgroundImage(i, null);
			return;
		}else{
			obj_player pl = GC_main.player_heroes[i].GetComponent<obj_player>();
			if(atGUI[i] == 4){	//new rare item wait screen
				int type = -1;
				int prefix = -1;
				if(atContent[i].x == 0){
					type = GC_main.newItemSelection[i][0].type;
					prefix = GC_main.newItemSelection[i][0].prefixID;
				}else if(atContent[i].x == 1){
					type = GC_main.newItemSelection[i][1].type;
					prefix = GC_main.newItemSelection[i][1].prefixID;
				}else if(atContent[i].x == 2){
					type = GC_main.newItemSelection[i][2].type;
					prefix = GC_main.newItemSelection[i][2].prefixID;
				}
				// With a full inventory only the gold option is offered, so its entry decides the
				// image.
				if(pl.InventorySlotsFree() <= 0){
					type = GC_main.newItemSelection[i][2].type;
					prefix = GC_main.newItemSelection[i][2].prefixID;
				}
				SetBackgroundImageColor(i, prefix);
				if(type == 0){		//weapon 0
					SetBackgroundImage(i, pl.weaponIcon);
				}else if(type == 1){	//head armor 1
					SetBackgroundImage(i, images[6]);
				}else if(type == 2){	//chest armor 2
					SetBackgroundImage(i, images[5]);
				}else if(type == 3){	//legs armor 3
					SetBackgroundImage(i, images[8]);
				}else if(type == 4){	//hands armor 4
					SetBackgroundImage(i, images[7]);
				}else if(type == 5){	//feet armor 5
					SetBackgroundImage(i, images[9]);
				}else{
					SetBackgroundImage(i, null);
				}
			}else if(atGUI[i] == 6){	//inventory check
				int invSelectedType = atContent[i].y;
				if(atContent[i].y < cloneInv[i].Count && atContent[i].x < cloneInv[i][atContent[i].y].Count){
					int colorPrefix = cloneInv[i][atContent[i].y][atContent[i].x].prefixID;
					SetBackgroundImageColor(i, colorPrefix);
				}else{
					SetBackgroundImageColor(i, -1);
					SetBackgroundImage(i, images[10]);
					return;
				}
				if(invSelectedType == 0){		//weapon 0
					SetBackgroundImage(i, pl.weaponIcon);
				}else if(invSelectedType == 1){	//head armor 1
					SetBackgroundImage(i, images[6]);
				}else if(invSelectedType == 2){	//chest armor 2
					SetBackgroundImage(i, images[5]);
				}else if(invSelectedType == 3){	//legs armor 3
					SetBackgroundImage(i, images[8]);
				}else if(invSelectedType == 4){	//hands armor 4
					SetBackgroundImage(i, images[7]);
				}else{
					SetBackgroundImage(i, null);
				}
			}else if(atGUI[i] == 13){		//blacksmith
				int selX = atContent[i].x;
				Item[] itEq = pl.eq_items;
				int prefixID = -1;
				if(selX >= 0 && selX < itEq.Length){
					if(itEq[selX] == null || itEq[selX].type < 0){
						SetBackgroundImageColor(i, -1);
						SetBackgroundImage(i, images[10]);
						return;
					}
					prefixID = itEq[selX].prefixID;
					SetBackgroundImageColor(i, prefixID);
					if(selX == 0)		SetBackgroundImage(i, pl.weaponIcon);
					else if(selX == 1)	SetBackgroundImage(i, images[6]);
					else if(selX == 2)	SetBackgroundImage(i, images[5]);
					else if(selX == 3)	SetBackgroundImage(i, images[8]);
					else if(selX == 4)	SetBackgroundImage(i, images[7]);
					else				SetBackgroundImage(i, null);
				}else{	//invSlots
					SetBackgroundImageColor(i, prefixID);
					SetBackgroundImage(i, images[11]);	//general bg fallback
				}
			}else{
				//get text screen without character
				SetBackgroundImage(i, null);
				return;
			}
		}
	}
	private void SetBackgroundImage(int i, Sprite img){
		if(i < 0 || i >= backgroundImage.Length)
			return;
		if(img == null){
			backgroundImage[i].SetActive(false);
		}else{
			backgroundImage[i].SetActive(true);
			backgroundImage[i].GetComponent<SpriteRenderer>().sprite = img;
		}
	}
	/// <summary>
	/// An unknown prefix falls back to white.
	/// </summary>
	private void SetBackgroundImageColor(int i, int prefixID){
		if(prefixID < 0 || prefixID >= items.colorPrefix.Length){
			backgroundImage[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
		}else{
			backgroundImage[i].GetComponent<SpriteRenderer>().color = items.colorPrefix[prefixID];
		}
	}	
	private void SetBackgroundImageColor(int i, bool playerColor){
		if(playerColor){
			backgroundImage[i].GetComponent<SpriteRenderer>().color = GC_main.player_colors[i];
		}else{
			backgroundImage[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
		}
	}	
	private void SetFullscreenImage(Sprite img){
		objFullscreenImage.SetActive(true);
		objFullscreenImage.GetComponent<SpriteRenderer>().sprite = img;
	}	
	//Error functions
	public void ShowError(int i, string str){
		SetError(i, str);
		UpdateDisplayNew(i);
	}
	private void SetError(int i, string str){
		displayError[i] = tagError+str+tagColorClose;
		displayErrorCD[i] = 1f;
	}
	//information for other scripts
	public string GetChampDescr(int champID, int i){
		string displayStr = string.Empty;
		if(champID == 1){	//dual sword angel
			displayStr += "Class: Knight";
			displayStr += "\nOffsensive: "+Stars(4);
			displayStr += "\nDefensive: "+Stars(2);
			displayStr += "\nSpeed: "+Stars(4);
			displayStr += "\n\n"+xbya[i][0]+": Sky Slash";
			displayStr += "\nmelee, high air";
			displayStr += "\nSkill: "+Stars(2);
			displayStr += "\n\n"+xbya[i][1]+": Sword Blast";
			displayStr += "\nshort range, push";
			displayStr += "\nSkill: "+Stars(4);
			displayStr += "\n\n"+xbya[i][2]+": Sword Dash";
			displayStr += "\nfast move, +air, +dmg";
			displayStr += "\nSkill: "+Stars(4);
		}else if(champID == 2){	//mage sword angel
			displayStr += "Class: Barbarian";
			displayStr += "\nOffsensive: "+Stars(3);
			displayStr += "\nDefensive: "+Stars(3);
			displayStr += "\nSpeed: "+Stars(4);
			displayStr += "\n\n"+xbya[i][0]+": Shockwave";
			displayStr += "\nhit ground, high air";
			displayStr += "\nSkill: "+Stars(4);
			displayStr += "\n\n"+xbya[i][1]+": Throw Axe";
			displayStr += "\nrange, single hit";
			displayStr += "\nSkill: "+Stars(4);
			displayStr += "\n\n"+xbya[i][2]+": Whirlwind";
			displayStr += "\ncontrol, aoe, endu";
			displayStr += "\nSkill: "+Stars(2);
		}else if(champID == 3){	//armored fighter
			displayStr += "Class: Barbarian";
			displayStr += "\nOffsensive: "+Stars(5);
			displayStr += "\nDefensive: "+Stars(3);
			displayStr += "\nSpeed: "+Stars(2);
			displayStr += "\n\n"+xbya[i][0]+": Shockwave";
			displayStr += "\nhit ground, high air";
			displayStr += "\nSkill: "+Stars(3);
			displayStr += "\n\n"+xbya[i][1]+": Throw Axe";
			displayStr += "\nrange, single hit";
			displayStr += "\nSkill: "+Stars(2);
			displayStr += "\n\n"+xbya[i][2]+": Hurricane";
			displayStr += "\ncontrol, aoe, +dur.";
			displayStr += "\nSkill: "+Stars(5);
		}else if(champID == 4){	//mage angel dual wield
			displayStr += "Class: Paladin";
			displayStr += "\nOffsensive: "+Stars(3);
			displayStr += "\nDefensive: "+Stars(4);
			displayStr += "\nSpeed: "+Stars(3);
			displayStr += "\n\n"+xbya[i][0]+": Force Nova";
			displayStr += "\nmelee, aoe, endu";
			displayStr += "\nSkill: "+Stars(2);
			displayStr += "\n\n"+xbya[i][1]+": Spirit";
			displayStr += "\nhigh range, air";
			displayStr += "\nSkill: "+Stars(5);
			displayStr += "\n\n"+xbya[i][2]+": Holy Cross";
			displayStr += "\nslow, aoe, push";
			displayStr += "\nSkill: "+Stars(3);
		}else if(champID == 5){	//mage angel balance
			displayStr += "Class: Paladin";
			displayStr += "\nOffsensive: "+Stars(4);
			displayStr += "\nDefensive: "+Stars(3);
			displayStr += "\nSpeed: "+Stars(3);
			displayStr += "\n\n"+xbya[i][0]+": Force Nova";
			displayStr += "\nmelee, aoe, endu";
			displayStr += "\nSkill: "+Stars(3);
			displayStr += "\n\n"+xbya[i][1]+": Spirit";
			displayStr += "\nhigh range, air";
			displayStr += "\nSkill: "+Stars(3);
			displayStr += "\n\n"+xbya[i][2]+": Cross Trap";
			displayStr += "\nstationary, explodes";
			displayStr += "\nSkill: "+Stars(4);
		}else{	//warrior as fallback
			displayStr += "Class: Knight";
			displayStr += "\nOffsensive: "+Stars(3);
			displayStr += "\nDefensive: "+Stars(4);
			displayStr += "\nSpeed: "+Stars(3);
			displayStr += "\n\n"+xbya[i][0]+": Sky Slash";
			displayStr += "\nmelee, high air";
			displayStr += "\nSkill: "+Stars(5);
			displayStr += "\n\n"+xbya[i][1]+": Sword Blast";
			displayStr += "\nshort range, push";
			displayStr += "\nSkill: "+Stars(2);
			displayStr += "\n\n"+xbya[i][2]+": Shield Dash";
			displayStr += "\nfast move, invi";
			displayStr += "\nSkill: "+Stars(3);
		}
		return displayStr;
	}
	/// <summary>
	/// An unknown passive id falls back to the first description.
	/// </summary>
	public string GetPassiveDescr(int p, int i){
		if(p == 0)	return "Anger:\n+0.55 all dmg/level";
		if(p == 1)	return "Rage:\n+5% all damage";
		if(p == 2)	return "Melee Combat:\n+2.2 "+xbya[i][0]+" dmg/level";
		if(p == 3)	return "Ranged Combat:\n+2.2 "+xbya[i][1]+" dmg/level";
		if(p == 4)	return "Special Combat:\n+2.2 "+xbya[i][2]+" dmg/level";
		if(p == 5)	return "Melee Bonus:\n+10% "+xbya[i][0]+" dmg";
		if(p == 6)	return "Ranged Bonus:\n+10% "+xbya[i][1]+" dmg";
		if(p == 7)	return "Special Bonus:\n+10% "+xbya[i][2]+" dmg";
		if(p == 8)	return "Melee Mastery:\n+"+xbya[i][0]+" CD charge";
		if(p == 9)	return "Ranged Mastery:\n+"+xbya[i][1]+" CD charge";
		if(p == 10)	return "Special Mastery:\n+"+xbya[i][2]+" CD charge";
		
		if(p == 11)	return "Fast Skills:\n+5% all CDR";
		if(p == 12)	return "Pain:\n+5% crit. chance";
		if(p == 13)	return "Combo Master:\n+5% att. speed";
		
		if(p == 14)	return "Iron Skin:\n+4 DEF/level";
		if(p == 15)	return "Steel Skin:\n+5% DEF";
		if(p == 16)	return "Super Veins:\n+8 HP/level";
		if(p == 17)	return "Mega Aorta:\n+5% HP";
		if(p == 18)	return "Bat's Teeth:\n+2 Heal p. r./level";
		if(p == 19)	return "Vampire's Teeth:\n+5% Heal per room";
		
		if(p == 20)	return "Evade:\n+5% guard chance";
		if(p == 21)	return "On the Run:\n+5% move speed";
		if(p == 22)	return "Fast Melee:\n+10% "+xbya[i][0]+" CDR";
		if(p == 23)	return "Fast Ranged:\n+10% "+xbya[i][1]+" CDR";
		if(p == 24)	return "Fast Special:\n+10% "+xbya[i][2]+" CDR";

		return "Anger:\n+0.55 all dmg/level";	//fallback
	}
	/// <summary>
	/// Blessing 0 and any unknown index read as All Dmg.
	/// </summary>
	private string GetBlessingStatNames(int b, int i){
		if(b == 1)	return xbya[i][0]+" Dmg";
		if(b == 2)	return xbya[i][1]+" Dmg";
		if(b == 3)	return xbya[i][2]+" Dmg";
		if(b == 4)	return "HP";
		if(b == 5)	return "Defense";
		if(b == 6)	return "Heal per Room";
		return "All Dmg";
	}
	/// <summary>
	/// Stars are clamped to 0-5 and coloured from red to green.
	/// </summary>
	private string Stars(int stars){
		if(stars <= 0)	return tagDarkGrey+"*****"+tagColorClose;
		if(stars == 1)	return "<color=#990d00ff>*"+tagColorClose+tagDarkGrey+"****"+tagColorClose;
		if(stars == 2)	return "<color=#993300ff>**"+tagColorClose+tagDarkGrey+"***"+tagColorClose;
		if(stars == 3)	return "<color=#998000ff>***"+tagColorClose+tagDarkGrey+"**"+tagColorClose;
		if(stars == 4)	return "<color=#669900ff>****"+tagColorClose+tagDarkGrey+"*"+tagColorClose;
		return "<color=#1a9900ff>*****"+tagColorClose;
	}
	//= = = = = = = =
	public void EvaluateInput(int i, int hori, int vert, int button){
		if(atGUI[i] == 32)	return;	//no input with splash screen (boots automatically after a few seconds)
		if(!GC_main.player_active[i] && atGUI[i] != 0 && atGUI[i] != 17){
			if(atGUI[i] != 3 && atGUI[i] != 7){
				return;
			}else if(babo >= 0){
				return;
			}
		}
		if(hori != 0){
			input_selH(i, hori);	//called 'hori' event
		}
		if(vert != 0){
			input_selV(i, vert);	//called 'vert' event
		}
		if(button == 1){
			input_okay(i);	//called 'okay' event
		}else if(button == 2){
			input_back(i);	//called 'back' event
		}else if(button == 3){
			input_start(i);	//called 'start' event
		}
	}
	/// <summary>
	/// Page mode flips pages and wraps at both ends (change -1 on page 0 of 3 gives page 2). Cursor
	/// mode moves along the current row and wraps as well.
	/// </summary>
	public void input_selH(int i, int change, bool playSound){
		if(atGUI[i] == 32 || atGUI[i] == 3)	return;
		if(i < 0 || i >= 4)	return;
		if(modeHori[i] == 1){	//page mode
			int newY = atContent[i].y;
			if(newY < 0)	newY += content[i].Count;
			if(newY >= content[i].Count)	newY %= content[i].Count;
			int newX = atContent[i].x + change;
			if(newX < 0)	newX += content[i][newY].Count;
			if(newX >= content[i][newY].Count)	newX %= content[i][newY].Count;
			// Nothing happens when there is nothing to move to, so no sound plays for a single
			// page.
			if(newX == atContent[i].x)	return;
			ChangeContentPart(i, newX, newY);	//change content page
		}else{
			if(posSelections[i].Count < 1)
				return;
			int newY = atSelection[i].y;
			if(newY < 0)	newY += posSelections[i].Count;
			if(newY >= posSelections[i].Count)	newY %= posSelections[i].Count;
			int newX = atSelection[i].x + change;
			if(newX < 0)	newX += posSelections[i][newY].Count;
			if(newX >= posSelections[i][newY].Count)	newX %= posSelections[i][newY].Count;
			if(newX == atSelection[i].x)	return;
			atSelection[i] = new Point(newX, newY);	//change selection one line
			UpdateDisplayNew(i);	//update display (not fully needed)
		}
		if(playSound)	GC_main.PlaySound(10); //idle sound hori
	}
	public void input_selH(int i, int change){
		input_selH(i, change, true);
	}
	/// <summary>
	/// Vertical moves wrap over rows but clamp the column to the new row's length.
	/// </summary>
	private void input_selV(int i, int change, bool playSound){
		if(atGUI[i] == 32 || atGUI[i] == 3)	return;
		if(i < 0 || i >= 4)	return;
		if(modeVert[i] == 1){	//page mode
			int newY = atContent[i].y+change;
			if(newY < 0)	newY += content[i].Count;
			if(newY >= content[i].Count)	newY %= content[i].Count;
			int newX = atContent[i].x;
			if(newX < 0)	newX += content[i][newY].Count;
			if(newX >= content[i][newY].Count)	newX = content[i][newY].Count-1;
			if(newY == atContent[i].y)	return;	//done, when we are not moving
			ChangeContentPart(i, newX, newY);	//change content page
		}else{	//select mode
			if(posSelections[i].Count < 1)
				return;
			int newY = atSelection[i].y+change;
			if(newY < 0)	newY += posSelections[i].Count;
			if(newY >= posSelections[i].Count)	newY %= posSelections[i].Count;
			int newX = atSelection[i].x;
			if(newX < 0)	newX += posSelections[i][newY].Count;
			if(newX >= posSelections[i][newY].Count)	newX = posSelections[i][newY].Count-1;
			if(newY == atSelection[i].y)	return;	//done, when we are not moving
			atSelection[i] = new Point(newX, newY);	//change selection one line
			UpdateDisplayNew(i);
		}
		if(playSound) GC_main.PlaySound(10); //idle sound vert
	}
	public void input_selV(int i, int change){
		input_selV(i, change, true);
	}
	
	private void showIngame(int i){
		parentGUI.SetActive(false);
		if(GC_main.modePVP)	return;
		if(GC_main.player_active[i]){
			setActiveIngame(i, true);
		}else{
			setActiveIngame(i, false);
		}
	}
	public void ApplyPlayerColor(int i, Color color){
		ingameFrame[i].GetComponent<SpriteRenderer>().color = color;
		ingameClassIcon[i].GetComponent<SpriteRenderer>().color = color;
	}
	/// <summary>
	/// In pvp, the exp bar and the stat text stay hidden and the level lines show name and score.
	/// </summary>
	public void setActiveIngame(int i, bool active){
		if(GC_main.modePVP){
			ingameFrame[i].SetActive(active);
			ingameClassIcon[i].SetActive(active);
			ingameExpBG[i].SetActive(false);
			ingameExpBar[i].SetActive(false);
			changeText(itLevel[i], "???\nScore:");
			ingameText[i].SetActive(false);
			if (ingameText[i].GetComponent<GUI_text_shadow> ()){
				ingameText[i].GetComponent<GUI_text_shadow> ().showShadow (false);
			}
			itValue[i].SetActive(false);
			if (itValue[i].GetComponent<GUI_text_shadow> ()){
				itValue[i].GetComponent<GUI_text_shadow> ().showShadow (false);
			}
			
			itLevel[i].SetActive(active);
			if (itLevel[i].GetComponent<GUI_text_shadow> ()){
				itLevel[i].GetComponent<GUI_text_shadow> ().showShadow (active);
			}
			itLevelValue[i].SetActive(active);
			if (itLevelValue[i].GetComponent<GUI_text_shadow> ()){
				itLevelValue[i].GetComponent<GUI_text_shadow> ().showShadow (active);
			}
			return;
		}
		ingameFrame[i].SetActive(active);
		ingameClassIcon[i].SetActive(active);
		ingameExpBG[i].SetActive(active);
		ingameExpBar[i].SetActive(active);
		changeText(itLevel[i], "level:\nexp:");
		bool backToDefault = active;
		// Stat text is shown only for heroes in game, while the frame and level stay visible.
		if(!GC_main.IsPlayerIngame(i)) backToDefault = false;
		ingameText[i].SetActive(backToDefault);
		if (ingameText[i].GetComponent<GUI_text_shadow> ()){
			ingameText[i].GetComponent<GUI_text_shadow> ().showShadow (backToDefault);
		}
		itValue[i].SetActive(backToDefault);
		if (itValue[i].GetComponent<GUI_text_shadow> ()){
			itValue[i].GetComponent<GUI_text_shadow> ().showShadow (backToDefault);
		}
		
		itLevel[i].SetActive(active);
		if (itLevel[i].GetComponent<GUI_text_shadow> ()){
			itLevel[i].GetComponent<GUI_text_shadow> ().showShadow (active);
		}
		itLevelValue[i].SetActive(active);
		if (itLevelValue[i].GetComponent<GUI_text_shadow> ()){
			itLevelValue[i].GetComponent<GUI_text_shadow> ().showShadow (active);
		}
	}
	public void PlayerRes(int i){
		if(i < 0 || i > ingameClassIcon.Length)	return; //should never happen
		ingameSetClassIcon(i, GC_main.player_heroes[i].GetComponent<obj_player>().classIcon);
		setActiveIngame(i, true);
	}
	/// <summary>
	/// The class icon changes to images[1] and the stat text is hidden until PlayerRes.
	/// </summary>
	public void PlayerDies(int i){
		if(i < 0 || i > ingameClassIcon.Length)	return; //should never happen
		ingameSetClassIcon(i, images[1]);
		bool backToDefault = false;
		ingameText[i].SetActive(backToDefault);
		if (ingameText[i].GetComponent<GUI_text_shadow> ()){
			ingameText[i].GetComponent<GUI_text_shadow> ().showShadow (backToDefault);
		}
		itValue[i].SetActive(backToDefault);
		if (itValue[i].GetComponent<GUI_text_shadow> ()){
			itValue[i].GetComponent<GUI_text_shadow> ().showShadow (backToDefault);
		}
	}
	//Ingame
	public void ingameSetClassIcon(int i, Sprite icon){
		if(i < 0 || i > ingameClassIcon.Length)	return; //should never happen
		ingameClassIcon[i].GetComponent<SpriteRenderer>().sprite = icon;
	}
    public void ingUpdateGold(int i, int gold)	{
		if(i < 0 || i > ingameText.Length)	return; //should never happen
		ingGold[i] = gold;
		ingameUpdateValues(i);
	}
	public void ingUpdateLevelExp(int i, int level, int curEXP, int reqEXP) {
		if(i < 0 || i > ingameText.Length)	return; //should never happen
		if(GC_main.modePVP)	return;
		ingLevel[i] = level;
		// Stored as a percent. For example, 30/120 gives 25.00%.
		ingExp[i] = (float)curEXP/(float)reqEXP*100f;
		ingameUpdateValues(i);
		ingUpdateExpBar(i, curEXP, reqEXP);
	}
	/// <summary>
	/// The bar scale is the share of exp, clamped to 0-1, times the background length. For example,
	/// 30/120 gives 0.25*expBarLen. reqEXP of 0 or less shows a full bar.
	/// </summary>
	private void ingUpdateExpBar(int i, int curEXP, int reqEXP){
		if(i < 0 || i > ingameExpBar.Length)	return;
		float newScaleX = reqEXP <= 0 ? 1f : (float)curEXP/(float)reqEXP;
		if(newScaleX < 0f)			newScaleX = 0f;
		else if(newScaleX > 1f)	newScaleX = 1f;
		
		ingameExpBar[i].transform.localScale = new Vector3((newScaleX)*expBarLen, ingameExpBar[i].transform.localScale.y, ingameExpBar[i].transform.localScale.z); //set new length
	}
	public void ingUpdateToughnessThread(int i, float defR, float offR) {
		if(i < 0 || i > ingameText.Length)	return; //should never happen
		ingToughness[i] = defR;
		ingThread[i] = offR;
		ingameUpdateValues(i);
	}
	private void ingameUpdateValues(int i){
		if(i < 0 || i > ingameText.Length)	return; //should never happen
		if(GC_main.modePVP)	return;
		string toughness = ingToughness[i].ToString("0.00");
		string thread = ingThread[i].ToString("0.00");
		string gold = ingGold[i].ToString();
		string slvl = (ingLevel[i]).ToString();
		string sexp = ingExp[i].ToString("0.00")+"%";

		changeText(itValue[i], thread+"\n"+toughness+"\n"+gold);
		changeText(itLevelValue[i], slvl+"\n"+sexp);
	}
	public void ingUpdatePVP(int i, string name, int score){
		if(i < 0 || i > ingameText.Length)	return; //should never happen
		if(!GC_main.modePVP)	return;
		changeText(itLevel[i], name+"\nScore:");
		changeText(itLevelValue[i], "\n"+Stars(score));
	}
	
	public void botJoinsIngame(int i) {
		changeState(i, -1);	//Bots are waiting here
	}
}
