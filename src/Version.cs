/*
 * Holds the dungeon table and the menu texts, and answers queries about the current dungeon and
 * stage. Each dungeon query first clamps the atDungeon and atDungeonStage values from
 * s2df_main_cam through GetAtDungeon and GetDungeonStage. It then reads the matching DungeonStage
 * and turns its numbers into random rolls: enemy picks, room counts, and abyss and destructible
 * tiers. The menu handlers read the player's selection from the GUI component and switch GUI
 * states. Both components are fetched in Awake, so every getter and handler depends on Awake
 * having run.
 */
using UnityEngine;
using System.Collections.Generic;

public class Version : MonoBehaviour {

	/// <summary>
	/// Rich-text opening tags used to build menu strings; each one needs tagColorClose or
	/// tagSelClose after it.
	/// </summary>
	string tagColorSel = "<color=#888800ff>";
	string tagColorPosSel = "<color=#31466fff>";
	string tagSelClose = "</color>";
	string tagEqu = "<color=#884400ff>";
	string tagVal = "<color=#009900ff>";
	string tagError = "<color=#990000ff>";
	string tagGold = "<color=#f5c856ff>";
	string tagGrey = "<color=#666666ff>";
	string tagDarkGrey = "<color=#444444ff>";
	string tagColorClose = "</color>";
	
	private GUI GC_gui;
	private s2df_main_cam GC_main;
	
	public int indexPVP;
	public int indexHowToPlay = 1;
	public int indexOptions = 2;
	
	public List<string> classNames = new List<string>{"Knight", "Barbarian", "Paladin"};
	public List<string> championNames = new List<string>{"Artus", "Skelord", "Thora", "Da'Babo", "Darius", "Avelane"};
	
	/// <summary>
	/// For each stage, the values are the enemy pool, the boss list, the boss adds, the base room
	/// count, the abyss value and the destructible value, in that order. For each dungeon, the
	/// trailing numbers are level, level step, tileset, floor tileset, light range, light intensity
	/// and theme. The stage's position in its array is its order, and IsLastStage treats the final
	/// entry as the last stage. In Winged Cave, the second stage has an empty adds array, so
	/// GetEnemyList(2) returns nothing there.
	/// </summary>
	public Dungeon[] d = new Dungeon [] {
		/* CRYPT */new Dungeon("The Crypt", "A forgotten crypt\nfull of undeads.", 
							new DungeonStage[] {
							new DungeonStage(new string[] {"Headless0","Ghost0","Spider1"},
											 new string[] {"_Boss_Headless1"},
											 new string[] {"Headless0","Headless0"},
											 9, 3, 3),
							new DungeonStage(new string[] {"Skeleton0","Headless0","Headless1",
																   "Ghost0"},
											 new string[] {"_Boss_Ghost1"},
											 new string[] {"Ghost0","Ghost0"},
											 10,5,5),
							new DungeonStage(new string[] {"Skeleton0","Skeleton1","Headless0","Headless1",
																   "Ghost0","Ghost1","Spider1"},
											 new string[] {"_Boss_Codon0"},
											 new string[] {"Skeleton0","Skeleton0"},
											 20,8,3),
							},
							new Color(155f/256f, 156f/256f, 204f/256f,1), 
							new Color(255f/256f, 235f/256f, 102f/256f,1), 
							new Color(218f/256f, 218f/256f, 255f/256f,1), 
							1, 1, 0,0,40.0f, 1, 3),
		/* WINGED CAVE */new Dungeon("Winged Cave", "Lots of flying\nenemies here.", 
							new DungeonStage[] {
							new DungeonStage(new string[] {"Bat0","Wyrm0","Spider0"},
											 new string[] {"_Boss_Bat1"},
											 new string[] {"Bat0","Bat0","Bat0"},
											 12,5,3),
							new DungeonStage(new string[] {"Bat0","Bat1","Wyrm0",
																   "SpearWyrm0"},
											 new string[] {"_Boss_Wyrm1","_Boss_SpearWyrm1"},
											 new string[] {},
											 16,7,5),
							new DungeonStage(new string[] {"Bat0","Bat1","Wyrm0","SpearWyrm0",
																	"Wyrm1","SpearWyrm1","Spider0"},
											 new string[] {"_Boss_WindEle0"},
											 new string[] {"Spider0","Spider0"},
											 23,10,1),
							},
							new Color(128f/256f, 143f/256f, 122f/256f,1), 
							new Color(255f/256f, 182f/256f, 102f/256f,1), 
							new Color(225f/256f, 216f/256f, 154f/256f,1), 
							4, 1, 2,1,40.0f, 1, 4),
		};
		
