/*
 * Runs one computer-controlled unit. A coroutine ticks every loopStep seconds and calls AI_act,
 * which first handles one-shot requests (defend, basic attack, attack) and then, whenever its
 * cooldown has run out, prunes the enemy list, picks a target and runs a numbered behavior state.
 * Depending on the state, the unit tries a skill, wanders at random, or walks a grid path found by
 * breadth-first search. Awake caches components, and Start builds one zone per skill plus a danger
 * zone; a zone's index matches its slot in zoneTargets, which ZoneUnitEnters and ZoneUnitLeaves
 * keep up to date. All movement reaches obj_unit only through the AI_key flags passed to
 * SetDirectionalKeys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AI_unit : MonoBehaviour 
{
	/// <summary>
	/// Master switch: Loop, AI_act and most public entry points do nothing while this is false.
	/// </summary>
	public bool		AI_activated = true;
	/// <summary>
	/// When set, pathing treats destructible tiles as passable, and ZoneDestrEnters may queue a
	/// basic attack.
	/// </summary>
	public bool		killDestr;
	public bool		angerOnLife;
	
	/// <summary>
	/// Set only by changeBehavior. States 1 and 5 try to attack in place, 2 and 6 wander at random,
	/// 3 chases the target, 4 walks to the safest quadrant, and 7 is rest when no enemies remain.
	/// </summary>
	private int		behaviorState;
	/// <summary>
	/// The beh* values are percentages compared against Random.Range(0f, 100f), so 50 gives about
	/// an even chance.
	/// </summary>
	public float	behAnger		= 50f;
	/// <summary>
	/// Copy of behAnger taken in Awake, so changeAngerOnLife always scales the starting value
	/// instead of compounding its earlier results.
	/// </summary>
	private float	baseAnger		= 50f;
	public float	behCertainty	= 50f;
	public float	behLaziness		= 50f;
	/// <summary>
	/// Chance of picking a random target over the nearest one. Above 50 the unit also retargets
	/// whenever newTargetTimer runs out, and it ignores the combat callbacks.
	/// </summary>
	public float	behCraziness	= 50f;
	
	[HideInInspector]
	public bool		AI_key_right;
	[HideInInspector]
	public bool		AI_key_down;
	[HideInInspector]
	public bool		AI_key_left;
	[HideInInspector]
	public bool		AI_key_up;

	[HideInInspector]
	public bool		nextAttack;
	[HideInInspector]
	public bool		nextBasicAttack;
	[HideInInspector]
	public bool		nextDefend;
	
	[HideInInspector]
	public bool		allowSkills		= true;

	[HideInInspector]
	public GameObject target;
	/// <summary>
	/// Time gathered since the last behavior decision, so the timers in actBehavior lose no time
	/// while act_CD blocks a tick.
	/// </summary>
	private float	deltaSum;
	/// <summary>
	/// Only filled through GC_main.AI_set_enemy_list in change_room; this class only ever removes
	/// entries.
	/// </summary>
	private List<GameObject>	enemies		= new List<GameObject>();
	/// <summary>
	/// Waypoints in tile coordinates, taken from the front by get_next_loc.
	/// </summary>
	private List<Point>			attack_locs	= new List<Point>();
	
	/// <summary>
	/// (-1,-1) marks "no waypoint", in which case AI_move heads for target instead.
	/// </summary>
	private Vector2	target_pos			= new Vector2(-1,-1);
	/// <summary>
	/// Seconds until AI_act may make its next decision; refilled at the end of each decision
	/// according to the state.
	/// </summary>
	private float	act_CD				= 0;
	private float	act_airCombo		= 0.07f;
	private float	act_stepMin			= 0.08f;
	private float	act_stepMax			= 0.16f;
	private float	act_stepRanMin		= 0.2f;
	private float	act_stepRanMax		= 0.4f;
	private float	loopStep			= 0.05f;
	
	/// <summary>
	/// States 1 and 2 keep this 1–2 s, states 5 and 6 keep it 0.4 s, and the others keep it 2.5–5
	/// s.
	/// </summary>
	private float	changeStateTimer	= 0f;
	private float	changeStateCerMin	= 2.5f;
	private float	changeStateCerMax	= 5f;
	private float	changeStateRanMin	= 1f;
	private float	changeStateRanMax	= 2f;
	private float	changeStateShort	= 0.4f;
	
	/// <summary>
	/// Minimum time a chosen target is kept before checkNewTarget or the craziness retarget may
	/// replace it.
	/// </summary>
	private float	newTargetTimer		= 0f;
	private float	newTargetStepMin	= 2.5f;
	private float	newTargetStepMax	= 5f;
	private float	newPathTimer		= 0f;
	private float	newPathStepMin		= 1f;
	private float	newPathStepMax		= 2f;
	
	/// <summary>
	/// Arrival tolerances for AI_move: a wide x band and a narrow y band around an enemy, and 0.2
	/// on both axes around a waypoint.
	/// </summary>
	private float	dist_melee_x		= 0.9f;
	private float	dist_melee_y		= 0.2f;
	private float	dist_pos			= 0.2f;
	
	private int		tiles_width;
	private int		tiles_height;
	
	// zoneTargets
	private List<GameObject>			zones			= new List<GameObject>();
	[HideInInspector]
	public List<List<GameObject>>	zoneTargets		= new List<List<GameObject>>();
	
	// Combat Ignore and Group
	private bool	ignoreAbyss			= false;
	/// <summary>
	/// ignoreDestrOriginal keeps the value from Start, because find_defensive_path clears
	/// ignoreDestr and checkNewPath puts it back.
	/// </summary>
	private bool	ignoreDestr			= false;
	private bool	ignoreDestrOriginal = false;
	/// <summary>
	/// Skills that TryCombo tries in order, stopping at the first that fires.
	/// </summary>
	private string[]groundCombo;
	[HideInInspector]
	public string[]	skillName;
	[HideInInspector]
	public string[]	skillGroupName;
	
	// - - -
	
	// Flags
	private bool	ini_done			= false;
	
	// Global and Neighbor Object Components
	private s2df_main_cam	GC_main;
	private obj_unit		GC_unit;
	private AnimationController GC_Animation;
	
	// Self-reference
	Transform	tform;
	
	// - -
	
	void Awake()
	{
		// Needs an s2df_main_cam component on the main camera; GC_unit and GC_Animation may be
		// null, which several methods check for.
		GC_main			= Camera.main.GetComponent<s2df_main_cam>();
		GC_unit			= GetComponent<obj_unit>();
		GC_Animation	= GetComponent<AnimationController>();
		
		tform			= transform;
		
		baseAnger		= behAnger;
	}
	
	void Start()
	{
		// Lets change_room call Start early without building the zones twice.
		if(ini_done) return;
		
		tiles_width		= GC_main.tiles_width;
		tiles_height	= GC_main.tiles_height;
		
		ZoneSkillIni();
		
		// Floating units pass over both abyss and destructible tiles when pathing.
		if(GC_unit &&  GC_unit.UNIT_floating)
		{
			ignoreAbyss			= true;
			ignoreDestr			= true;
			ignoreDestrOriginal	= true;
		}
		if(killDestr)
		{
			ignoreDestr			= true;
			ignoreDestrOriginal	= true;
		}
		
		groundCombo		= new string[]{"buff_boss_block", "buff_block", GC_unit.attackName};
		
		ini_done	= true;
	}
	
	public void Reset()
	{
		// Nothing is built before the first Start, so there is nothing to tear down.
		if(!ini_done) return;
		
		// The old zones go, so Start builds them anew with indices that match zoneTargets.
		foreach(GameObject zone in zones)
		{
			Destroy(zone);
		}
		zones.Clear();
		zoneTargets.Clear();
		ini_done	= false;
	}
	
	void OnEnable()
	{
		// Each enable starts a Loop coroutine, which then ticks the AI until it is stopped.
		StartCoroutine("Loop");	
	}
	
	IEnumerator Loop()
	{
		while(true)
		{
			// Waits first, then passes the fixed loopStep as elapsed time rather than measuring
			// the real interval.
			yield return new WaitForSeconds(loopStep);
			if(AI_activated) AI_act(loopStep);
		}
	}
	
	public void change_room()
	{
		// Makes sure zones and tile sizes exist before the first room's state is set up.
		if(!ini_done) Start();
		if(!AI_activated) return;
		
		attack_locs			.Clear();
		AI_pause();
		
		enemies				.Clear();
		// The only source of enemies: the cleared list is handed to GC_main to fill for this unit.
		GC_main.AI_set_enemy_list(gameObject, enemies);
		
		deltaSum			= 0;
		act_CD				= 0;
		changeStateTimer	= 0;
		newTargetTimer		= 0;
		newPathTimer		= 0;
		
		nextDefend			= false;
		nextBasicAttack		= false;
		nextAttack			= false;
		
		// Zeroed timers plus a fresh roll mean the unit decides straight away on its first tick in
		// the new room.
		changeBehavior(0);
	}
	
	void updateEnemyList()
	{
		if(enemies.Count <= 0) return;	// no enemies, do nothing
		
		// Walks backwards so that removing an entry does not skip the one after it.
		for(int i=enemies.Count-1; i>=0; --i)
		{
			GameObject obj = enemies[i];
			if(!GSF.isActive(obj)) 
			{
				enemies.Remove(obj);
				continue;
			}
		}
	}
	
	void set_target()
	{
		if(enemies.Count <= 0) return;
		
		// Example: with behCraziness 20, a roll of 15 picks a random enemy and a roll of 60 picks
		// the nearest one.
		newTargetTimer = Random.Range(newTargetStepMin, newTargetStepMax);
		float percentage = Random.Range(0f, 100f);
		if(percentage <= behCraziness)
		{
			setRandomTarget();
		}
		else
		{
			setNearestTarget();
		}
	}
	
	void setNearestTarget()
	{
		if(enemies.Count <= 0) return;
		
		// The large start value lets any enemy win the first comparison. Because the test is
		// strict and the loop runs backwards, equal distances keep the enemy with the higher
		// index.
		float  minDist	= 999999f;
		Vector2 myPos	= new Vector2(tform.position.x, tform.position.y);
		
		for(int i=enemies.Count-1; i>=0; --i)
		{
			GameObject obj = enemies[i];
			Vector2 	objPos = new Vector2(obj.transform.position.x, obj.transform.position.y);
			
			float enemyDist = Vector2.Distance(myPos, objPos);
			if(enemyDist < minDist) {
				minDist = enemyDist;
				target = obj;
			}
		}
	}
	
	void setRandomTarget()
	{
		if(enemies.Count <= 0) return;
		
		// The integer overload excludes the upper bound, so the index lies in 0 to Count-1.
		int randID = Random.Range(0, enemies.Count);
		
		target = enemies[randID];
	}
	
	void checkNewTarget(GameObject obj)
	{
		// A recent target is kept until the retarget timer expires, so hits taken or dealt cannot
		// switch targets every tick.
		if(newTargetTimer > 0) return;
			
		newTargetTimer = Random.Range(newTargetStepMin, newTargetStepMax);
		target = obj;
	}
	
	void changeBehavior(int newState)
	{
		// Negative values choose only between the idle states, 1 or 2, by laziness. Zero first
		// rolls certainty: on success anger picks 3 or 4, otherwise laziness picks 1 or 2.
		// Positive values are used as given. Example: with every trait at 50, states 3 and 4 each
		// come up 25% of the time, and 1 and 2 share the rest.
		if(newState < 0)
		{
			float ranLazy	= Random.Range(0f, 100f);
			behaviorState	= ranLazy <= behLaziness? 1 : 2;
		}
		else if(newState == 0)
		{
			float ranCert = Random.Range(0f, 100f);
			
			if(ranCert <= behCertainty)
			{
				ranCert			= Random.Range(0f, 100f);
				behaviorState	= ranCert <= behAnger? 3: 4;
			}
			else
			{
				float ranLazy	= Random.Range(0f, 100f);
				behaviorState	= ranLazy <= behLaziness? 1 : 2;
			}
		}
		else
		{
			behaviorState		= newState;
		}
		
		if(behaviorState <= 2)
		{
			changeStateTimer = Random.Range(changeStateRanMin, changeStateRanMax);
		}
		else if(behaviorState == 5 || behaviorState == 6)
		{
			changeStateTimer = changeStateShort;
		}
		else
		{
			changeStateTimer = Random.Range(changeStateCerMin, changeStateCerMax);
		}
		
		if(behaviorState == 5)
		{
			// State 5 also shortens the next decision delay to the air-combo step.
			act_CD = act_airCombo;
		}
	}
	
	void actBehavior(float deltaSum)
	{
		changeStateTimer	-= deltaSum;
		// When the state's time runs out, a fresh roll replaces the state before this tick's
		// action.
		if(changeStateTimer <= 0) changeBehavior(0);
		
		if(newTargetTimer > 0)
		{
			newTargetTimer -= deltaSum;
		}
		else if(behCraziness > 50f)
		{
			set_target();
		}
		
		// State 7 falls into the last branch, but it is only set when no enemies remain, and that
		// case returns before this method runs.
		if(behaviorState <= 1 || behaviorState == 5)
		{
			tryAttack(false);
			AI_pause();
		}
		else if(behaviorState == 2 || behaviorState == 6)
		{
			AI_random();
		}
		else
		{		
			checkNewPath(deltaSum);
			AI_move();
		}
	}
	
	bool AllowSkillsBehavior()
	{
		// Skills are allowed in every state except idle (1 and 2) and rest (7).
		if(behaviorState == 3 || behaviorState == 4 || behaviorState == 5 || behaviorState == 6)
			return true;
		else
			return false;
	}
	
	public void changeAngerOnLife(float percHP)
	{
		if(!angerOnLife) return;
		
		float ratio		= 1f;
		
		// percHP is compared as a 0–100 value. Example: baseAnger 50 at 30% health uses the ratio
		// 0.45, giving behAnger 22.5, so changeBehavior picks the chase state 3 less often than
		// the defensive state 4.
		if(percHP >= 75)
		{
			ratio		= 1f;
		}
		else if(percHP >= 50)
		{
			ratio		= 0.7f;
		}
		else if(percHP >= 25)
		{
			ratio		= 0.45f;
		}
		else if(percHP >= 10)
		{
			ratio		= 0.2f;
		}
		else
		{
			ratio		= 0.05f;
		}
		
		behAnger		= baseAnger * ratio;
	}
	
	// ZONES - - - - - - - - - -
	void ZoneSkillIni()
	{
		// Without obj_unit there is no skill list, so neither skill zones nor the danger zone are
		// made, and tryAttack bails out on the empty zoneTargets.
		if(!GC_unit) return;
		
		ZSI_skill();
		ZSI_danger();
	}
	
	void ZSI_skill()
	{
		// One extra slot for the basic attack. Example: 3 skills fill indices 0–2, and attackName
		// goes into index 3.
		skillName		= new string[GC_unit.skillName.Length + 1];
		skillGroupName	= new string[GC_unit.skillName.Length + 1];
		
		for(int i=0; i<skillName.Length; ++i)
		{
			if(i == skillName.Length-1)
			{
				skillName[i] = GC_unit.attackName;
			}
			else
			{
				skillName[i] = GC_unit.skillName[i];
			}
		}
		
		for(int i=0; i<skillName.Length; ++i)
		{
			string thisSkillName	= skillName[i];
			// A skill missing from AllSkills is logged and gets no zone and no zoneTargets entry.
			if(!AllSkills.s.ContainsKey(thisSkillName))
			{
				print("Skill '" + thisSkillName + "' not found.");
				continue;
			}
			
			skillGroupName[i]		= AllSkills.s[thisSkillName].groupName;
			
			if(AllSkills.s[thisSkillName].events.Length <= 0)
			{
				// A null placeholder keeps the zone indices in step with the skill indices.
				zones	.Add(null);
				zoneTargets.Add(new List<GameObject>());
				continue;
			}
				
			bool foundFirstEvent	= false;
			// Only the first "magnet" or "shot" event of a skill gets a zone. Its index is read
			// from zones.Count before the Add, so it equals the slot it lands in.
			for(int e=0; e<AllSkills.s[thisSkillName].events.Length; ++e)
			{
				Events thisEvent	 = AllSkills.s[thisSkillName].events[e];
				if(thisEvent.action == "magnet" || thisEvent.action == "shot")
				{
					GameObject zone	= GSF.createZone(gameObject, thisEvent.name, 
													 tform.position.x, tform.position.y, thisEvent.action);
					if(zone.GetComponent<Zone>())
						zone.GetComponent<Zone>().index	= zones.Count;
					
					zones	.Add(zone);
					zoneTargets.Add(new List<GameObject>());
					
					foundFirstEvent	= true;
					break;
				}
			}
			
			if(!foundFirstEvent)
			{
				zones	.Add(null);
				zoneTargets.Add(new List<GameObject>());
			}
		}
	}
	
	void ZSI_danger()
	{
		// Added after every skill zone and without a zoneTargets list, so its index equals
		// zoneTargets.Count and the range checks in ZoneUnitEnters and ZoneUnitLeaves ignore it.
		GameObject zone	= GSF.createZone(gameObject, "dangerZone", tform.position.x, tform.position.y, "danger");
		if(zone.GetComponent<Zone>())
			zone.GetComponent<Zone>().index	= zones.Count;
		
		zones	.Add(zone);
	}
	
	public void ResetZones()
	{
		// Rebuilds the zones in place; unlike Reset, it leaves ini_done set.
		foreach(GameObject zone in zones)
		{
			Destroy(zone);
		}
		zones.Clear();
		zoneTargets.Clear();
		
		ZoneSkillIni();
	}
	
	public void ZoneUnitEnters(GameObject obj, int i)
	{
		// Rejects the danger zone's index and any index left over from before a rebuild.
		if(i < 0 || i >= zoneTargets.Count) return;
			
		if(!zoneTargets[i].Contains(obj))
			zoneTargets[i].Add(obj);
		
		// Only the current target entering a zone queues an attack for the next AI_step.
		if(GSF.isActive(target) && obj == target)
			nextAttack	= true;
	}
	
	public void ZoneUnitLeaves(GameObject obj, int i)
	{
		if(i < 0 || i >= zoneTargets.Count) return;
		
		if(zoneTargets[i].Contains(obj))
			zoneTargets[i].Remove(obj);
	}
	
	public void ZoneDestrEnters(GameObject obj, int i)
	{
		if(!AI_activated) return;
		if(!killDestr) return;
		// Reacts only in the basic-attack zone (the last skill slot) and never while in the
		// defensive state 4.
		if(i != skillName.Length-1) return;
		if(behaviorState == 4) return;
		
		nextBasicAttack	= true;
	}
	
	void tryAttack(bool escape)
	{
		if(!AI_activated) return;
		if(zoneTargets.Count <= 0) return;
		if(!GC_unit) return;
		if(!GC_Animation) return;
		if(!AllowSkillsBehavior()) return;
		
		if(!allowSkills)
		{
			TryCombo(false);
			return;
		}
		
		// Per zone, targets counts units that are neither items, nor isGrounded, nor above 1.1 ×
		// GSF.max_hit_z. groundT adds isGrounded units to that count, and airT adds the high ones
		// instead. Example: an item, a grounded unit and a standing unit in one zone give targets
		// 1 and groundT 2.
		int[]	targets		= new int[zoneTargets.Count];
		for(int i=0; i<zoneTargets.Count; ++i)
			targets[i]	= 0;
		
		int[]	airT		= new int[zoneTargets.Count];
		for(int i=0; i<zoneTargets.Count; ++i)
			airT[i]		= 0;
		
		int[]	groundT		= new int[zoneTargets.Count];
		for(int i=0; i<zoneTargets.Count; ++i)
			groundT[i]	= 0;
			
		int generalT		= 0;
		int generalAirT		= 0;
		int generalGroundT	= 0;
		
		for(int i=0; i<zoneTargets.Count; ++i)
		{
			if(zoneTargets[i].Count <= 0) continue;
			
			int 			thisTargets	= zoneTargets[i].Count;
			int 			thisAirT	= zoneTargets[i].Count;
			int 			thisGroundT	= zoneTargets[i].Count;
			
			for(int e=zoneTargets[i].Count-1; e>=0; e--)	// enemies selection
			{
				if(!GSF.isActive(zoneTargets[i][e]))
				{
					// Inactive entries are pruned from the zone list while they are counted.
					zoneTargets[i].Remove(zoneTargets[i][e]);
					thisTargets--;
					thisAirT--;
					thisGroundT--;
					continue;
				}
				
				AnimationController	targetAni	= zoneTargets[i][e].GetComponent<AnimationController>();
				if(!targetAni)				// not AnimationController? It is an Item
				{
					thisTargets--;
					thisAirT--;
					thisGroundT--;
				}
				else if(targetAni.isGrounded)				// Zgrounded flag == True
				{
					thisTargets--;
					thisAirT--;
				}
				else if(targetAni.air_z > GSF.max_hit_z * 1.1f)	// Zgrounded flag == False, air_z high
				{
					thisTargets--;
					thisGroundT--;
				}
			}
			targets[i]	= thisTargets;
			generalT	+= thisTargets;
			
			groundT[i]	= thisGroundT;
			generalGroundT+= thisGroundT;
			
			airT[i]		= thisAirT;
			generalAirT	+= thisAirT;
		}
		
		if(generalT > 0) // act normally, use skills on enemies in hit range
		{
			for(int i=0; i<zoneTargets.Count; ++i)
			{
				if(	targets[i] <= 0) continue;
				
				// Zones are tried in index order, and the first skill or attack that fires ends
				// the attempt.
				if(TrySkillOrAttack(i)) return;
			}
		}
		else if(generalGroundT > 0)	// use skills that hit grounded enemies
		{
			for(int i=0; i<zoneTargets.Count; ++i)
			{
				if(	groundT[i] <= 0) continue;
				// With only grounded units in reach, only zones marked HitGrounded are used.
				if(!zones[i].GetComponent<Zone>().HitGrounded) continue;
				
				if(TrySkillOrAttack(i)) return;
			}
		}
		
		// No skill available
		changeBehavior(6);
	}
	
	bool TrySkillOrAttack(int i)
	{
		// The last zoneTargets slot belongs to the basic attack; every other slot is a skill
		// index.
		if(i == zoneTargets.Count-1)
		{
			return GC_unit.unitUseAttack();
		}
		else
		{
			return GC_unit.unitTrySkill(i);
		}
	}
	
	bool CheckSkillSpam()
	{
		if(!AI_activated) return false;
		if(!GC_unit) return false;
		if(!GC_Animation) return false;
		if(!allowSkills) return false;
		
		// Tries, in index order, every skill flagged in spamSkill up to the shorter of the two
		// arrays, and stops at the first that fires.
		if(GC_unit.spamSkill.Length <= 0 || GC_unit.baseCD.Length <= 0) return false;
		
		int length	= Mathf.Min(GC_unit.spamSkill.Length, GC_unit.baseCD.Length);
		for(int i=0; i<length; ++i)
		{
			if(!GC_unit.spamSkill[i]) continue;
			
			if(GC_unit.unitTrySkill(i)) return true;
		}
		return false;
	}
	
	public void Danger()
	{
		// Only sets a flag; tryDefend runs on the next AI_step and comes before any attack
		// request.
		nextDefend	= true;
	}
	
	void tryDefend()
	{
		if(!AI_activated) return;
		if(!GC_unit) return;
		if(!GC_Animation) return;
		if(!AllowSkillsBehavior()) return;
		
		if(!allowSkills)
		{
			TryCombo(true);
			return;
		}
		
		// A length mismatch is only logged; the loop below uses the shorter length.
		if(skillName.Length != skillGroupName.Length)
			print("Danger(): Different skillName lengths...");
		
		int length	= Mathf.Min(skillName.Length, skillGroupName.Length);
		if(length > 0)
		{
			for(int i=0; i<length; ++i)
			{
				// Only slots whose group name contains the letter "d" are tried here; the last
				// slot is the basic attack.
				if(skillGroupName[i].IndexOf("d") < 0) continue;
				
				if(i == length-1)
				{
					if(GC_unit.unitUseAttack()) return;
				}
				else
				{
					if(GC_unit.unitTrySkill(i)) return;
				}
			}
		}
	}
	
	void TryCombo(bool danger)
	{
		if(!GC_Animation) return;
		
		// Acts only while the animation state is "grounded"; otherwise nothing fires.
		if(GC_Animation.atAni == "grounded")
		{
			for(int s=0; s<groundCombo.Length; ++s)
			{
				if(GC_unit.unitTrySkill(groundCombo[s])) break;
			}
		}
	}
	
	public void CombatBeingAttacked(GameObject caster)
	{
		if(!AI_activated) return;
		// Retargeting on combat applies only to units with craziness of 50 or less, and
		// checkNewTarget's timer can still block it.
		if(behCraziness > 50f) return;
		
		checkNewTarget(caster);
	}
	
	public void CombatIAttacked(GameObject victim)
	{
		if(!AI_activated) return;
		if(behCraziness > 50f) return;
		
		checkNewTarget(victim);
	}
	
	// AI behavior - - - - - -
	void AI_act(float delta)
	{
		// Called from Loop each tick. AI_step runs every tick; the slower decision part runs only
		// after act_CD has run out. Example: with act_CD 0.12 and a step of 0.05, the third tick
		// acts with deltaSum 0.15.
		if(!AI_activated)
		{
			return;
		}
		
		deltaSum 		+= delta;
		act_CD			-= delta;
		
		// Runs before the cooldown check so zone and danger requests get an answer within one loop
		// step.
		AI_step();
		
		// CD to AI participations
		if(act_CD > 0) 
		{
			return;
		}
		
		updateEnemyList();
		if(enemies.Count <= 0)
		{
			// Enters rest only once, so the path and keys are not cleared again on every later
			// tick.
			if(behaviorState != 7) AI_rest();
			return;
		}
		
		// A lost target is replaced before acting; with no enemies left, this line is never
		// reached.
		if(!GSF.isActive(target)) set_target();
		
		actBehavior(deltaSum);
		
		if(behaviorState == 2)
		{
			act_CD	= Random.Range(act_stepRanMin, act_stepRanMax);
		}
		else if(behaviorState == 5)
		{
			act_CD	= act_airCombo;
		}
		else
		{
			act_CD	= Random.Range(act_stepMin, act_stepMax);
		}
		
		deltaSum	= 0;
	}
	
	void AI_step()
	{
		// Priority is defend, then spam skills, then a basic attack request, then a general attack
		// request. All flags are cleared afterwards, so a request that was not handled is dropped.
		if(nextDefend)
		{
			tryDefend();
		}
		else if(!CheckSkillSpam())
		{
			if(nextBasicAttack)
			{
				GC_unit.unitUseAttack();
			}
			else if(nextAttack)
			{
				tryAttack(true);
			}
		}
		
		nextDefend		= false;
		nextBasicAttack	= false;
		nextAttack		= false;
	}
	
	void AI_move()
	{
		Vector2	tPos;
		float xDist, yDist;
		int targetType;
		// A pending waypoint takes precedence over the target itself and uses the tighter
		// tolerance on both axes.
		if(target_pos != new Vector2(-1,-1))
		{
			tPos		= target_pos;
			targetType	= 1;
			xDist		= dist_pos;
			yDist		= dist_pos;
		}
		else if(GSF.isActive(target))
		{
			tPos		= new Vector2(target.transform.position.x, target.transform.position.y);
			targetType	= 2;
			xDist		= dist_melee_x;
			yDist		= dist_melee_y;
		}
		else
		{
			return;
		}
		
		// An axis counts as arrived when float_eq accepts the pair within that axis's tolerance,
		// and both of its keys are then released.
		if(GC_main.float_eq(tform.position.x, tPos.x, xDist))
		{
			AI_key_right= false;
			AI_key_left	= false;
		}
		else
		{
			// Example: at x 5 with a target at 5.5 and tolerance 0.2, 4.8 < 5.5, so the unit
			// presses right.
			if(tform.position.x - xDist < tPos.x)
			{
				AI_key_right= true;
				AI_key_left	= false;
			}
			else
			{
				AI_key_right= false;
				AI_key_left	= true;
			}
		}
		
		if(GC_main.float_eq(tform.position.y, tPos.y, yDist))
		{
			AI_key_up	= false;
			AI_key_down	= false;
		}
		else
		{
			if(tform.position.y - yDist < tPos.y)
			{
				AI_key_up	= true;
				AI_key_down	= false;
			}
			else
			{
				AI_key_up	= false;
				AI_key_down	= true;
			}
		}
		
		// With no key pressed the unit has arrived. At a waypoint it pops the next one and clears
		// act_CD so it moves on at once; at an enemy it tries to attack.
		if(!AI_key_right && !AI_key_down && !AI_key_left && !AI_key_up)
		{
			if(targetType == 1)		// pos
			{
				get_next_loc();
				act_CD = 0;
			}
			else if(targetType == 2) // enemy
			{
				tryAttack(true);
			}
		}
		
		GC_unit.SetDirectionalKeys(AI_key_right, AI_key_down, AI_key_left, AI_key_up);
	}
	
	void AI_rest()
	{
		// State 7 keeps actBehavior's movement branch idle, since AI_act returns early while there
		// are no enemies.
		changeBehavior(7);
		attack_locs.Clear();
		AI_pause();
	}
	
	void AI_pause()
	{
		AI_key_right= false;
		AI_key_left	= false;
		AI_key_up	= false;
		AI_key_down	= false;
		
		GC_unit.SetDirectionalKeys(AI_key_right, AI_key_down, AI_key_left, AI_key_up);
	}
	 
	void AI_random()
	{
		bool nextRight	= true;
		bool nextDown	= false;
		bool nextLeft	= false;
		bool nextUp		= false;
		
		// Up to 10 random picks. Left can only be pressed when right is not, and up only when down
		// is not, so opposite keys never both press. Picks with no key pressed, or matching the
		// current keys, are rerolled; after 10 failures the last pick is used anyway.
		for(int attempt = 0; attempt < 10; ++attempt)
		{
			int ran		= Random.Range(0,2);
			nextRight	= ran == 0? false: true;
			
			ran			= Random.Range(0,2);
			nextDown	= ran == 0? false: true;
			
			ran			= Random.Range(0,2);
			nextLeft	= ran == 0? false: !nextRight;
			
			ran			= Random.Range(0,2);
			nextUp		= ran == 0? false: !nextDown;
			
			if(!nextRight && !nextDown && !nextLeft && !nextUp) continue;	// ignore 4-center
			if(nextRight == this.AI_key_right && nextLeft == this.AI_key_left && 
			   nextUp == this.AI_key_up && nextDown == this.AI_key_down) continue;	// ignore duplicated
			
			break;
		}
		
		AI_key_right	= nextRight;
		AI_key_left		= nextLeft;
		AI_key_up		= nextUp;
		AI_key_down		= nextDown;
		GC_unit.SetDirectionalKeys(AI_key_right, AI_key_down, AI_key_left, AI_key_up);
	}
	
	// Pathfind - - - - - - - - - - - - - -
	void get_next_loc()
	{
		// Turns the next tile waypoint into a world position, or sets the no-waypoint marker when
		// the queue is empty.
		if(attack_locs.Count > 0)
		{
			target_pos = GC_main.get_real_pos(attack_locs[0]);
			attack_locs.RemoveAt(0);
		}
		else
		{
			target_pos = new Vector2(-1, -1);
		}
	}
	
	void checkNewPath(float deltaSum)
	{
		newPathTimer -= deltaSum;
		// A new path is sought only when the timer has run out and at most one waypoint is left.
		if(newPathTimer > 0) return;
		
		if(attack_locs.Count > 1) return;
		
		// Restores the value that find_defensive_path may have cleared on its last run.
		ignoreDestr 	= ignoreDestrOriginal;
		
		if(behaviorState == 3)
		{
			find_path_to_object(target);
		}
		else if(behaviorState == 4)
		{
			find_defensive_path();
		}
		
		newPathTimer = Random.Range(newPathStepMin, newPathStepMax);
	}
	
	void find_path_to_object(GameObject obj)
	{
		if(!GSF.isActive(obj)) return;

		Vector2 my_pos	= new Vector2(tform.position.x, tform.position.y);
		Vector2 target_pos	= new Vector2(obj.transform.position.x, obj.transform.position.y);
		
		// Passing false means a clear straight route adds no waypoint, so AI_move chases the
		// object itself.
		find_path(GC_main.get_tile_pos(my_pos), GC_main.get_tile_pos(target_pos), false);
	}
	
	void find_path_to_loc(Point target_loc)
	{
		Vector2 my_pos	= new Vector2(tform.position.x, tform.position.y);
		
		// Passing true keeps the destination tile as a waypoint even when the route is straight.
		find_path(GC_main.get_tile_pos(my_pos), target_loc, true);
	}
	
	void find_defensive_path()
	{
		// Scores the four room quadrants and heads for the cheapest one. A quadrant's number adds
		// 1 past half the width and 2 past half the height.
		int arr_pos		= GC_main.get_current_arr_pos();
		if(arr_pos < 0) return;
		
		// Destructibles count as obstacles for the scan and the path that follow.
		ignoreDestr		= false;
		
		int[]	enList		= new int[4];
		int[]	abyssList	= new int[4];
		int[]	destrList	= new int[4];
		int[]	weightList	= new int[4];
		
		for(int i=0; i<enList.Length; ++i)
		{
			enList[i] 		= 0;
			abyssList[i]	= 0;
			destrList[i]	= 0;
			weightList[i]	= 0;
		}
		
		foreach(GameObject obj in enemies)
		{
			// quadrants
			int quad		= 0;
			Point loc		= GC_main.get_tile_pos(new Vector2(obj.transform.position.x, obj.transform.position.y));
			if(loc.x > tiles_width/2)	quad += 1;
			if(loc.y > tiles_height/2)	quad += 2;
			
			enList[quad]	+= 1;
		}
		
		GameObject 	myRoom		= GC_main.get_current_room_obj();
		if(myRoom != null)
		{
			foreach(Transform t in myRoom.transform)
			{
				GameObject child	= t.gameObject;
				if(child.tag != "abyss" && child.tag != "destr") continue;
				
				int quad		= 0;
				Point loc		= GC_main.get_tile_pos(new Vector2(child.transform.position.x, child.transform.position.y));
				if(loc.x > tiles_width/2)	quad += 1;
				if(loc.y > tiles_height/2)	quad += 2;
				
				if(child.tag == "abyss")
				{
					abyssList[quad]		+= 1;
				}
				else if(child.tag == "destr")
				{
					destrList[quad]		+= 1;
				}
			}
		}
		
		for(int i=0; i<weightList.Length; ++i)
		{
			weightList[i]	+= enList[i] * 100;
			weightList[i]	+= abyssList[i] * 2;
			weightList[i]	+= destrList[i] * 1;
			
			// quadrants near me, ignore me, ignore near
			if(i == 0 || i == 3)
			{
				weightList[i]	+= enList[2] * 20;
				weightList[i]	+= enList[1] * 20;
			}
			else
			{
				weightList[i]	+= enList[0] * 20;
				weightList[i]	+= enList[3] * 20;
			}
		}
		
		int	myQuad				= 0;
		Point myLoc				= GC_main.get_tile_pos(new Vector2(tform.position.x, tform.position.y));
		if(myLoc.x > tiles_width/2)	myQuad += 1;
		if(myLoc.y > tiles_height/2)myQuad += 2;
		
		// Starting from my own quadrant means a tie with it keeps the unit where it is.
		int	lowestQuad			= myQuad;
		for(int i=0; i<weightList.Length; ++i)
		{
			if(weightList[i] < weightList[lowestQuad])
				lowestQuad = i;
		}
		
		// Used as the destination if the scan finds no walkable tile.
		Point walk_loc = new Point(1,1);
		
		// find first walkable tile, scanning from the corner of the chosen quadrant
		if(lowestQuad == 0)			// right-down
		{
			int widthStep	= 1;
			int heightStep	= 1;
			int widthStart	= 0;
			int heightStart	= 0;
			int widthEnd	= tiles_width-1;
			int heightEnd	= tiles_height-1;
			
			for(int y=heightStart; y != heightEnd; y+=heightStep)
				for(int x=widthStart; x != widthEnd; x+=widthStep)
				{
					if(GC_main.tile_walkable(arr_pos, x, y, ignoreAbyss, ignoreDestr))
					{
						walk_loc.x			= x;
						walk_loc.y			= y;
						// Setting y one step before heightEnd makes the outer increment hit
						// heightEnd and end both loops. The end row and end column are never
						// scanned.
						y					= heightEnd - heightStep;
						break;
					}
				}
		}
		else if(lowestQuad == 1)	// left-down
		{
			int widthStep	= -1;
			int heightStep	= 1;
			int widthStart	= tiles_width-1;
			int heightStart	= 0;
			int widthEnd	= 0;
			int heightEnd	= tiles_height-1;
			
			for(int y=heightStart; y != heightEnd; y+=heightStep)
				for(int x=widthStart; x != widthEnd; x+=widthStep)
				{
					if(GC_main.tile_walkable(arr_pos, x, y, ignoreAbyss, ignoreDestr))
					{
						walk_loc.x			= x;
						walk_loc.y			= y;
						y					= heightEnd - heightStep;
						break;
					}
				}
		}
		else if(lowestQuad == 2)	// right-up
		{
			int widthStep	= 1;
			int heightStep	= -1;
			int widthStart	= 0;
			int heightStart	= tiles_height-1;
			int widthEnd	= tiles_width-1;
			int heightEnd	= 0;
			
			for(int y=heightStart; y != heightEnd; y+=heightStep)
				for(int x=widthStart; x != widthEnd; x+=widthStep)
				{
					if(GC_main.tile_walkable(arr_pos, x, y, ignoreAbyss, ignoreDestr))
					{
						walk_loc.x			= x;
						walk_loc.y			= y;
						y					= heightEnd - heightStep;
						break;
					}
				}
		}
		else						// left-up
		{
			int widthStep	= -1;
			int heightStep	= -1;
			int widthStart	= tiles_width-1;
			int heightStart	= tiles_height-1;
			int widthEnd	= 0;
			int heightEnd	= 0;
			
			for(int y=heightStart; y != heightEnd; y+=heightStep)
				for(int x=widthStart; x != widthEnd; x+=widthStep)
				{
					if(GC_main.tile_walkable(arr_pos, x, y, ignoreAbyss, ignoreDestr))
					{
						walk_loc.x			= x;
						walk_loc.y			= y;
						y					= heightEnd - heightStep;
						break;
					}
				}
		}
		
		find_path_to_loc(walk_loc);
	}
	
	bool direct_way_possible(int arr_pos, Point my_loc, Point target_loc)
	{
		// Walks one tile at a time, x first and then y, for at most 30 steps, failing on the first
		// tile that is not walkable. Example: (2,2) to (4,3) checks (3,2), (4,2) and (4,3), and
		// succeeds on the fourth pass.
		Point tracker	= new Point(my_loc.x, my_loc.y);
		
		for(int a=0; a<30; ++a)
		{
			int new_x	= tracker.x;
			int new_y	= tracker.y;
			
			if(new_x > target_loc.x) new_x--;
			else if(new_x < target_loc.x) new_x++;
			else if(new_y > target_loc.y) new_y--;
			else if(new_y < target_loc.y) new_y++;
			else return true;
			
			if(!GC_main.tile_walkable(arr_pos, new_x, new_y, ignoreAbyss, ignoreDestr))
				return false;
			else
			{
				tracker.x	= new_x;
				tracker.y	= new_y;
			}
		}
		
		return false;
	}
	
	void find_path(Point my_loc, Point target_loc, bool forceTargetLoc)
	{
		int arr_pos				= GC_main.get_current_arr_pos();
		if(arr_pos < 0) return;
		
		attack_locs				.Clear();
		
		if(direct_way_possible(arr_pos, my_loc, target_loc))
		{
			// With no forced destination the queue stays empty, so get_next_loc clears target_pos
			// and AI_move chases the target directly.
			if(forceTargetLoc) attack_locs.Add(target_loc);
			
			get_next_loc();
			return;
		}
		
		attack_locs				= find_key_points(my_loc, target_loc, arr_pos);
		if(attack_locs.Count <= 0)
		{
			// An unreachable destination drops the unit into an idle state, 1 or 2, chosen by
			// laziness.
			changeBehavior(-1);
			return;
		}
		
		get_next_loc();
	}
	
	List<Point> find_key_points(Point my_loc, Point target_loc, int arr_pos)
	{
		List<Point>		base_path		= new List<Point>();		// path_backtracking generate
		List<Point>		diagonal_path	= new List<Point>();		// path_diagonal_movement generate
		List<Point>		key_points		= new List<Point>();		// path_get_key_points generate
		
		Queue<Point>	Q				= new Queue<Point>();		// path_iterate_Q gave to path_enq_directions
		Dictionary<Point, Way>			path_map	= new Dictionary<Point, Way>();		// dictionary Loc-Way 
		
		
		// The start tile's back-pointer points off the grid, which ends the backtracking at the
		// start.
		Point ImpossibleDir				= new Point(-1, -1);
		Q				.Enqueue(my_loc);
		path_map		.Add(my_loc, new Way(ImpossibleDir, 0));
		
		path_iterate_Q(ref Q, ref path_map, my_loc, target_loc, arr_pos);
		
		// The shortest tile path is then shortened by at most 5 diagonal cuts and reduced to its
		// turning points.
		base_path		= path_backtracking(ref path_map, my_loc, target_loc);
		if(base_path.Count <= 0)
		{
			return base_path;
		}
		diagonal_path	= path_diagonal_movement(base_path, arr_pos, 5);
		key_points		= path_get_key_points(diagonal_path);
		
		return key_points;
	}
	
	void path_iterate_Q(ref Queue<Point> Q, ref Dictionary<Point, Way> path_map, Point my_loc, Point target_loc, int arr_pos)
	{
		// Breadth-first search with one dequeued tile per recursive call. It stops when the target
		// is dequeued or the queue empties, so the recursion goes as deep as the number of tiles
		// dequeued.
		if(Q.Count <= 0) return;
		
		Point cur_point		= Q.Dequeue();							// selected point to start iteration
		if(cur_point == target_loc) return;							// target found! stop iteration.
		
		float cur_dist		= path_map.ContainsKey(cur_point)? path_map[cur_point].dist : 9999;
		
		Point direction1	= new Point(cur_point.x+1, cur_point.y+0);
		Point direction2	= new Point(cur_point.x-1, cur_point.y+0);
		Point direction3	= new Point(cur_point.x+0, cur_point.y+1);
		Point direction4	= new Point(cur_point.x+0, cur_point.y-1);
		
		// Neighbors are queued in the order +x, −x, −y, +y, which decides which of several equally
		// short paths is kept.
		path_enq_directions(cur_point, new Point[]{direction1, direction2, direction4, direction3}, cur_dist+1, ref Q, ref path_map, arr_pos);
		path_iterate_Q(ref Q, ref path_map, my_loc, target_loc, arr_pos);
	}

	void path_enq_directions(Point loc, Point[] directions, float dist, ref Queue<Point> Q, ref Dictionary<Point, Way> path_map, int arr_pos)
	{
		if(directions.Length <= 0) return;
		
		for(int i=0; i<directions.Length; ++i)
		{
			if(directions[i].out_of_bounds(0, 0, tiles_width-1, tiles_height-1))
				continue;					//// SAVE: Out of Bounds
			
			float cur_dist	= path_map.ContainsKey(directions[i])? path_map[directions[i]].dist : 9999;
			// A tile is recorded again only at a strictly shorter distance. The start has distance
			// 0, so it is never overwritten.
			if(dist >= cur_dist)
				continue;					//// SAVE: Repeat dist
			
			if(!GC_main.tile_walkable(arr_pos, directions[i].x, directions[i].y, ignoreAbyss, ignoreDestr))
				continue;					//// SAVE: Non-walkable
			
			Q.Enqueue(directions[i]);
			if(path_map.ContainsKey(directions[i]))
				path_map[directions[i]]	= new Way(loc, dist);
			else
				path_map.Add(directions[i], new Way(loc, dist));
		}
	}
	
	List<Point> path_backtracking(ref Dictionary<Point, Way> path_map, Point my_loc, Point target_loc)
	{
		List<Point>	back_path	= new List<Point>();
		
		// Follows back-pointers from the target to the start, capped at 1000 steps; a target the
		// search never reached gives an empty list. The result runs start first, target last.
		Point tracker		= target_loc;
		for(int a=0; a<1000; ++a)
		{
			back_path.Add(tracker);
			if(path_map.ContainsKey(tracker))
				tracker		= path_map[tracker].from;
			else
				return new List<Point>();
			
			if(tracker == my_loc) break;
			else if(tracker == target_loc) break;
		}
		
		List<Point>	base_path	= new List<Point>();
		base_path.Add(my_loc);
		for(int i=back_path.Count-1; i>=0; --i)
		{
			base_path.Add(back_path[i]);
		}
		
		return base_path;
	}
	
	List<Point> path_get_key_points(List<Point> all_points)
	{
		// Keeps only the tiles where Point.GetDirection changes, so neither the start nor the
		// final tile is returned. Example: (0,0),(1,0),(2,0),(2,1),(2,2) gives only (2,0). Lists
		// shorter than 3 are returned whole.
		if(all_points.Count < 3) return all_points;
		
		List<Point>	key_points	= new List<Point>();
		
		Point 	p_point		= all_points[1];
		int		p_direction	= Point.GetDirection(all_points[0], p_point);
		
		for(int i=2; i<all_points.Count; ++i)
		{
			int c_direction		= Point.GetDirection(p_point, all_points[i]);
			if(c_direction != p_direction)
			{
				key_points.Add(p_point);
				p_direction		= c_direction;
			}
			
			p_point				= all_points[i];
		}
		
		return key_points;
	}
	
	List<Point> path_diagonal_movement(List<Point> all_points, int arr_pos, int counter)
	{
		if(all_points.Count <3 || counter <= 0) return all_points;
		
		for(int i=0; i<all_points.Count-1; ++i)
		{
			Point a = all_points[i];
			
			if(i+2 >= all_points.Count) break;
			
			// Looks for the first point a, and a later point b at least two steps on (never the
			// last point), that lie on an exact diagonal. When the diagonal between them is clear
			// it drops the points in between and searches again, up to counter times.
			for(int j=i+2; j<all_points.Count-1; ++j)
			{
				Point b = all_points[j];
				
				if(Mathf.Abs(a.x - b.x) != Mathf.Abs(a.y - b.y)) // different x distance, different y distance, no diagonal
					continue;
				
				if(checkDiagonalPath(a, b, arr_pos))		// path_diagonal_movement
				{
					List<Point> newPath = new List<Point>();
					for(int k=0; k<all_points.Count; ++k)
					{
						if(k<=i || k>=j)
							newPath.Add(all_points[k]);
					}
					
					return path_diagonal_movement(newPath, arr_pos, counter-1);
				}
			}
		}
		
		return all_points;
	}
	
	bool checkDiagonalPath(Point loc_a, Point loc_b, int arr_pos)
	{
		// DIRECTION
		int ix	= 1;
		if(loc_b.x < loc_a.x)	ix = -1;
		
		int iy	= 1;
		if(loc_b.y < loc_a.y)	iy = -1;
		
		// DISTANCE
		int xdist	= Mathf.Abs(loc_a.x - loc_b.x);
		// Steps diagonally from a to b. Each diagonal tile must be walkable, and at least one of
		// the two side tiles beside each step must be too, so the path never squeezes between two
		// blocked corners.
		if(xdist < 1)	return false;
		
		// EVALUATE
		for(int x=1; x<= xdist; ++x)
		{
			Point newLoc	= new Point(loc_a.x + (x * ix), loc_a.y + (x * iy));
			
			if(!GC_main.tile_walkable(arr_pos, newLoc.x, newLoc.y, ignoreAbyss, ignoreDestr))
				return false;
			
			if(	!GC_main.tile_walkable(arr_pos, newLoc.x, loc_a.y + ((x-1)*iy), ignoreAbyss, ignoreDestr) &&
				!GC_main.tile_walkable(arr_pos, loc_a.x + ((x-1)*ix), newLoc.y, ignoreAbyss, ignoreDestr))
				return false;
		}
		
		return true;
	}
}
