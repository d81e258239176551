/*
 * Runs one combat unit in a top-down 2D game: it moves the unit, tracks its health, skills,
 * cooldowns and buffs, and handles flinch pushback. Nothing runs in Update until Start_custom
 * (enemies) or Start_player (players) has done setup through UNIT_ini. Each frame, buffs and
 * cooldowns tick down first, and then movement is picked. The unit moves by directional keys when
 * the animation allows it, slides along an auto-move vector when it does not, or stops. The skill
 * name, base cooldown, cooldown, charge flag and charge arrays are parallel by index and must keep
 * the same length.
 */
using UnityEngine;
using System.Collections.Generic;

public class obj_unit : MonoBehaviour
{
	//INPUTS
	public float speed = 3;
	public float statAD = 20;
	public float statSD = -5;

	public float UNIT_HP = 200;
	public bool UNIT_ColWithPlayer = false;
	public bool UNIT_move_flip = true;
	public bool UNIT_floating = false;

	public string ingameName = "";
	/// <summary>
	/// Seconds left before the floating name text is cleared; UNIT_ini sets it to 5.
	/// </summary>
	private float ingameNameTimer = 0;

	//CONNECTIONS
	private bool input_key_right = false;
	private bool input_key_down = false;
	private bool input_key_left = false;
	private bool input_key_up = false;
	private GameObject HP_bar = null;
	private GameObject nameObj = null;
	//COLORS
	public Color death_color = new Color(1, 1, 1, 1);

	//////////////
	//MEMBERS
	//////////////

	//////////////STATS
	[HideInInspector]
	public float max_HP;
	[HideInInspector]
	public bool custom_late_ini = false;
	[HideInInspector]
	public bool is_boss = false;
	[HideInInspector]
	public bool is_bossAd = false;

	//////AI
	private float auto_move_x = 0;
	/// <summary>
	/// Velocity used while the animation blocks normal movement; zero on both axes means no
	/// auto-move.
	/// </summary>
	private float auto_move_y = 0;

	//////SKILLS
	public string attackName = "knight_a";
	public string[] skillName = new string[]{"sky_slash", "sword_blast", "shield_dash", "buff_block"};
	public float[] baseCD = new float[]{4, 6, 8, 6};
	/// <summary>
	/// Per-skill first cooldown; skills past its length get a random start in iniStartCooldown.
	/// </summary>
	public float[] startCD = new float[0];
	public bool[] spamSkill = new bool[0];
	private float[] cd = new float[0];
	public int[] chargeMax = new int[0];
	/// <summary>
	/// Stored charge time per skill, subtracted from the next cooldown when charging is enabled.
	/// </summary>
	private float[] chargeCD = new float[0];

	//////////////VARIABLES
	private float hp_multi = 1;
	[HideInInspector]
	public int playerCount = 1;
	public int unit_level = 1;
	public float level_dmg_multi = 1;
	public float level_dmg_taken = 1;
	private bool face_right = true;
	private bool allowMove = true;
	private bool allowSkills = true;

	/// <summary>
	/// Set whenever allBuffs changes so updateBuffs rebuilds buffBonus once rather than every
	/// frame.
	/// </summary>
	private bool buffChanged = false;
	/// <summary>
	/// Kept index-aligned with allBuffObjs; removeBuffAt removes from both at the same index.
	/// </summary>
	private List<Buff> allBuffs = new List<Buff>();
	private List<GameObject> allBuffObjs = new List<GameObject>();

	//buffs variable
	[HideInInspector]
	public Buff buffBonus = new Buff();

	private bool ini_done = false;
	//////////////COMPONENTS
	//gameObject
	private obj GC_obj;
	private AI_unit GC_AI_unit;
	private AnimationController GC_Animation;
	private obj_player GC_player;
	private s2df_main_cam GC_main;
	//transform
	private Transform tform;
	private Rigidbody2D r2D;
	//HP bar
	private hp_bar hpCompo;
	private Transform hpTform;
	//name
	private Transform nameTform;