	void Awake ()
	{
		GC_gui = Camera.main.GetComponent<GUI>();
		GC_main = Camera.main.GetComponent<s2df_main_cam>();
		
		// Awake resets these every time it runs, so values set in the inspector for the three menu
		// indices never take effect.
		indexPVP = 0;
		indexHowToPlay = 1;
		indexOptions = 2;
	}
	
	public string GetVersionText()
	{
		// gameVersion is counted in hundredths: 123 becomes 1.23, and the "0.00" format turns 100
		// into "1.00".
		float _version = (GC_main.gameVersion/100.0f);
		string _text = _version.ToString("0.00");
		return tagGrey+"Alpha Demo\n\nVersion "+_text+"</color>";
	}
	
	public string GetClassPrefab (int choice)
	{
		string _class = "Heroes/Knight";
		return _class;
	}

	/// <summary>
	/// classID 1 and 2 get their own texts, and any other ID, including 0, falls through to the
	/// last branch. xbya[i] must hold at least three button labels for player i; each label is
	/// placed before a skill name.
	/// </summary>
	public string GetClassDescr(int classID, int i, string[][] xbya)
	{
		string _text = string.Empty;
		
		if (classID == 1)
		{
			_text+=tagDarkGrey+"Powerful fighter\nStrong skills \nSlow attacks";
			_text+="\n\n"+xbya[i][0]+": Shockwave";
			_text+="\nhit ground, high air";
			_text+="\n\n"+xbya[i][1]+": Throw Axe";
			_text+="\nrange, single hit";
			_text+="\n\n"+xbya[i][2]+": Whirlwind";
			_text+="\ncontrol, aoe, endu"+tagColorClose;
		}else if (classID == 2)
		{
			_text+=tagDarkGrey+"Blessed fighter\nRanged magic \nCrowd control";
			_text+="\n\n"+xbya[i][0]+": Force Nova";
			_text+="\nmelee, aoe, endu";
			_text+="\n\n"+xbya[i][1]+": Spirit";
			_text+="\nhigh range, air";
			_text+="\n\n"+xbya[i][2]+": Holy Cross";
			_text+="\nslow, aoe, push"+tagColorClose;
		}else
		{
			// Here only the first line is colored, while the other two branches wrap the whole
			// text in tagDarkGrey.
			_text+=tagGold+"Noble fighter"+tagColorClose+"\nFast attacks \nEasy combos";
			_text+="\n\n"+xbya[i][0]+": Sky Slash";
			_text+="\nmelee, high air";
			_text+="\n\n"+xbya[i][1]+": Sword Blast";
			_text+="\nshort range, push";
			_text+="\n\n"+xbya[i][2]+": Shield Dash";
			_text+="\nfast move, invi";
		}
		return _text;
	}
	
	public string GetChampionPrefab (int choice)
	{
		string _class = "Champions/0_Artus";
		return _class;
	}
	
	public List<List<string>> GetContentChooseMode(int i)
	{
		List<List<string>> _content = new List<List<string>>();
	
		List<string> _content_pan1 = new List<string>();
		
		string _text__;
		// The leading newlines push the heading and the entries down inside the panel.
		_text__ = "\n\n\n\n"+
				  "\n\n"+
				  "\n"+
				  "\n"+
				  "\n"+
				  "\n"+
				  "\n"+
				  "\n"+
				  "\n"+
				  "\n"+
				  "\n"+
				  "- Main Menu -"+
				  "\n\n"+
				  
				  "What do you\nwant to do?"+
				  
				  "\n\n";
		// Play Versus lacks the double brackets that the other three entries carry and is drawn in
		// dark grey.
		_text__+=
				  "[ [[Play Adventure]] ]\n"+
				  tagDarkGrey+"Play Versus"+tagColorClose+"\n\n"+
				  
				  "[ [[How to play]] ]\n"+
				  "[ [[Options]] ]\n";
		
		
		_content_pan1.Add(_text__);
		_content.Add(_content_pan1);
		
		return _content;
	}
	
