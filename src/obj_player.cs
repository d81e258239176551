/*
 * Holds one player character's progression and turns it into combat stats: level and experience,
 * gold, equipped items, a per-type inventory, stat points spent in levelUpgrades, the passives
 * those points unlock, and angel and devil blessings. Equipping, upgrading, levelling and
 * blessings all end in playerUpdateStats. It rebuilds every stat field from zero, writes attack
 * and skill damage into the sibling obj_unit, pushes max HP to it and sends offense and defense
 * ratings to the GUI. Changes that must persist then call SavePlayer on the main camera component.
 * Bot-controlled players get random level and gear and spend their points automatically.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class obj_player : MonoBehaviour {

	public int PLAYER_number;

	//character stats
	public int classID;
	public bool isChampion;
	public int champID = -1;
	public Sprite classIcon;
	public Sprite weaponIcon;
	
	//final stats
	public float statAD_perc;
	public float statSD_perc;
	public float statDEF_perc;
	public float statHP_perc;
	public float statLAK_perc;

	/// <summary>
	/// Flat bonuses and per-skill statCR values for the three skills (named 4, O and 3 as in the
	/// input methods). The _perc fields enter formulas as (100 + perc) / 100. playerUpdateStats
	/// zeroes all of them and rebuilds them on every call.
	/// </summary>
	public float statSD4;
	public float statSDO;
	public float statSD3;
	public float statCR;
	public float statCR4;
	public float statCRO;
	public float statCR3;
	public float statSD4_perc;
	public float statSDO_perc;
	public float statSD3_perc;
	public float statCC;
	public float statAS;
	public float statDEF;
	public float statHP;
	public float statLAK;
	public float statGC;
	public float statMS;

	//upgrade using potions
	public int[] levelUpgrades = new int[] {0,0,0,0,0};
	public int[] blessingAngel = new int[] {0,0,0,0,0,0,0}; //0 AD, 1 skill damage, 2 offhand damage, 3 speciallhand damage, 4 health, 5 def, 6 lifesteal
	/// <summary>
	/// Uses the same seven stat indices as blessingAngel. Both arrays together count against the
	/// per-dungeon blessing limit, and RemoveDemonBlessings clears only this one.
	/// </summary>
	public int[] blessingDevil = new int[] {0,0,0,0,0,0,0};


	//regular and random stats
	public int invSlots = 8;
	public string heroName = string.Empty;
	/// <summary>
	/// Experience needed for the next level; playerSetLevel recomputes it from GSF.lvlSteps and
	/// GSF.lvlExp.
	/// </summary>
	public int reqEXP = 250;
	public int curEXP = 0;
	public int gold;
	public int lastAdventureDungeon;

	[HideInInspector]
	public bool isLoaded;
	/// <summary>
	/// One equipped item per slot, indexed by item type. ClearInventory creates one inventory list
	/// per entry here, so both have the same length.
	/// </summary>
	public Item[] eq_items = new Item[5];
	/// <summary>
	/// One list per item type. An item's type picks its list, and the sizes of all lists together
	/// are compared with invSlots.
	/// </summary>
	public List<List<Item>> inventory = new List<List<Item>>();
	/// <summary>
	/// Rebuilt by CheckForPassives on every stat update. Holds passive ids taken from
	/// GSF.passivesPerStat, which PassivesAddBonus interprets.
	/// </summary>
	public List<int> passives = new List<int>();
	[HideInInspector]
	public int guiSlotPVP; //visual representation of this character in PVP
	public List<float> bestDungeonTime = new List<float>();
	public List<int> bestDungeonHit = new List<int>();
	[HideInInspector]
	public bool isHardcore;
	[HideInInspector]
	public int numDeaths;

	//Angel/Devil Blessings
	public int nextBlessingChoice = -1;



	//normal stuff
	private bool ini_done;
	/// <summary>
	/// Sibling and camera components cached in Awake; the methods below rely on them.
	/// </summary>
	obj GC_obj;
	obj_unit GC_unit;
	s2df_main_cam GC_main;
	GUI GC_gui;




	/// <summary>
	/// Awake caches the components and builds the empty inventory lists, so both exist before
	/// Start_custom or any inventory call.
	/// </summary>
	void Awake(){
		GC_main = Camera.main.GetComponent<s2df_main_cam>();
		GC_gui = Camera.main.GetComponent<GUI>();
		GC_obj = GetComponent<obj>();
		GC_unit = GetComponent<obj_unit>();
		
		ClearInventory();
	}//awake
	
	
	public void Start_custom () {
		// Guards against a second initialisation, so level and items are not reset again.
		if (ini_done){
			return;
		}

		//set layer
		SetForceLayer();
		
		// Champions skip level, items and stats. playerUpdateStats and the level methods also
		// return early for them.
		if (isChampion){
			ini_done = true;
			return;
		}
		
		// A character not marked as loaded starts at level 1, with a default item in every slot
		// created with type argument -1 and the character's class.
		if (!isLoaded){
			playerSetLevel(1);
			
			for (int i = 0; i < eq_items.Length; i++){
				eq_items[i] = items.createItem(-1 , 1 , 1 , classID);
			}
		}
		
		// Stats are rebuilt for loaded characters too. Adding 0 gold clamps the stored amount and
		// pushes it to the GUI.
		playerUpdateStats();
		player_add_gold(0);
		
		ini_done = true;
		
		// Bots are set up after ini_done is set, and BotIni replaces the level and items chosen
		// above.
		if (GSF.isBot(gameObject)){
			BotIni();
		}
	}//start

	
	public void PlayerEquipItem(Item it){
		if (it.type < 0 || it.type >= eq_items.Length){
			return;
		}
		
		// The item leaving the slot goes into the inventory list of its own type, with no
		// free-slot check. PlayerAddInventoryItem ignores it if that type is out of range.
		PlayerAddInventoryItem(eq_items[it.type]);
		
		eq_items[it.type] = it;
		
		playerUpdateStats();
	}//playerEquipItem
	
	public void PlayerUnequipItemType(int iType){
		if (iType < 0 || iType >= eq_items.Length){
			return;
		}
		
		PlayerAddInventoryItem(eq_items[iType]);
		
		// An emptied slot gets a fresh default item rather than null.
		eq_items[iType] = items.createItem(-1 , 1 , 1 , classID);
		
		playerUpdateStats();
	}//playerUnequipItemType
	
	public int InventorySlotsFree(){
		// Can go negative, because equip and unequip add items without checking space.
		int iSlotsUsed = InventorySlotsUsed();
		return invSlots - iSlotsUsed;
	}//InventorySlotsFree
	
	public int InventorySlotsUsed(){
		// Rebuilds the lists first if the outer list is empty or its first entry is null.
		CheckInventory();
		
		int result = 0;
		
		for (int i = 0; i < inventory.Count; i++){
			if (inventory[i] == null || inventory[i].Count <= 0){
				continue;
			}
			
			result += inventory[i].Count;
		}//i
		
		return result;
	}//InventorySlotsUsed
	
	public int GetStatPointsFree(){
		// One stat point per level: free points are the level minus all points already spent. For
		// example, level 12 with 10 spent leaves 2.
		int iPickUps = 0;

		for (int i = 0; i < levelUpgrades.Length; i++){
			iPickUps += levelUpgrades[i];
		}
		
		return GC_unit.unit_level - iPickUps;
	}//GetStatPointsFree

	public bool IncreaseLevelStats(int statUpgrade){
		if (statUpgrade < 0 || statUpgrade >= levelUpgrades.Length){
			return false;
		}
		
		// No check against free points is made here; BotChooseStatPoints limits its own count.
		levelUpgrades[statUpgrade]++;
		
		playerUpdateStats();
		GC_main.SavePlayer(PLAYER_number);
		
		return true;
	}//IncreaseLevelStat
	
	public void PlayerAddInventoryItem(Item it){
		if (it.type < 0 || it.type >= inventory.Count){
			return;
		}
		
		inventory[it.type].Add(it);
	}//playerAddInventoryItem
	
	public void PlayerInventoryRemoveItem(Item it){
		if (it.type < 0 || it.type >= inventory.Count){
			return;		
		}
		
		if (inventory[it.type].Contains(it)){
			inventory[it.type].Remove(it);
		}
	}//PlayerInventoryRemoveItem
	
	public bool ItemTypeOkay(int iType){
		if (iType < 0 || iType >= eq_items.Length || iType >= inventory.Count){
			return false;
		}
		
		return true;
	}//ItemTypeOkay

	/// <summary>
	/// The price rises linearly with each slot above the default 8. With invSlots 10 it is
	/// invUpgrade + 2 * invUpgradeStep.
	/// </summary>
	public int GetInvUpgradeCosts(){
		int iDefaultSlots = 8;
		
		return items.invUpgrade + (invSlots - iDefaultSlots) * items.invUpgradeStep;
	}//GetInvUpgradeCosts
	
	public bool TryUpgradeInv(){
		// No purchase is possible at or beyond the hard cap.
		if (invSlots >= items.invHardCap){
			return false;
		}

		int iCosts = GetInvUpgradeCosts();
		
		if (gold < iCosts){
			return false;
		}
		
		player_add_gold(-iCosts);
		
		invSlots++;
		GC_main.SavePlayer(PLAYER_number);
		
		return true;
	}//TryUpgradeInv

	public bool TryUpgradeEquip(int type){
		if (type < 0 || type >= eq_items.Length){
			return false;
		}
		
		Item it = eq_items[type];
		
		// The price comes from the item itself. The upgrade fails without spending gold when gold
		// is short or durability is already 0.
		int iCosts = items.GoldUpgradeCosts(it);
		
		if (gold < iCosts){
			return false;
		}
		
		if (it.durability <= 0){
			return false;			
		}
		
		//take gold away
		player_add_gold(-iCosts);
		
		//increase item values
		it.quality++;
		it.upgradeCount++;
		
		//reduce durability until repaired
		it.durability--;
		
		//add value multis
		int iMaxCount = it.valueMulti.Count;
		// The budget 0.02 * statsNormal is split evenly over the item's multipliers. With
		// statsNormal 5 and 2 multipliers, each multiplier rises by 0.05.
		float k = 0.02f * ((float) items.statsNormal / (float) iMaxCount);
		
		if (iMaxCount > 0){
			for (int i = 0; i < iMaxCount; i++){
				it.valueMulti[i] += k;
			}
		}

		// Stats are rebuilt so the higher quality and multipliers take effect, then the character
		// is saved.
		playerUpdateStats();
		GC_main.SavePlayer(PLAYER_number);

		return true;
	}//tryUpgradeEquip
	
	public void CheckInventory(){
		// An empty outer list or a null first list counts as uninitialised, and rebuilding then
		// discards any items held.
		if (inventory.Count <= 0 || inventory[0] == null){
			ClearInventory();
		}
	}//CheckInventory
	
	public void ClearInventory(){
		// Creates one list per equipment slot; items already in the inventory are lost.
		inventory.Clear();
		
		for (int i = 0; i < eq_items.Length; i++){
			inventory.Add(new List<Item>());
		}
	}//ClearInventory
	
	
	
	//stats...
	
	public void playerUpdateStats(){
		// Order matters here. Passives are worked out first and every accumulator is zeroed. Then
		// level base values, passives, item stats, spent stat points and blessings are added, caps
		// are applied, and max HP and ratings are pushed out. Every step uses +=, so skipping
		// resetStats would stack bonuses on each call.
		if (isChampion){
			return;
		}

		CheckForPassives();
		
		resetStats();
		
		// The level is clamped to 1..GSF.maxLvl for these formulas only; unit_level itself is
		// unchanged.
		int iLevel = GC_unit.unit_level;
		
		if (iLevel < 1){
			iLevel = 1;
		}

		if (iLevel > GSF.maxLvl){
			iLevel = GSF.maxLvl;
		}
		
		// Base attack and HP grow linearly from level 1. At level 5, attack is l1AD + 4 * upAD.
		GC_unit.statAD = GSF.l1AD + (GSF.upAD * (iLevel -1));
		statHP = GSF.l1HP + (GSF.upHP * (iLevel -1));

		// Passives need the level because several of their flat bonuses scale with it.
		PassivesAddBonus(iLevel);
		
		for (int i = 0; i < eq_items.Length; i++){
			if (eq_items[i] == null){
				continue;
			}
			
			//add eq_items stats
			Item it = eq_items[i];
			
			// Only value/multiplier pairs present in both lists count, and that pair count is
			// passed on as numStats.
			int iMaxStats = Mathf.Min(it.values.Count , it.valueMulti.Count);
			
			if (iMaxStats <= 0){
				continue;
			}
			
			for (int j = 0; j < iMaxStats; j++){
				StatAddItemBonus(it.values[j] , it.valueMulti[j], it.quality , iMaxStats);
			}
		}
		
		
		//new stats
		float[] fNewStats = new float[] {0,0,0,0,0,0,0};

		for (int i = 0; i < levelUpgrades.Length; i++){
			if (levelUpgrades[i] <= 0){
				continue;
			}
			
			// Each category with spent points adds a per-point amount to every stat slot listed
			// for it. For example, 3 points in a category listing slots 0 and 4 add 3 *
			// levelStatsSingle[0] to attack and 3 * levelStatsSingle[4] to HP.
			int[] iCurStats = GSF.levelStatsSelection[i];
			
			if (iCurStats.Length <= 0){
				continue;
			}
			
			for (int j = 0; j < iCurStats.Length; j++){
				fNewStats[iCurStats[j]] += GSF.levelStatsSingle[iCurStats[j]] * levelUpgrades[i];
			}
		}//
		
		for (int i = 0; i < fNewStats.Length; i++){
			float fTmpStat = fNewStats[i];

			//add ANGEL/DEVIL Blessings
			fTmpStat += blessingAngel[i] * GSF.blessingAngelStep[i];
			fTmpStat += blessingDevil[i] * GSF.blessingDevilStep[i];
			
			if (i == 0){
				GC_unit.statAD += fTmpStat;
			}else
			if (i == 1){
				statSD4 += fTmpStat;
			}else
			if (i == 2){
				statSDO += fTmpStat;
			}else
			if (i == 3){
				statSD3 += fTmpStat;
			}else			
			if (i == 4){
				statHP += fTmpStat;
			}else
			if (i == 5){
				statDEF += fTmpStat;
			}else
			if (i == 6){
				statLAK += fTmpStat;
			}
		}//i

		// Caps run after all sources are summed, so the limit applies to the total.
		CapStatBonusCalcSingleCD();
		
		// HP must be final before the ratings, because GetDefRating reads max_HP from the unit.
		updateUnitHP();
		playerUpdateIngameToughness();
	}//update Stats
	
	void resetStats(){
		if (isChampion){
			return;
		}
		
		// statAD and statSD live on obj_unit, so they are zeroed there.
		GC_unit.statAD = 0;
		statAD_perc = 0;
		
		GC_unit.statSD = 0;
		statSD_perc = 0;
		statDEF_perc = 0;
		statHP_perc = 0;
		statLAK_perc = 0;
		
		statSD4 = 0;	statSDO = 0;	statSD3 = 0;
		statCR = 0;		statCR4 = 0;	statCRO = 0;	statCR3 = 0;
		statSD4_perc = 0; statSDO_perc = 0; statSD3_perc = 0;

		statCC = 0;		statAS = 0; 	statDEF = 0;	statHP = 0;	statLAK = 0;	
		statGC = 0;		statMS = 0;
	}//reset Stats
	
	void CheckForPassives(){
		passives.Clear();
		
		int iPassiveLvlStep = GSF.passiveLevelStep;
		
		// Each full passiveLevelStep of points in one of the five categories unlocks the next of
		// its eight passives. With a step of 10, 25 points give 25 / 10 = 2 (integer division),
		// adding passivesPerStat[i][0] and [i][1].
		for (int i = 0; i < 5; i++){
			for (int j = 0; j < 8; j++){
				if (levelUpgrades[i] / iPassiveLvlStep >= (j+1)){
					passives.Add(GSF.passivesPerStat[i][j]);
				}
			}
		}

	}//CheckForPassives

	void PassivesAddBonus(int v_level){
		if (passives.Count <= 0){
			return;
		}

		// Flat passive bonuses scale with the clamped level; passive 16 at level 10 adds 80 HP.
		// Percent passives add a constant.
		float f_level = v_level;

		for (int i = 0; i < passives.Count; i++){
			//	0 dmg flat
			if (passives[i] == 0){
				GC_unit.statAD += 0.55f * f_level;
			}
			//	1 dmg all +5%
			else if (passives[i] == 1){
				statAD_perc += 5;
			}
			//	2 skill4 dmg flat	3 skillO dmg flat
			else if (passives[i] == 2){
				statSD4 += 2.2f * f_level;
			}
			else if (passives[i] == 3){
				statSDO += 2.2f * f_level;
			}
			//	4 skill3 dmg flat	5 skill4 dmg +10%
			else if (passives[i] == 4){
				statSD3 += 2.2f * f_level;
			}
			else if (passives[i] == 5){
				statSD4_perc += 10;
			}
			//	6 skillO dmg +10%	7 skill3 dmg +10%
			else if (passives[i] == 6){
				statSDO_perc += 10;
			}
			else if (passives[i] == 7){
				statSD3_perc += 10;
			}
			//	8 skill charge	9 skillO charge 	10 skill3 charge
			else if (passives[i] == 8){
				// Ids 8 to 10 switch on charging for skill 0, 1 or 2 on the unit instead of adding
				// a number.
				GC_unit.EnableCharge(0);
			}
			else if (passives[i] == 9){
				GC_unit.EnableCharge(1);
			}
			else if (passives[i] == 10){
				GC_unit.EnableCharge(2);
			}
			//	11 crt
			else if (passives[i] == 11){
				statCR += 5;
			}
			//	12 cdmg
			else if (passives[i] == 12){
				statCC += 5;
			}
			//	13 atk spd
			else if (passives[i] == 13){
				statAS += 5;
			}
			//	14 def flat
			else if (passives[i] == 14){
				statDEF += 4 * f_level;
			}
			//	15 def +5%
			else if (passives[i] == 15){
				statDEF_perc += 5;
			}
			//	16 HP flat
			else if (passives[i] == 16){
				statHP += 8 * f_level;
			}
			//	17 HP +5%
			else if (passives[i] == 17){
				statHP_perc += 5;
			}
			//	18 lifesteal flat
			else if (passives[i] == 18){
				statLAK += 2 * f_level;
			}
			//	19 lifesteal +5%
			else if (passives[i] == 19){
				statLAK_perc += 5;
			}
			//	20 gold chance
			else if (passives[i] == 20){
				statGC += 5;
			}
			//	21 move spd
			else if (passives[i] == 21){
				statMS += 5;
			}
			//	22 skill4 cdmg	23 skillO cdmg	24 skill3 cdmg
			else if (passives[i] == 22){
				statCR4 += 10;
			}
			else if (passives[i] == 23){
				statCRO += 10;
			}
			else if (passives[i] == 24){
				statCR3 += 10;
			}
		}//i
	}//PassivesAddBonus
	
	void StatAddItemBonus(int value , float valueMulti , int quality , int numStats){
		if (isChampion){
			return;
		}
		
		// The bonus is computed once from the raw value id. Ids 11 to 13 ignore it and recurse
		// with two other ids, each of which computes its own bonus.
		float bonus = items.GetItemSingleBonus(value , valueMulti , quality , numStats);
		
		
		if (value == 0){
			GC_unit.statAD += bonus;
		}else
		if (value == 1){
			statAD_perc += bonus;
		}else
		if (value == 2){
			GC_unit.statSD += bonus;
		}else
		if (value == 3){
			statSD_perc += bonus;
		}else
		if (value == 4){
			statSD4 += bonus;
		}else
		if (value == 5){
			statSD3 += bonus;
		}else
		if (value == 6){
			statSDO += bonus;
		}else
		if (value == 7){
			statCR += bonus;
		}else
		if (value == 8){
			statCR4 += bonus;
		}else
		if (value == 9){
			statCR3 += bonus;
		}else
		if (value == 10){
			statCRO += bonus;
		}else
		if (value == 11){
			// Id 11 grants both the skill-4 flat damage (4) and statCR4 (8). Ids 12 and 13 do the
			// same for skill 3 (5 and 9) and skill O (6 and 10).
			StatAddItemBonus(4, valueMulti , quality , numStats);
			StatAddItemBonus(8, valueMulti , quality , numStats);
		}else
		if (value == 12){
			StatAddItemBonus(5, valueMulti , quality , numStats);
			StatAddItemBonus(9, valueMulti , quality , numStats);
		}else
		if (value == 13){
			StatAddItemBonus(6, valueMulti , quality , numStats);
			StatAddItemBonus(10, valueMulti , quality , numStats);
		}else
		if (value == 14){
			statCC += bonus;
		}else
		if (value == 15){
			statAS += bonus;
		}else
		if (value == 16){
			statDEF += bonus;
		}else
		if (value == 17){
			statDEF_perc += bonus;
		}else
		if (value == 18){
			statHP += bonus;
		}else
		if (value == 19){
			statHP_perc += bonus;
		}else
		if (value == 20){
			statLAK += bonus;
		}else
		if (value == 21){
			statLAK_perc += bonus;
		}else
		if (value == 22){
			statGC += bonus;
		}else
		if (value == 23){
			statMS += bonus;
		}
	}//StatAddItemBonus
	
	void CapStatBonusCalcSingleCD(){
		if (isChampion){
			return;
		}
		

		//cap cdmg
		if (statCR > items.capCD){
			statCR = items.capCD;
		}
		
		statCR4 += statCR;
		
		if (statCR4 > items.capCD){
			statCR4 = items.capCD;
		}
		
		statCR3 += statCR;
		
		if (statCR3 > items.capCD){
			statCR3 = items.capCD;
		}
		
		statCRO += statCR;
		
		if (statCRO > items.capCD){
			statCRO = items.capCD;
		}


		//cap cc
		if (statCC > items.capCC){
			statCC = items.capCC;
		}

		//cap AS
		if (statAS > items.capAS){
			statAS = items.capAS;
		}

		//cap GC
		if (statGC > items.capGC){
			statGC = items.capGC;
		}

		//cap MS
		if (statMS > items.capMS){
			statMS = items.capMS;
		}
	}//CapStatBonusCalcSingleCD
	
	void updateUnitHP(){
		// Flat HP is scaled by the percent bonus: 400 HP with +25 gives 500.
		float new_max_HP = statHP * (100 + statHP_perc)/100;
		GC_unit.updateFlatMaxHP(new_max_HP);
	}//updateUnitHP

	
	public void playerSetLevel(int lvl){
		if (isChampion){
			return;
		}

		int iLevel = lvl;
		
		if (iLevel < 1){
			iLevel = 1;
		}

		if (iLevel > GSF.maxLvl){
			iLevel = GSF.maxLvl;
		}
		
		GC_unit.unit_level = iLevel;
		// Experience beyond the old requirement carries over: 300 of 250 leaves 50. Anything at or
		// below the requirement becomes 0.
		curEXP = (curEXP - reqEXP) > 0 ? curEXP - reqEXP : 0;
		reqEXP = -1;
		
		// Picks the first bracket whose level bound is at least the new level. Levels past the
		// last bound fall back to the last requirement.
		for (int i = 0; i < GSF.lvlSteps.Length; i++){
			if (iLevel <= GSF.lvlSteps[i]){
				reqEXP = GSF.lvlExp[i];
				break;
			}
		}
		
		if (reqEXP < 0){
			reqEXP = GSF.lvlExp[ GSF.lvlExp.Length - 1 ];
		}
		
		// Carry-over is capped one point short of the requirement, so a single gain never gives
		// more than one level.
		if (curEXP >= reqEXP){
			curEXP = reqEXP -1;
		}

		// Bots spend newly gained points right away, before stats are rebuilt below.
		if (GSF.isBot(gameObject)){
			BotChooseStatPoints();
		}
		
		playerUpdateStats();
		GC_gui.ingUpdateLevelExp(PLAYER_number , GC_unit.unit_level , curEXP , reqEXP);
	}//playerSetLevel()
	
	public void playerAddBossExp(){
		calcAddRoomExp(GSF.roomExp * GSF.roomExpBossMulti);
	}//playerAddBossExp
	
	public void playerAddRoomExp(){
		calcAddRoomExp(GSF.roomExp);
	}//playerAddRoomExp
	
	void calcAddRoomExp( int e ){
		// Inactive characters gain nothing.
		if (!gameObject.activeSelf){
			return;
		}
				
		int gainedEXP = e;
		
		int curLevel = GC_unit.unit_level;
		
		if (curLevel < 1){
			curLevel = 1;
		}

		if (curLevel > GSF.maxLvl){
			curLevel = GSF.maxLvl;
		}
		
		int dungLevel = GC_main.dungeon_level;
		
		// Each level above the dungeon level cuts the reward, but the reward never falls below
		// roomExpMin. At level 12 in dungeon 10, the gain is e - 2 * roomExpHighLevelReduction.
		if (curLevel > dungLevel){
			gainedEXP -= (curLevel - dungLevel) * GSF.roomExpHighLevelReduction;
			
			if (gainedEXP < GSF.roomExpMin){
				gainedEXP = GSF.roomExpMin;
			}
		}//if level is too high, reduce exp
		
		playerAddExp(gainedEXP);
	}//calcAddRoomExp
	
	public void playerAddExp(int exp){
		if (isChampion){
			return;
		}

		if (!gameObject.activeSelf){
			return;
		}
		
		curEXP += exp;
		
		// Reaching the requirement levels up once; playerSetLevel then handles carry-over and the
		// GUI update.
		if (curEXP >= reqEXP){
			playerLevelUp();
		}else{
			GC_gui.ingUpdateLevelExp(PLAYER_number , GC_unit.unit_level , curEXP , reqEXP);
		}
	}//playerAddEXP
	
	public void playerResetExp(){
		if (isChampion){
			return;
		}

		curEXP = 0;
		GC_gui.ingUpdateLevelExp(PLAYER_number , GC_unit.unit_level , curEXP , reqEXP);
	}//reset EXP
	
	void playerLevelUp(){
		if (isChampion){
			return;
		}

		// Heals 10 percent before raising the level.
		GC_unit.unit_heal_perc(10);
		playerSetLevel(GC_unit.unit_level + 1);
		
		GC_main.CreateLevelUpEffect(gameObject);
	}//levelup
	
	
	
	public void playerUpdateIngameToughness(){
		float offRating = GetOffRating();
		float defRating = GetDefRating();
		
		GC_gui.ingUpdateToughnessThread(PLAYER_number , defRating , offRating);
	}//UpdateToughness
	
	public float GetSkillDamage(int skillIndex){
		// 0 - S4 , 1 - SO , 2 - S3
		if (skillIndex == 0){
			// Skill damage is (attack + skill damage + that skill's flat bonus), scaled by the
			// summed percentages. With AD 100, SD 20, flat 30 and 50 percent total, this gives 150
			// * 1.5 = 225. Any other index returns plain attack with its percentage.
			return ((GC_unit.statAD + GC_unit.statSD + statSD4) * (statAD_perc + statSD_perc + statSD4_perc + 100) /100);
		}else
		if (skillIndex == 1){
			return ((GC_unit.statAD + GC_unit.statSD + statSDO) * (statAD_perc + statSD_perc + statSDO_perc + 100) /100);
		}else
		if (skillIndex == 2){
			return ((GC_unit.statAD + GC_unit.statSD + statSD3) * (statAD_perc + statSD_perc + statSD3_perc + 100) /100);
		}else{
			return (GC_unit.statAD * (statAD_perc + 100)/100);
		}
	}//GetSkillDamage
	
	public float GetOffRating(){
		// The basic attack is scaled by attack speed, and each skill by 100 / (100 - its statCR
		// value), so a value of 20 gives x1.25. The four results are then averaged.
		float offAS = GetSkillDamage(-1) * (100 + statAS)/100;
		
		float skillS4 = GetSkillDamage(0) * 100 / (100 - statCR4);
		
		float skillSD = GetSkillDamage(1) * 100 / (100 - statCRO);
		
		float skillS3 = GetSkillDamage(2) * 100 / (100 - statCR3);
		
		float calc_skillDamage = offAS /4 + skillS4 /4 + skillSD /4 + skillS3 /4;

		
		// statCC adds its share of the extra damage from items.CCdamageMulti: 10 with a multiplier
		// of 2 gives x1.1.
		float CCdamageDiff = statCC * (items.CCdamageMulti - 1) / 100; 

		
		return calc_skillDamage * (1 + CCdamageDiff);
	}//playerUpdateOffRating
	
	public float GetDefRating(){
		float defHP = GC_unit.max_HP;
		
		float defDEF = statDEF * (statDEF_perc + 100)/100;

		float defLak = statLAK * (statLAK_perc + 100)/100;

		
		float gcFactor = statGC * items.GCdamageReduction / 100;
		float msFactor = statMS * 0.4f / 100;


		// HP, DEF and statLAK are weighted 1/14, 1/7 and 1/3.5, then raised by the gold-chance and
		// move-speed factors.
		return (defHP /14 + defDEF /7 + defLak /3.5f) * (1 + gcFactor + msFactor);
	}//playerUpdateDefRating
	
	public Vector2 GetRatingChanges(Item it){
		if (it.type < 0 || it.type >= eq_items.Length){
			return new Vector2(0,0);
		}
		
		// Previews an item by equipping it temporarily without touching the inventory, measuring
		// both ratings, then restoring the old item and rebuilding again. The result is (defense
		// change, offense change), and each rebuild also sends ratings to the GUI.
		float curDefRating = GetDefRating();
		float curOffRating = GetOffRating();
		
		Item tmpItem = eq_items[it.type];
		eq_items[it.type] = it;
		
		playerUpdateStats();
		
		float offDif = GetOffRating() - curOffRating;
		float defDif = GetDefRating() - curDefRating;
		
		eq_items[it.type] = tmpItem;
		
		playerUpdateStats();
		
		return new Vector2(defDif , offDif);
	}//GetItemRatingChange

	public void player_add_gold( int this_value ){
		// Gold is clamped to 0..goldHardCap after every change, and the GUI is refreshed.
		gold += this_value;
		
		if (gold < 0){
			gold = 0;
		}else if(gold > items.goldHardCap){
			gold = items.goldHardCap;
		}

		GC_gui.ingUpdateGold( PLAYER_number , gold);
	}//player_add_gold
	
	
	//for blessings
	public int RollNextBlessing(bool isAngel){
		//check how many blessings are already taken
		int curCount = 0;
		
		// Counts blessings of both kinds together while listing every index. The total must stay
		// below dungeon_level * blessingsMaxPerDungeon.
		List<int> possibleStats = new List<int>();
		
		for (int i = 0; i < blessingAngel.Length; i++){
			curCount += blessingAngel[i];
			curCount += blessingDevil[i];
			
			possibleStats.Add(i);
		}//count// curCount
		
		if (curCount >= GC_main.dungeon_level * GSF.blessingsMaxPerDungeon){
			return -1;
		}
		
		//check all stats for their cap
		int[] choiceArray = isAngel ? blessingAngel : blessingDevil;
		
		// Removing from the end keeps indices aligned. possibleStats starts as 0..n-1, so index i
		// still holds stat i when it is removed.
		for (int i = (choiceArray.Length - 1); i >= 0; i--){
			if (choiceArray[i] >= GSF.blessingsSingleCap){
				possibleStats.RemoveAt(i);
			}//if
		}//i//possibleStats
		
		if (possibleStats.Count <= 0){
			return -1;	//this should never happen :)
		}//possibleStats
		
		// The roll is kept in nextBlessingChoice for EvaluateNewBlessing.
		nextBlessingChoice = possibleStats[Random.Range(0, possibleStats.Count)];
		
		return nextBlessingChoice;
	}//RollNextBlessing
	
	public void EvaluateNewBlessing(bool takeStat , bool isAngel){
		int[] choiceArray = isAngel ? blessingAngel : blessingDevil;
		
		// Declining, having no roll, an out-of-range roll or a capped stat all pay
		// BlessingsGetGold gold instead of granting a blessing.
		if (!takeStat || nextBlessingChoice < 0 || nextBlessingChoice >= choiceArray.Length || choiceArray[nextBlessingChoice] >= GSF.blessingsSingleCap){
			player_add_gold(GSF.BlessingsGetGold(GC_unit.unit_level, GC_main.dungeon_level));
		}else{
			choiceArray[nextBlessingChoice]++;
		}
		
		// The choice is cleared in every case, so it cannot be applied twice.
		nextBlessingChoice = -1;

		playerUpdateStats();
		GC_main.SavePlayer(PLAYER_number);
	}//EvaluateNewBlessing
	
	public void RemoveDemonBlessings(){
		// Only devil blessings are cleared; stats are rebuilt but not saved here.
		for (int i = 0; i < blessingDevil.Length; i++){
			blessingDevil[i] = 0;
		}//i

		playerUpdateStats();
	}//RemoveDemonBlessings
	
	
	
	//Bot Stuff
	void BotIni(){
		if (isChampion){
			return;
		}
		
		// Bot level is drawn from 90 to 100 percent of the dungeon level (capped at maxBotLvl) and
		// rounded, so dungeon 20 gives 18 to 20.
		int iLevel = GC_main.dungeon_level;
		
		if (iLevel > GSF.maxBotLvl){
			iLevel = GSF.maxBotLvl;
		}
		
		int iBotLvl = (int) Mathf.Round(Random.Range(iLevel * 0.9f , iLevel * 1f));
		
		for (int i = 0; i < eq_items.Length; i++){
			// Each slot gets a rounded value from 80 to 100 percent of the bot level, passed as
			// both numeric arguments to createItem.
			int iBotItemDurability = (int) Mathf.Round(Random.Range(iBotLvl * 0.8f , iBotLvl * 1f));
			
			eq_items[i] = items.createItem(i , iBotItemDurability , iBotItemDurability , classID);
		}

		// Bots get the full inventory.
		invSlots = items.invHardCap;
		
		// playerSetLevel also spends the bot's stat points through BotChooseStatPoints.
		playerSetLevel(iBotLvl);
	}//BotInit

	
	public void BotChooseNewItem(int i){
		// Does nothing without an offered list for this index; with a full inventory it only
		// confirms.
		if ((GC_main.newItemSelection.Count <= i)  ||  (GC_main.newItemSelection[i].Count <= 0) ){
			return;
		}
		
		if (InventorySlotsFree() <= 0){
			GC_gui.input_okay(i);
			return;
		}
		
		List<Item> curNewItems = GC_main.newItemSelection[i];
		
		float[] scores = new float[curNewItems.Count];
		
		for (int j = 0; j < curNewItems.Count; j++){
			int curType = curNewItems[j].type;
			
			// Type 5 gets a fixed small score. Equipment types score their gain in quality * 10 +
			// durability over the equipped item, and anything else is ruled out.
			if (curType == 5){
				scores[j] = 2;//high sellprice
			}else
			if (curType >= 0 && curType < eq_items.Length){
				float curScore = (eq_items[curType].quality*10 + eq_items[curType].durability);
				float newScore = (curNewItems[j].quality*10 + curNewItems[j].durability);
				
				scores[j] = newScore - curScore;
			}else{
				scores[j] = -9999;	//just trash
			}
		}//check for scores
		
		int selH = 0;
		float selBestValue = scores[0];
		
		// Picks the highest score, taking the earliest one on ties, then selects and confirms it
		// through the GUI input.
		for (int j = 0; j < scores.Length; j++){
			if (scores[j] <= selBestValue){
				continue;
			}
			
			selH = j;
			selBestValue = scores[j];
		}//selH
		
		GC_gui.input_selH(i , selH);
		GC_gui.input_okay(i);
	}//BotChooseNewItem
	
	void BotChooseStatPoints(){
		int iPointsFree = GetStatPointsFree();
		
		if (iPointsFree <= 0){
			return;
		}
		
		
		// Each point goes to the least-upgraded category. The scan starts at a random index, and
		// only a strictly lower count moves the choice, so ties go to the first category met after
		// the start. With {2,1,1,3,2} and start 3, it picks index 1.
		for (int i = 0; i < iPointsFree; i++){
			//first get random start position
			int iRandomStart = Random.Range(0 , levelUpgrades.Length);
			int iShortest = iRandomStart;
			
			int iShortestCount = levelUpgrades[iShortest];
			
			//now find shortest line, starting from random position
			for (int j = 0; j < levelUpgrades.Length; j++){
				int new_j = (j + iRandomStart) % levelUpgrades.Length;
				
				if (levelUpgrades[new_j] >= iShortestCount){
					continue;
				}
				
				iShortest = new_j;
				iShortestCount = levelUpgrades[new_j];
			}//j

			// Each call rebuilds stats and saves.
			IncreaseLevelStats(iShortest);
		}//i
		
	}//BotChooseStatPoints
	//end of bot stuff


	public void SetForceLayer(){
		// Force 2, 3 and 4 get layers 9, 17 and 18; any other force gets layer 8.
		int myForce = GC_obj.force;
		
		if (myForce == 2){
			gameObject.layer = 9;
		}else
		if (myForce == 3){
			gameObject.layer = 17;
		}else
		if (myForce == 4){
			gameObject.layer = 18;
		}else{
			gameObject.layer = 8;
		}
	}//SetForceLayer


	public void player_press_X(){
		if (GC_main.is_pause()){
			return;
		}
		
		GC_unit.unitUseAttack();
	}//player_press_X
	
	
	public void player_press_SQUARE(){
		if (GC_main.is_pause()){
			return;
		}
		
		
		int skillIndex = 0;	//0 = skill 4, 1 = skillO, 2 = skill3
		
		// Registers the skill name with the main camera before trying the skill; the index selects
		// both.
		GC_main.addSkill4(GC_unit.skillName[skillIndex]);
		
		GC_unit.unitTrySkill(skillIndex);
	}//player_press_SQUARE

	public void player_press_O(){
		if (GC_main.is_pause()){
			return;
		}
		
		int skillIndex = 1;	//0 = skill 4, 1 = skillO, 2 = skill3
		
		GC_main.addSkillO(GC_unit.skillName[skillIndex]);
		
		GC_unit.unitTrySkill(skillIndex);
	}//player_press_O

	public void player_press_TRIANGLE(){
		if (GC_main.is_pause()){
			return;
		}
		
		int skillIndex = 2;	//0 = skill 4, 1 = skillO, 2 = skill3
		
		GC_main.addSkill3(GC_unit.skillName[skillIndex]);
		
		GC_unit.unitTrySkill(skillIndex);
	}//player_press_TRIANGLE

	public void player_press_BLOCK(){
		if (GC_main.is_pause()){
			return;
		}
		
		// Block is unit skill index 3, and no name is registered for it.
		GC_unit.unitTrySkill(3);
	}//player_press_BLOCK


}//class