	/// <summary>
	/// Sizes cd, chargeMax and chargeCD to baseCD and zeroes them, so any inspector values in
	/// chargeMax are discarded and charging starts off for every skill.
	/// </summary>
	void Awake ()
	{
		//connections
		max_HP = UNIT_HP;
		GC_obj = GetComponent<obj>();
		GC_AI_unit = GetComponent<AI_unit>();
		GC_Animation = GetComponent<AnimationController>();
		GC_player = GetComponent<obj_player>();
		GC_main = Camera.main.GetComponent<s2df_main_cam>();

		tform = transform;
		r2D = rigidbody2D;
		
		cd = new float[baseCD.Length];
		chargeMax = new int[baseCD.Length];
		chargeCD = new float[baseCD.Length];
		for(int i = 0; i < baseCD.Length; i++)
		{
			cd[i] = 0;
			chargeMax[i] = 0;
			chargeCD[i] = 0;
		}
	}

	//WILL BE CALLED BY ENEMY DATA //
	public void Start_custom()
	{
		// Runs once; the layer is picked before UNIT_ini, and the level is applied before it so
		// damage multipliers are ready.
		if(ini_done)
		{
			return;
		}
		if(UNIT_floating)
		{
			gameObject.layer = 15; //floating unavoidable AI
		}
		else
		{
			if (!UNIT_ColWithPlayer) {
				gameObject.layer = 9; //no_player_collisions
			} else {
				gameObject.layer = 10; //unit_collider
			}
		}
		unit_change_level (GC_main.get_enemy_level ());
		UNIT_ini ();
		ini_done = true;
	}

	/// <summary>
	/// UNIT_ini runs first so an HP bar exists when the combined bar is set up.
	/// </summary>
	public void Start_player()
	{
		if(ini_done)
		{
			return;
		}
		UNIT_ini();
		//HP
		if(HP_bar)
		{
			hpTform = HP_bar.transform;
			hpCompo = HP_bar.GetComponent<hp_bar>();
			hpCompo.ini_kombi_bar();
		}
		ini_done = true;
	}

	// Update is called once per frame
	void Update () {
		// The object-level pause keeps the current velocity, while the global pause also stops the
		// body.
		if(!ini_done)
		{
			return;
		}
		//pause
		if(GC_obj.is_pause)
		{
			return;
		}
		if(GC_main.is_pause())
		{
			r2D.velocity = new Vector2 (0, 0);
			return;
		}
		//name
		if(ingameNameTimer > 0 && nameObj)
		{
			ingameNameTimer -= Time.deltaTime;
			if(ingameNameTimer <= 0)
			{
				nameObj.GetComponent<TextMesh>().text = "";
				ingameNameTimer = 0;
			}
		}
		updateBuffs();
		updateCooldowns();
		allowMove = checkAllowMove();
		allowSkills = checkAllowSkills();
		if(GC_AI_unit)
		{
			if(GC_AI_unit.AI_activated)
			{
				GC_AI_unit.allowSkills = allowSkills;
			}
		}
		if(allowMove)
		{
			MoveUnit();
		}
		else if(check_auto_move())
		{
			unit_auto_movement();
		}
		else
		{
			UNIT_move(false, false, false, false);
		}
	}

	/// <summary>
	/// Healing by max_HP fills health because update_HP clamps at max_HP. Charging is turned off
	/// again for all skills.
	/// </summary>
	public void Reset()
	{
		if(!ini_done)
		{
			return;
		}
		unit_change_level(GC_main.get_enemy_level());
		update_HP(max_HP, -1);
		if(chargeMax.Length > 0)
		{
			for(int i = 0; i < chargeMax.Length; i++)
			{
				chargeMax[i] = 0;
			}
		}
		if(GC_obj.force != 1)
		{
			iniStartCooldown();
		}
	}