	public void EvCreateHero(int i)
	{
		int choicePos = GC_gui.GetSelNum(i);

		// Position 0 accepts the class only when the column value atContent[i].x is 0; any other
		// class shows the demo error and leaves the state unchanged.
		if (choicePos == 0)
		{
			int content1 = GC_gui.atContent[i].x;
			
			if (content1 != 0)
			{
				GC_gui.ShowError(i, "This class is not \npart of the demo...");
				return;
			}	
			
			// storeNumbers[i] is cleared to exactly [class, 0] before switching to state 10, so no
			// earlier values remain.
			GC_gui.storeNumbers[i].Clear();
			GC_gui.storeNumbers[i].Add(content1);
			GC_gui.storeNumbers[i].Add(0);
			
			GC_gui.changeState(i, 10);
		}else
		{
			GC_gui.input_back(i);
		}
	}
	
	public void EvChooseMode(int i)
	{
		int choicePos = GC_gui.GetSelNum(i);

		// Position 0 moves all four player slots at once. The other choices act only when called
		// for slot babo, and do nothing for other players.
		if (choicePos == 0)
		{
			// Slot babo goes to state 9 and the other three slots go to state 0.
			for (int j = 0; j < 4; j+=1)
			{
				if (j==GC_gui.babo)
				{
					GC_gui.changeState(j, 9);
				}else
				{
					GC_gui.changeState(j, 0);
				}		
			}
		}else
		if (choicePos == indexHowToPlay)
		{
			if (i==GC_gui.babo)
			{
				GC_gui.changeState(i, 33);
			}
		}else
		if (choicePos == indexOptions)
		{
			if (i==GC_gui.babo)
			{
				GC_gui.changeState(i, 19);
			}
		}else
		{
			if (i==GC_gui.babo)
			{
				GC_gui.QuitGame(i);
			}
		}
	}

	public string[] GetEnemyList (int mode)
	{
		int adungeon_ = GetAtDungeon();
		int adungeonstage_ = GetDungeonStage(adungeon_);
		
		// Modes 1 and 2 return the array stored in the stage itself, so a caller that changes its
		// items changes the table.
		if (mode == 1)
		{
			return d[adungeon_].stages[adungeonstage_].bosses;
		}else
		if (mode == 2)
		{
			return d[adungeon_].stages[adungeonstage_].bossAds;
		}else
		{
			string[] _list__ = d[adungeon_].stages[adungeonstage_].enemies;
			
			int _amo_ = 2;
			// Pools of two or fewer are returned whole, and that is also the stored array.
			if (_list__.Length <= _amo_) {return _list__;}
			
			string[] _picked = new string[_amo_];
			int index = Random.Range(0, _list__.Length);
			_picked[0] = _list__[index];
			// Adding an offset of 1 to Length-1 modulo Length always gives a different index: with
			// Length 3, index 2 and offset 2, (2+2)%3 = 1. Duplicate names in a pool can still
			// repeat.
			_picked[1] = _list__[(index+Random.Range(1, _list__.Length)) % _list__.Length];
			return _picked;
		}	
	}
	
	public Color[] GetColorset ()
	{
		int adungeon_ = GetAtDungeon();
		
		// The order is floor, wall, light.
		return new Color[3] {d[adungeon_].floorColor, 
							 d[adungeon_].wallColor, 
							 d[adungeon_].lightColor};
	}
	
	public int GetRoomCount ()
	{
		int adungeon_ = GetAtDungeon();
		int adungeonstage_ = GetDungeonStage(adungeon_);
		
		int _count = d[adungeon_].stages[adungeonstage_].roomCount;
		
		// The integer Random.Range excludes its maximum, so 0..2 is subtracted or added. With
		// roomCount 10, _low is round(8..10) minus 0..2, which is 6..10, and _hig is round(10..12)
		// plus 0..2, which is 10..14.
		int _low = (int)Mathf.Round((float)_count*Random.Range(0.8f,1.0f)) - Random.Range(0,3);
		int _hig = (int)Mathf.Round((float)_count*Random.Range(1.0f,1.2f)) + Random.Range(0,3);
		// Both bounds are floored at 9 rooms. _low never exceeds _hig before this, and the floor
		// keeps that true, so the range below is never empty; the +1 makes _hig reachable.
		if (_low < 9){_low = 9;}
		if (_hig < 9){_hig = 9;}
		_count = Random.Range(_low, _hig+1);
		return _count;
	}
	
	public bool IsLastStage ()
	{
		int adungeon_ = GetAtDungeon();
		int adungeonstage_ = GetDungeonStage(adungeon_);
		
		int _count = d[adungeon_].stages.Length;
		// An out-of-range stage is clamped to 0, so it counts as last only in a dungeon with a
		// single stage.
		if (adungeonstage_ >= _count-1) {return true;}
		return false;
	}
	
	public int[] GetAbyssArray ()
	{
		int adungeon_ = GetAtDungeon();
		int adungeonstage_ = GetDungeonStage(adungeon_);
		
		// The result is [level, enhanced level, max level]. Values outside 1..10 leave all three
		// at 0.
		int _chance = d[adungeon_].stages[adungeonstage_].abyssValue;
		
		int _lev_abyss = 0;
		int _lev_abyss_enh = 0;
		int _lev_abyss_max = 0;
		
		if (_chance == 1)
		{
			// The maximum is exclusive, so value 1 gives a level of 0 or 1, and value 6 gives 1 to
			// 5.
			_lev_abyss = Random.Range(0,2);
			_lev_abyss_enh = 3;
			_lev_abyss_max = 5;
		}else
		if (_chance == 2)
		{
			_lev_abyss = Random.Range(0,3);
			_lev_abyss_enh = 3;
			_lev_abyss_max = 6;
		}else
		if (_chance == 3)
		{
			_lev_abyss = Random.Range(0,4);
			_lev_abyss_enh = 4;
			_lev_abyss_max = 7;
		}else
		if (_chance == 4)
		{
			_lev_abyss = Random.Range(0,5);
			_lev_abyss_enh = 4;
			_lev_abyss_max = 8;
		}else
		if (_chance == 5)
		{
			_lev_abyss = Random.Range(0,6);
			_lev_abyss_enh = 5;
			_lev_abyss_max = 9;
		}else
		if (_chance == 6)
		{
			_lev_abyss = Random.Range(1,6);
			_lev_abyss_enh = 6;
			_lev_abyss_max = 9;
		}else
		if (_chance == 7)
		{
			_lev_abyss = Random.Range(2,6);
			_lev_abyss_enh = 7;
			_lev_abyss_max = 9;
		}else
		if (_chance == 8)
		{
			_lev_abyss = Random.Range(3,7);
			_lev_abyss_enh = 7;
			_lev_abyss_max = 9;
		}else
		if (_chance == 9)
		{
			_lev_abyss = Random.Range(4,7);
			_lev_abyss_enh = 7;
			_lev_abyss_max = 9;
		}else
		if (_chance == 10)
		{
			_lev_abyss = Random.Range(5,8);
			_lev_abyss_enh = 7;
			_lev_abyss_max = 9;
		}
		
		return new int[3] {_lev_abyss,_lev_abyss_enh,_lev_abyss_max};
	}