	/// <summary>
	/// With no AnimationController both checks return true, so the unit can always move and use
	/// skills.
	/// </summary>
	public bool checkAllowSkills()
	{
		if(GC_Animation && !GC_Animation.allowSkills)
		{
			return false;
		}
		return true;
	}
	public bool checkAllowMove()
	{
		if(GC_Animation && !GC_Animation.allowMove)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// One-shot flag: it is cleared before boss setup so the setup runs on one frame only.
	/// </summary>
	void LateUpdate()
	{
		if(custom_late_ini)
		{
			custom_late_ini = false;
			//fight enemy_data.boss_ini
			if(is_boss || is_bossAd)
			{
				enemy_data.boss_ini(gameObject, is_boss);
			}
		}
	}

	//////////////
	//FUNCTIONS
	//////////////
	private bool check_auto_move()
	{
		// Same zero test as unit_auto_movement's early return.
		if(auto_move_x == 0 && auto_move_y == 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Gravity is forced to zero because movement sets velocity on both axes in a top-down plane.
	/// </summary>
	void UNIT_ini()
	{
		if(r2D.gravityScale != 0)
		{
			r2D.gravityScale = 0;
		}
		//HP bar
		if(!HP_bar)
		{
			HP_bar = GSF.createObj(gameObject, "HP_bar", tform.position.x, tform.position.y);
			Color tempCol = new Color(1, 1, 1, 1);
			if(GC_obj.force == 1 || GC_main.modePVP)
			{
				tempCol = GC_main.get_color("ally_HP");
			}
			else
			{
				tempCol = GC_main.get_color("enemy_HP");
			}
			hpTform = HP_bar.transform;
			hpCompo = HP_bar.GetComponent<hp_bar>();
			hpCompo.set_fill_color(tempCol);
		}
		//ingame name
		if(!nameObj && ingameName.Length > 0)
		{
			nameObj = GSF.createObj(gameObject, "unit_name", tform.position.x, tform.position.y + 1.05f);
			nameTform = nameObj.transform;
			nameObj.GetComponent<TextMesh>().text = ingameName;
			ingameNameTimer = 5;
		}
		//initial skill CD
		if(GC_obj.force != 1 && !GC_main.modePVP)
		{
			iniStartCooldown();
		}
	}

	/// <summary>
	/// Starts from the current velocity, but every branch below overwrites both axes.
	/// </summary>
	void UNIT_move (bool press_right, bool press_down, bool press_left, bool press_up)
	{
		float x_vel = r2D.velocity.x;
		float y_vel = r2D.velocity.y;

		// Speed grows with the player's statMS as a percentage bonus, is scaled by the animation's
		// moveMulti, and the result is clamped to the GSF move limits.
		float speedMulti = 1;
		if(GC_player)
		{
			speedMulti *= (100 + GC_player.statMS) / 100;
		}
		if(GC_Animation)
		{
			speedMulti *= GC_Animation.moveMulti;
		}
		if(speedMulti < GSF.moveMultiMin)
		{
			speedMulti = GSF.moveMultiMin;
		}
		else if(speedMulti > GSF.moveMultiMax)
		{
			speedMulti = GSF.moveMultiMax;
		}

		float speedValue = speed * speedMulti;
		// Down wins over up and left wins over right when both keys are held.
		if(press_down)
		{
			y_vel = -speedValue;
		}
		else if(press_up)
		{
			y_vel = speedValue;
		}
		else
		{
			y_vel = 0;
		}
		
		if(press_left)
		{
			x_vel = -speedValue;
		}
		else if(press_right)
		{
			x_vel = speedValue;
		}
		else
		{
			x_vel = 0;
		}
		if(y_vel > -speedValue && y_vel < speedValue)
		{
			y_vel = 0;
		}
		if(x_vel > -speedValue && x_vel < speedValue)
		{
			x_vel = 0;
		}
		r2D.velocity = new Vector2 (x_vel, y_vel);
		
		//flip
		if(UNIT_move_flip && allowSkills)
		{
			// Facing is not changed while skills are blocked, so an animation keeps its direction.
			if(x_vel < 0 && face_right)
			{
				flip();
			}
			else if(x_vel > 0 && !face_right)
			{
				flip();
			}
		}
	}

	/// <summary>
	/// Negates x scale on the unit, HP bar and name so all three mirror together; face_right tracks
	/// the current state.
	/// </summary>
	public void flip()
	{
		face_right = !face_right;
		//flip this unit
		Vector3 tempScale = tform.localScale;
		tempScale.x *= -1;
		tform.localScale = tempScale;
		//flip hp_bar
		if(HP_bar)
		{
			Vector3 tempScaleHP_bar = hpTform.localScale;
			tempScaleHP_bar.x *= -1;
			hpTform.localScale = tempScaleHP_bar;
		}
		//flip nameObj
		if(nameObj)
		{
			Vector3 tempScaleName = nameTform.localScale;
			tempScaleName.x *= -1;
			nameTform.localScale = tempScaleName;
		}
	}
	public bool is_facing_right()
	{
		return face_right;
	}

	public bool unit_can_be_hit()
	{
		if (UNIT_HP <= 0)
			return false;
		return true;
	}

	/// <summary>
	/// Damage is credited to a player only when health drops, p_num is a valid hero index, and
	/// countDamage is positive.
	/// </summary>
	public void update_HP(float hp_change, int p_num, float countDamage)
	{
		if(hp_change < 0 && p_num >= 0 && p_num < GC_main.player_heroes.Length)
		{
			if(countDamage > 0)
			{
				GC_main.AddDamageDealt(p_num, countDamage);
			}
		}
		UNIT_HP += hp_change;
		// Health is clamped to between 0 and max_HP; reaching 0 calls kill on the unit.
		if (UNIT_HP <= 0)
		{
			UNIT_HP = 0;
			GC_main.kill(gameObject);
		}
		else if (UNIT_HP > max_HP)
			UNIT_HP = max_HP;
		// The AI receives the remaining health fraction; for example, 50 of 200 gives 0.25.
		if(UNIT_HP > 0)
		{
			if(GC_AI_unit)
			{
				if(GC_AI_unit.angerOnLife)
				{
					GC_AI_unit.changeAngerOnLife(UNIT_HP / max_HP);
				}
			}
		}
		if(hpCompo){hpCompo.update_fill(UNIT_HP / max_HP);}
	}
	/// <summary>
	/// Passes -1 for countDamage, so damage through this overload is never credited.
	/// </summary>
	public void update_HP(float hp_change, int p_num)
	{
		update_HP(hp_change, p_num, -1);
	}
	/// <summary>
	/// Rescales current and max health by this_multi / hp_multi, keeping the health fraction.
	/// Example: max 200, HP 100, hp_multi 1, this_multi 1.5 gives max 300 and HP 150.
	/// </summary>
	public void update_max_HP(float this_multi) //base is 1
	{
		UNIT_HP = UNIT_HP / hp_multi * this_multi;
		max_HP = max_HP / hp_multi * this_multi;
		hp_multi = this_multi;
	}
	/// <summary>
	/// Picks the multiplier that makes max_HP equal thisHP. Example: max 200 at hp_multi 1 with
	/// thisHP 500 gives multi 2.5, so max becomes 500.
	/// </summary>
	public void updateFlatMaxHP(float thisHP)
	{
		float multi = thisHP * hp_multi / max_HP;
		update_max_HP(multi);
	}
	/// <summary>
	/// Flinch pushes the unit directly away from the damager over this_dist, and optionally lifts
	/// it.
	/// </summary>
	public void do_flinch(GameObject damager, float this_dist, int FlinchDur)
	{
		if(!GC_Animation)
		{
			return;
		}
		if(FlinchDur <= 0)
		{
			return;
		}
		GC_Animation.removeMagnets();
		//
		float lineA = (tform.position.x - damager.transform.position.x) * 3;
		float lineB = tform.position.y - damager.transform.position.y;
		float lineC = Mathf.Sqrt((lineA) * (lineA) + (lineB) * (lineB));
		// A damager at the same position gives no direction, so no push.
		if(lineC == 0)
		{
			lineC = 1;
		}
		//
		float thisLift = 0;

		// An airborne unit always plays the air flinch and takes the shot's liftCont. A grounded
		// unit goes airborne only when the shot has a nonzero liftUp.
		if(GC_Animation.isAir)
		{
			GC_Animation.PlaySkill("airFlinch");
			if(damager.GetComponent<obj_shot>())
			{
				thisLift = damager.GetComponent<obj_shot>().liftCont;
			}
		}
		else
		{
			if(damager.GetComponent<obj_shot>() && damager.GetComponent<obj_shot>().liftUp != 0)
			{
				GC_Animation.PlaySkill("airFlinch");
				thisLift = damager.GetComponent<obj_shot>().liftUp;
			}
			else
			{
				GC_Animation.PlaySkillTimesX("flinch", FlinchDur);
			}
		}
		thisLift *= GSF.gravity_factor;
		//set direction and timer //smooth
		auto_move_x = lineA / lineC * this_dist;
		auto_move_y = lineB / lineC * this_dist;
		GC_Animation.setAutoMove(auto_move_x, auto_move_y, thisLift);
	}

	/// <summary>
	/// Only player units count hits taken.
	/// </summary>
	public void CountBeingHit()
	{
		if(!GC_player)
		{
			return;
		}
		GC_main.AddHitCounter(GC_player.PLAYER_number);
	}

	/// <summary>
	/// Converts the stored auto-move vector into velocity.
	/// </summary>
	void unit_auto_movement()
	{
		if(auto_move_x == 0 && auto_move_y == 0)
		{
			return;
		}
		float key_adjust_x = auto_move_x;
		// x is mirrored for a left-facing unit, so auto-move set through unitSetAutoMove is
		// relative to facing. During a flinch the vector from do_flinch is used as is.
		bool invertX = face_right ? false : true;
		if(GC_Animation && GC_Animation.isFlinch)
		{
			invertX = false;
		}
		if(invertX)
		{
			key_adjust_x = -key_adjust_x;
		}
		r2D.velocity = new Vector2 (key_adjust_x, auto_move_y);
	}

	/// <summary>
	/// Percent of max health; for example, 25 on a max of 200 heals 50.
	/// </summary>
	public void unit_heal_perc(float heal_perc)
	{
		float heal_value = max_HP * heal_perc / 100;
		unit_heal(heal_value);
	}
	public void unit_heal(float heal)
	{
		update_HP(heal, -1); //negative 1 should not be a valid stat tracker index
	}

	//LEVEL AND STATS
	public void unit_change_level(int level)
	{
		// Level drives both outgoing damage and incoming damage multipliers through GSF.
		unit_level = level;
		level_dmg_multi = GSF.getEnemyDamageMulti(unit_level);
		level_dmg_taken = GSF.getEnemyDefenseMulti(unit_level);
	}
	//SKILLS
	public bool unitUseAttack()
	{
		return unitUseSkill(attackName);
	}
	/// <summary>
	/// When skills are blocked, a skill can still be played as a combo: the first combo whose
	/// original skill is nsk and whose inclusive frame window contains the current frame plays its
	/// follow-up.
	/// </summary>
	public bool unitUseSkill(string nsk)
	{
		if(!GC_Animation)
		{
			return false;
		}
		if(checkAllowSkills())
		{
			return GC_Animation.PlaySkill(nsk);
		}
		//still playing animation - sees if combo is possible
		if(GC_Animation.combos.Length > 0)
		{
			for(int i = 0; i < GC_Animation.combos.Length; i++)
			{
				Combo this_combo = GC_Animation.combos[i];
				if(this_combo.originalSkillName != nsk)
				{
					continue;
				}
				if(GC_Animation.atFrame < this_combo.startFrame || GC_Animation.atFrame > this_combo.endFrame)
				{
					continue;
				}
				return GC_Animation.PlaySkill(this_combo.comboSkillName);
			}
		}
		return false;
	}

	/// <summary>
	/// The cooldown starts only when the animation actually played the skill.
	/// </summary>
	public bool unitTrySkill(int i)
	{
		if(i < 0 || i >= cd.Length || i >= skillName.Length)
		{
			return false;
		}
		if(cd[i] > 0)
		{
			return false;
		}
		if(unitUseSkill(skillName[i]))
		{
			applyCooldown(i);
			return true;
		}
		else
		{
			return false;
		}
	}
	/// <summary>
	/// Uses the first slot with a matching name.
	/// </summary>
	public bool unitTrySkill(string nsk)
	{
		if(skillName.Length <= 0)
		{
			return false;
		}
		for(int i = 0; i < skillName.Length; i++)
		{
			if(skillName[i] == nsk)
			{
				return unitTrySkill(i);
			}
		}
		return false;
	}

	/// <summary>
	/// If newSkillName is already in a slot other than the one it would replace, nothing changes.
	/// Otherwise the last slot named oldSkillName is replaced, or the skill is appended when no
	/// slot matches.
	/// </summary>
	public void addReplaceSkill(string newSkillName, string oldSkillName, float newSkillCD)
	{
		int replaceAtIndex = -1;
		int minLength = Mathf.Min(skillName.Length, baseCD.Length);
		if(minLength > 0)
		{
			for(int i = 0; i < minLength; i++)
			{
				if(skillName[i] == oldSkillName)
				{
					replaceAtIndex = i;
				}
				else if(skillName[i] == newSkillName)
				{
					return;
				}
			}
		}
		if(replaceAtIndex < 0)
		{
			//add
			addSkill(newSkillName, newSkillCD);
		}
		else
		{
			//replace
			replaceSkill(newSkillName, newSkillCD, replaceAtIndex);
		}
	}
	/// <summary>
	/// Grows all five parallel arrays together so indices stay aligned, and lets the AI rebuild its
	/// zones for the new skill list.
	/// </summary>
	private void addSkill(string newSkillName, float newSkillCD)
	{
		skillName = GSF.ArrayAdd<string>(skillName, newSkillName);
		baseCD = GSF.ArrayAdd<float>(baseCD, newSkillCD);
		cd = GSF.ArrayAdd<float>(cd, 0);
		chargeMax = GSF.ArrayAdd<int>(chargeMax, 0);
		chargeCD = GSF.ArrayAdd<float>(chargeCD, 0);
		if(GC_AI_unit)
		{ 
			GC_AI_unit.ResetZones();
		}
	}
	/// <summary>
	/// Turns on charge storage for one skill; Reset turns it off again.
	/// </summary>
	public void EnableCharge(int skillIndex)
	{
		if(skillIndex < 0 || skillIndex >= chargeMax.Length)
		{
			return;
		}
		chargeMax[skillIndex] = 1;
	}
	/// <summary>
	/// Resets the slot's cooldown so the new skill can be used at once; charge settings are kept.
	/// </summary>
	private void replaceSkill(string newSkillName, float newSkillCD, int index)
	{
		if(index < 0 || index >= skillName.Length || index >= baseCD.Length || index >= cd.Length)
		{
			return;
		}
		skillName[index] = newSkillName;
		baseCD[index] = newSkillCD;
		cd[index] = 0;
		if(GC_AI_unit)
		{ 
			GC_AI_unit.ResetZones();
		}
	}
	/// <summary>
	/// A player's cooldown is reduced by 100 minus the reduction stat for the group the skill
	/// belongs to (skills4, skillsO, skills3), divided by 100, where the first group that contains
	/// the skill wins.
	/// </summary>
	private void applyCooldown(int i)
	{
		if(i < 0 || i >= cd.Length || i >= baseCD.Length)
		{
			return;
		}
		float cooldownValue = baseCD[i];
		if(GC_player)
		{
			string this_skillName = skillName[i];
			if(GC_main.skills4.Contains(this_skillName))
			{
				cooldownValue *= (100 - GC_player.statCR4)/100;
			}
			else if(GC_main.skillsO.Contains(this_skillName))
			{
				cooldownValue *= (100 - GC_player.statCRO)/100;
			}
			else if(GC_main.skills3.Contains(this_skillName))
			{
				cooldownValue *= (100 - GC_player.statCR3)/100;
			}
			else
			{
				cooldownValue *= 1f;
			}
		}
		//charged skills spend the stored charge
		if(chargeMax[i] > 0)
		{
			// Example: baseCD 6 with 3 stored charge gives a cooldown of 3. A full charge of 6
			// would give 0, so the cooldown is raised to 0.5 and 0.5 stays stored.
			cooldownValue -= chargeCD[i];
			chargeCD[i] = 0;
			if(cooldownValue < 0.5f)
			{
				cooldownValue = 0.5f;
				chargeCD[i] = 0.5f;
			}
		}
		cd[i] = cooldownValue;
		if(hpCompo){hpCompo.onCD(i);}
	}
	private void cooldownReady(int i)
	{
		if(i < 0 || i >= cd.Length || i >= baseCD.Length)
		{
			return;
		}
		if(hpCompo){hpCompo.readyCD(i);}
	}
	/// <summary>
	/// Gives enemies staggered first cooldowns so they do not open with every skill at once.
	/// </summary>
	private void iniStartCooldown()
	{
		int minLength = Mathf.Min(baseCD.Length, cd.Length);
		if(minLength <= 0)
		{
			return;
		}
		for(int i = 0; i < minLength; i++)
		{
			if(i < startCD.Length)
			{
				cd[i] = startCD[i];
				// A floor of 0.01 keeps cd positive, so the next tick reaches zero through
				// cooldownReady and the HP bar shows the skill as ready.
				if(cd[i] <= 0.01f)
				{
					cd[i] = 0.01f;
				}
			}
			else
			{
				// The float overload of Random.Range is used, so the start is at least 0.01 and at
				// most baseCD.
				cd[i] = Random.Range(0.01f, baseCD[i]);
			}
		}
	}
	/// <summary>
	/// 0.01 rather than 0 so each slot passes through cooldownReady on the next frame.
	/// </summary>
	public void ResetAllCD()
	{
		for(int i = 0; i < cd.Length; i++)
		{
			cd[i] = 0.01f;
		}
	}
	private void updateCooldowns()
	{
		for(int i = 0; i < cd.Length; i++)
		{
			if(cd[i] > 0)
			{
				cd[i] -= Time.deltaTime;
				if(cd[i] <= 0)
				{
					cooldownReady(i);
				}
			}
			else if(chargeMax[i] > 0 && chargeCD[i] < baseCD[i])
			{
				// Charge builds at one third of real time while the skill sits ready, up to about
				// its base cooldown.
				chargeCD[i] += Time.deltaTime / 3f;
			}
		}
	}

	//special functions for AI agents
	public void unitSetAutoMove(float x, float y)
	{
		// x is relative to facing; see unit_auto_movement.
		auto_move_x = x;
		auto_move_y = y;
	}
	/// <summary>
	/// Scales boss cooldowns by 1 minus bossBonusCDRperHero per extra player. baseCD is changed in
	/// place, so each call compounds.
	/// </summary>
	public void AdjustBossCDs()
	{
		if(playerCount <= 1)
		{
			return;
		}
		int minLength = Mathf.Min(baseCD.Length, cd.Length);
		if(minLength <= 0)
		{
			return;
		}
		// Example: with 3 players the multiplier is 1 - 2 × bossBonusCDRperHero.
		float multi = 1 - GSF.bossBonusCDRperHero * (playerCount - 1);
		for(int i = 0; i < minLength; i++)
		{
			baseCD[i] *= multi;
			cd[i] *= multi;
		}
	}
	//buffs

	public void updateBuffs()
	{
		if(allBuffs.Count > 0)
		{
			// Iterates backwards so removing an expired buff does not skip the next one.
			for(int i = allBuffs.Count - 1; i >= 0; i--)
			{
				allBuffs[i].duration -= Time.deltaTime;
				if(allBuffs[i].duration <= 0)
				{
					removeBuffAt(i);
				}
			}
		}
		// Flags are combined with OR, and damageTaken values are multiplied together, ignoring
		// zero or negative entries.
		if(buffChanged)
		{
			buffChanged = false;
			buffBonus = new Buff();
			if(allBuffs.Count > 0)
			{
				for(int i = allBuffs.Count - 1; i >= 0; i--)
				{
					if(allBuffs[i].isEndu)
					{
						buffBonus.isEndu = true;
					}
					if(allBuffs[i].isInvi)
					{
						buffBonus.isInvi = true;
					}
					if(allBuffs[i].damageTaken > 0)
					{
						buffBonus.damageTaken *= allBuffs[i].damageTaken;
					}
				}
			}
		}
	}
	/// <summary>
	/// Unknown buff names are printed and ignored.
	/// </summary>
	public void addBuff(string buffName, GameObject buffObj)
	{
		if(!AllSkills.b.ContainsKey(buffName))
		{
			print ("Buff '" + buffName + "' not found.");
			return;
		}
		if(allBuffs.Count > 0)
		{
			for(int i = 0; i < allBuffs.Count; i++)
			{
				// A buff with the same prefab already active is not stacked; its duration only
				// rises to the full duration when that is longer.
				if(allBuffs[i].prefabName == AllSkills.b[buffName].prefabName)
				{
					if(AllSkills.b[buffName].duration > allBuffs[i].duration)
					{
						allBuffs[i].duration = AllSkills.b[buffName].duration;
					}
					return;
				}
			}
		}
		// A copy is stored so the countdown does not change the shared definition in AllSkills.b.
		allBuffs.Add(GSF.copyBuff(AllSkills.b[buffName]));
		buffObj.transform.parent = gameObject.transform;
		allBuffObjs.Add(buffObj);
		buffChanged = true;
	}
	/// <summary>
	/// The buff object is taken before the lists shrink, so the index still points at the matching
	/// object.
	/// </summary>
	private void removeBuffAt(int i)
	{
		GameObject this_buffObj = allBuffObjs[i];
		allBuffs.RemoveAt(i);
		allBuffObjs.RemoveAt(i);
		GC_main.kill(this_buffObj);
		buffChanged = true;
	}
	/// <summary>
	/// Removes from the end so indices stay valid.
	/// </summary>
	public void RemoveAllBuffs()
	{
		if(allBuffs.Count <= 0)
		{
			return;
		}
		for(int i = allBuffs.Count-1; i >= 0; i--)
		{
			removeBuffAt(i);
    	}
	}

	//AI / AGENT FUNCTIONS
	private void MoveUnit()
	{
		// Uses the keys last stored by SetDirectionalKeys; they stay in effect until replaced.
		UNIT_move (input_key_right, input_key_down, input_key_left, input_key_up);
	}
	/// <summary>
	/// The AI or player input sets these, and Update reads them only while movement is allowed.
	/// </summary>
	public void SetDirectionalKeys(bool key_right, bool key_down, bool key_left, bool key_up)
	{
		input_key_right = key_right;
		input_key_down = key_down;
		input_key_left = key_left;
		input_key_up = key_up;
	}
}