	public int[] GetDestrArray ()
	{
		int adungeon_ = GetAtDungeon();
		int adungeonstage_ = GetDungeonStage(adungeon_);
		
		// The result is [main level, then three running boundaries]. For example, value 3 gives
		// 100-3-12-40 = 45 and returns [0, 45, 85, 97], while value 0 gives [0, 90, 100, 100].
		int _chance_value = d[adungeon_].stages[adungeonstage_].destrValue;
		
		int _lev_main = 0;
		int _lev_A = 10;
		int _lev_A_chance = 0;
		int _lev_B_ = 0;
		int _lev_B_C_chance = 0;
		
		if (_chance_value == 1)
		{
			_lev_A = 20;
			_lev_A_chance = 5;
			_lev_B_C_chance = 0;
		}else
		if (_chance_value == 2)
		{
			_lev_A = 30;
			_lev_A_chance = 8;
			_lev_B_C_chance = 2;
		}else
		if (_chance_value == 3)
		{
			_lev_A = 40;
			_lev_A_chance = 12;
			_lev_B_C_chance = 3;
		}else
		if (_chance_value == 4)
		{
			_lev_A = 50;
			_lev_A_chance = 16;
			_lev_B_C_chance = 4;
		}else
		if (_chance_value >= 5)
		{
			_lev_A = 60;
			_lev_A_chance = 20;
			_lev_B_C_chance = 5;
		}
		// This chain is separate from the one above, so values 6 to 10 keep the 60/20/5 tier and
		// also set a main level.
		if (_chance_value == 6)
		{
			_lev_main = 2;
		} else
		if (_chance_value == 7)
		{
			_lev_main = 4;
		}else
		if (_chance_value == 8)
		{
			_lev_main = 6;
		}else
		if (_chance_value == 9)
		{
			_lev_main = 8;
		}else
		if (_chance_value == 10)
		{
			_lev_main = 10;
		}
		int _pre_nothing = 100-_lev_B_C_chance-_lev_A_chance-_lev_A;
		
		// With the shown tiers the smallest result is 15, so this floor of 5 matters only if the
		// numbers above are raised.
		if (_pre_nothing < 5)
		{
			_pre_nothing = 5;
		}

		return new int[4] {_lev_main,_pre_nothing,_pre_nothing+_lev_A,_pre_nothing+_lev_A+_lev_A_chance};
	}
	
	public int GetAtDungeon()
	{
		int _val = GC_main.atDungeon;
		// A bad index quietly falls back to the first dungeon rather than throwing.
		if (_val < 0 || _val >= d.Length) {_val = 0;}
		return _val;
	}
	public int GetDungeonStage (int ad)
	{
		int _val = GC_main.atDungeonStage;
		// ad must be a valid dungeon index; the callers pass the result of GetAtDungeon.
		if (_val < 0 || _val >= d[ad].stages.Length) {_val = 0;}
		return _val;
	}
}

public class DungeonStage
{
	public string[] enemies;
	public string[] bosses;
	public string[] bossAds;
	public int roomCount;
	public int abyssValue;
	public int destrValue;
	
	public DungeonStage (string[] es, string[] bs, string[] bads, int r, int a, int d)
	{
		enemies = es;
		bosses = bs;
		bossAds = bads;
		roomCount = r;
		abyssValue = a;
		destrValue = d;
	}
}

public class Dungeon
{
	public string dungeonName;
	public string dungeonDescr;
	public DungeonStage[] stages;
	
	public Color floorColor;
	public Color wallColor;
	public Color lightColor;
	
	public int dungeonLevel;
	public int dungeonLevelStep;
	public int tileset;
	public int tilesetFloor;
	public float lightRange;
	public float lightIntensity;
	public int themeDungeon;

	public Dungeon (string dn, string dd, DungeonStage[] s, 
					Color fc, Color wc, Color lc,
					int dl, int dls, int t, int ft, float lr, float li, int theme)
	{
		dungeonName = dn;
		dungeonDescr = dd;
		stages = s;
		
		floorColor = fc;
		wallColor = wc;
		lightColor = lc;
		
		dungeonLevel = dl;
		dungeonLevelStep = dls;
		tileset = t;
		tilesetFloor = ft;
		lightRange = lr;
		lightIntensity = li;
		themeDungeon = theme;
	}
}
