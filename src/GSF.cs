/*
 * Static helpers and tuning values for a Unity game. The public static fields hold leveling
 * tables, damage limits, stat-selection tables and gravity constants, and they are shared and
 * mutable by any caller. createObj asks a Pooling component on the main camera for an instance and
 * falls back to loading the prefab from Resources. The shot, magnet, zone, effect and buff
 * builders on top of it copy force, owner and tint from the caster. Damage is worked out in two
 * steps: calcOutDamage fixes outDamage and critChance on a shot when it is created, and
 * calcInDamage reads both at impact and clamps the result against the victim's max_HP.
 */
using UnityEngine;

public class GSF {
	
	
//STATS DEFAULTS 
	public static float l1AD = 21;
	public static float upAD = 2;
	public static float l1HP = 300;
	public static float upHP = 30;
	
	
//LEVEL UP ON ROOM ENTER (GAME_BASIC.CS)
	public static int[] lvlSteps = new int[]{1,2,3,4,5,6,7,8,9,10,20,30,40,50,60,70,80,85,90,92,94,96,98,100};
	public static int[] lvlExp = new int[]{50,100,150,200,250,300,350,400,450,500, 750,1000,1500,2000, 4000,8000,16000,32000,64000,128000,256000,512000,1024000,2048000};
	public static int maxLvl = 100;
	public static int maxBotLvl = 96;
	public static int roomExp = 25;
	public static int roomExpMin = 1;
	public static int roomExpHighLevelReduction = 3;
	public static int roomExpBossMulti = 3;
	
	
//CONFIGURATION ON SKILLS SCREEN
	public static float enemyLevelDamageBonus = 0.5f;
	public static float enemyLevelDefenseBonus = 0.5f;
	public static float maxHealPerRoomPerc = 0.1f; //percentage of total hp
	public static float heroMinDmgTakenPerc = 0.034f; //percentage of total hp
	public static float enemyMaxDmgTakenPerc = 0.4f; //percentage of total hp
	public static float bossMaxDmgTakenPerc = 0.05f; //percentage of total hp
	public static float bossAdsMaxDmgTakenPerc = 0.1f; //percentage of total hp
	public static float moveMultiMin = 0.5f;
	public static float moveMultiMax = 1.5f;
	public static float bossBonusHPperHero = 0.6f;
	public static float bossBonusCDRperHero = 0.1f;
	
	
	
	
	
	
//LEVEL STATS
	
	public static int levelStatsMax = 40;
	public static int blessingsMaxPerDungeon = 10;
	public static int blessingsSingleCap = 100;
	public static int[][] levelStatsSelection = new int[][]{
		new int[]{1,4,4},
		new int[]{2,0,6},
		new int[]{3,0,5},
		new int[]{0,0,0},
		new int[]{4,5,6}
	};
	public static float[] levelStatsSingle = new float[] {
		2.0f, 8.0f, 8.0f, 8.0f, 28.0f, 14.0f, 7.0f	
	};
	/// <summary>
	/// Each blessingDevilStep entry is exactly five times the blessingAngelStep entry at the same
	/// index (0.2 to 1.0, 3 to 15), and all three float arrays have seven entries.
	/// </summary>
	public static float[] blessingAngelStep = new float[] {
		0.2f, 0.8f, 0.8f, 0.8f, 3f, 1.4f, 0.8f	
	};
	public static float[] blessingDevilStep = new float[] {
		1.0f, 4.0f, 4.0f, 4.0f, 15.0f, 7.0f, 4f	
	};
	
	
	
	
	public static int passiveLevelStep = 5;
	public static int[][] passivesPerStat = new int[][]{
		new int[]{13, 2, 16, 22, 17, 5, 20, 8},  		// 0 = special LUCK
		new int[]{21, 3, 18, 23, 0, 6, 19, 9},	 		// 1 = ONLY SPEED
		new int[]{14, 4, 11, 24, 15, 7, 12, 10},		// 2 = special POWER
		new int[]{3, 2, 4, 12, 0, 13, 11, 1},	 		// 3 = special DEFENSE
		new int[]{16, 14, 18, 20, 21, 17, 19, 15}		// 4 = special COOL
	};
	
	
	
//works
	public static float gravity = 4f;
	/// <summary>
	/// applyGravity multiplies gravity by gravity_factor, so vertical speed drops by 12 units per
	/// second with these values.
	/// </summary>
	public static float gravity_factor = 3;
	public static float max_hit_z = 1;
	public static float air_z_display_factor = 0.5f;
	/// <summary>
	/// createZone divides by shotGravityFactor * 200 (5000) when it bends projected colliders
	/// downward.
	/// </summary>
	public static float shotGravityFactor = 25f;


//GENERAL PREFABS CREATION

	
public static GameObject createObjRaw(GameObject parent_obj, string prefab_name, float x, float y) {
    // The clone keeps the prefab's own z, and only x and y are overwritten. Renaming it to the
    // prefab path replaces Unity's "(Clone)" suffix.
    GameObject clon = (GameObject)GameObject.Instantiate(Resources.Load(prefab_name, typeof(GameObject)));
    Vector3 pos = new Vector3(x, y, clon.transform.position.z);
    clon.transform.position = pos;
    if(parent_obj != null) {clon.transform.parent = parent_obj.transform;}
    clon.name = prefab_name;
    return clon;
}

	public static GameObject createObj(GameObject parent_obj, string prefab_name, float x, float y) {
        // The pool is looked up on the main camera at every call. When there is no Pooling
        // component, or Create returns null, the prefab is loaded fresh. A pooled object is not
        // renamed, and with a null parent_obj it keeps whatever parent it already had.
        Pooling currentPooling = Camera.main.GetComponent<Pooling>();
        if (currentPooling)
        {
            //use the pooling
            GameObject obj = currentPooling.Create(prefab_name);
            if (obj != null)
            {
                // Activation comes before ResetObj, and the position is written after the reset so
                // the reset cannot overwrite it.
                obj.SetActive(true);
                currentPooling.ResetObj(obj);

                Vector3 pos = new Vector3(x, y, obj.transform.position.z);
                obj.transform.position = pos;
                if (parent_obj != null) { obj.transform.parent = parent_obj.transform; }
                return obj;
            }
        }
        //load the prefab normally
        return createObjRaw(parent_obj, prefab_name, x, y);
    }
	
	
	/// <summary>
	/// parent_obj is dereferenced through GetComponent, so it must not be null. The magnet is
	/// parented to it, and a speed of 0.0001 leaves it practically still.
	/// </summary>
	public static GameObject createMagnet(GameObject parent_obj, string prefab_name, float x, float y, float duration, Vector3 scale, float frameDuration, int skillIndex) {
	    GameObject clon = createObj(parent_obj, "Shots/" + prefab_name, x, y);
	    clon.tag = "magnet";
		
		DeathSpawn ds_clon = clon.GetComponent<DeathSpawn>();
		if(ds_clon) {
			ds_clon.scale = scale;
		}
		
	    clon.transform.localScale = scale;
		
		obj obj_clon = clon.GetComponent<obj>();
		obj obj_parent = parent_obj.GetComponent<obj>();
		obj_player player_compo = parent_obj.GetComponent<obj_player>();
		obj_shot shot_clon = clon.GetComponent<obj_shot>();
		if((obj_clon) && (obj_parent)) {obj_clon.force = obj_parent.force;}
		if(shot_clon) {
	       		shot_clon.speed = 0.0001f;
	        	shot_clon.caster = parent_obj;
	        	shot_clon.SHOT_duration = duration;
	        	shot_clon.outDamage = calcOutDamage(clon, parent_obj, skillIndex);
			if(player_compo) {shot_clon.PLAYER_number = player_compo.PLAYER_number;}
			else {shot_clon.PLAYER_number = -1;}
			// With the Rigidbody2D removed, physics no longer moves the magnet.
			if(clon.rigidbody2D) {MonoBehaviour.Destroy(clon.rigidbody2D);}
			// The hit interval scales with frameDuration against a base of 0.1. For example,
			// frameDuration 0.05 turns a nextHitDelay of 0.2 into 0.1.
			if(shot_clon.nextHitDelay > 0) {shot_clon.nextHitDelay *= frameDuration/0.1f;}
	        	// Start_custom runs only after speed, caster, duration, damage and owner are all
	        	// set.
	        	shot_clon.Start_custom();
		}
		ApplyDeathColor(clon, parent_obj);
		return clon;
	}

	public static GameObject createShot(GameObject caster, string prefab_name, float x, float y, float _angle, Vector3 scale, int skillIndex, bool allowFlip) {
	    s2df_main_cam main_cam = Camera.main.GetComponent<s2df_main_cam>();
        // Shots are parented under the camera's parent_shots object, not under the caster, so they
        // do not follow the caster. main_cam.addShot registers each one at the end.
        GameObject clon = createObj(main_cam.parent_shots, "Shots/" + prefab_name, x, y);



		clon.transform.localScale = scale;

		DeathSpawn ds_clon = clon.GetComponent<DeathSpawn>();
		if(ds_clon) {
			ds_clon.scale = scale;
		}
		
		// The shot is mirrored only when the caster faces left (negative x scale) and allowFlip is
		// set.
		if(caster.transform.localScale.x < 0 && allowFlip) {
		    Vector3 flippedScale = clon.transform.localScale;
		    flippedScale.x *= -1;
		    clon.transform.localScale = flippedScale;
		}
		
		obj obj_clon = clon.GetComponent<obj>();
		obj obj_caster = caster.GetComponent<obj>();
		obj_player player_compo = caster.GetComponent<obj_player>();
		obj_unit unit_compo = caster.GetComponent<obj_unit>();
		obj_shot shot_caster = caster.GetComponent<obj_shot>();
		obj_shot shot_clon = clon.GetComponent<obj_shot>();
		float newAngle = _angle;
		if((obj_clon) && (obj_caster)) {obj_clon.force = obj_caster.force;}
		
		if(shot_clon) {
		    // A negative _angle means the prefab's basicAngle is used. The random spread is then
		    // added on both sides; basicAngle 90 with randomAngle 10 gives a value from 80 to 100.
		    if(_angle < 0) {newAngle = shot_clon.basicAngle;}
		    if(shot_clon.randomAngle != 0) {newAngle += Random.Range(-shot_clon.randomAngle, shot_clon.randomAngle);}
		    shot_clon.SHOT_Angle = newAngle;
		    // There are three cases. A unit caster gets damage from calcOutDamage. A shot caster
		    // passes on its original caster, owner and hit color. Any other caster leaves caster
		    // and outDamage at the values the instance already had.
		    if(unit_compo) {
                shot_clon.caster = caster;
		        shot_clon.outDamage = calcOutDamage(clon, caster, skillIndex);
                if(player_compo) {shot_clon.PLAYER_number = player_compo.PLAYER_number;}
                else {shot_clon.PLAYER_number = -1;}
                ApplyDeathColor(clon, caster);
		    }
		    else if(shot_caster) {
		        shot_clon.caster = shot_caster.caster;
		        // The child keeps the parent's damage scaling. If the parent has damage 100 and
		        // outDamage 250 (ratio 2.5), a child with damage 40 gets 100. A parent with damage
		        // 0 falls back to a fresh calculation from the original caster.
		        if(shot_caster.damage > 0) {shot_clon.outDamage = shot_clon.damage * (shot_caster.outDamage/shot_caster.damage);}
		        else {shot_clon.outDamage = calcOutDamage(clon, shot_caster.caster, skillIndex);}
		        shot_clon.PLAYER_number = shot_caster.PLAYER_number;
		        ApplyColor(clon, shot_caster.hitColor);
		    }
		    shot_clon.Start_custom();
		}
		main_cam.addShot(clon);
	    return clon;
	}
	
	
	
	
	/// <summary>
	/// Nothing happens when caster is null or has no obj_unit.
	/// </summary>
	private static void ApplyDeathColor(GameObject obj, GameObject caster) {	//DeathLoss color fix
	    if(caster == null) {return;}
        obj_unit compo = caster.GetComponent<obj_unit>();
        if(!compo) {return;}
        ApplyColor(obj, compo.death_color);
	}
	
	/// <summary>
	/// hitColor is replaced unless keepHitColor is set, and keepSpriteColor stops the sprite tint
	/// entirely. A root SpriteRenderer is tinted alone; otherwise only direct children tagged
	/// "sprite" are tinted, because foreach over a Transform visits only its immediate children.
	/// </summary>
	private static void ApplyColor(GameObject obj, Color newColor) {	//only for shots and spawned enemies
	    obj_shot compo = obj.GetComponent<obj_shot>();
	    if(compo) {
	        if(!compo.keepHitColor) {compo.hitColor = newColor;}
	        if(compo.keepSpriteColor) {return;}
	    }
	    SpriteRenderer compo2 = obj.GetComponent<SpriteRenderer>();
	    if(compo2) {ChangeColorKeepAlpha(compo2, newColor);}
	    else {
	        foreach(Transform child in obj.transform) {
		       if(child.tag != "sprite") {continue;}
		       SpriteRenderer compo3 = child.GetComponent<SpriteRenderer>();
		       if(!compo3) {continue;}
               ChangeColorKeepAlpha(compo3, newColor);
	        }
	    }
	}
	/// <summary>
	/// A buff_vars component with keepSpriteColor blocks the tint. Without buff_vars, the sprite is
	/// always tinted.
	/// </summary>
	private static void ApplyBuffColor(GameObject obj, Color newColor, SpriteRenderer sRen) {	//DeathLoss color fix
	    buff_vars compo = obj.GetComponent<buff_vars>();
	    if((compo) && (compo.keepSpriteColor)) {return;}
        ChangeColorKeepAlpha(sRen, newColor);
	}
	/// <summary>
	/// The renderer's current alpha is kept, so an object in the middle of a fade keeps its
	/// transparency. A red color with alpha 1 applied to a renderer at alpha 0.5 gives red at 0.5.
	/// </summary>
	public static void ChangeColorKeepAlpha(SpriteRenderer sRen, Color newColor) {
        float newAlpha = sRen.color.a;
        Color newColor2 = newColor;
        newColor2.a = newAlpha;
	    sRen.color = newColor2;
	}
	
	
	public static GameObject createZone(GameObject parent_obj, string prefab_name, float x, float y, string type) {
	    // A fresh instance is used instead of a pooled one, since the steps below strip components
	    // from it.
	    GameObject clon = createObjRaw(parent_obj, "Shots/" + prefab_name, x, y);
	    clon.tag = "zone";
		bool shotBased = (type == "shot") ? true : false;
		bool dangerZone = (type == "danger") ? true : false;
		bool clonAddHitGrounded = false;
		
		float speed_ = -1;
		float angle_ = -1;
		float duration_ = -1;
		float gravity_ = 0;

	    // The unit, visuals, animation, movement and non-trigger colliders are removed, which
	    // leaves only trigger colliders as the hit area. Speed, angle, duration, gravity and
	    // HitGrounded are read from obj_shot before it is destroyed.
	    if(clon.GetComponent<obj_unit>()) {MonoBehaviour.Destroy(clon.GetComponent<obj_unit>());}
	    if(clon.GetComponent<SpriteRenderer>()) {MonoBehaviour.Destroy(clon.GetComponent<SpriteRenderer>());}
	    if(clon.GetComponent<obj>()) {MonoBehaviour.Destroy(clon.GetComponent<obj>());}
	    if(clon.GetComponent<AnimationController>()) {MonoBehaviour.Destroy(clon.GetComponent<AnimationController>());}
	    if(clon.GetComponent<AnimationSimple>()) {MonoBehaviour.Destroy(clon.GetComponent<AnimationSimple>());}
	    if(clon.rigidbody2D) {MonoBehaviour.Destroy(clon.rigidbody2D);}
	    foreach(Transform child in clon.transform) {//Sprites
		    if(child.tag != "sprite") {continue;}
		    MonoBehaviour.Destroy(child.gameObject);
	    }
	    obj_shot shot_compo = clon.GetComponent<obj_shot>();
	    if(shot_compo) {
		    speed_ = shot_compo.speed;
		    angle_ = shot_compo.SHOT_Angle;
		    duration_ = shot_compo.SHOT_duration;
		    gravity_ = shot_compo.SHOT_Gravity;
		    if(shot_compo.HitGrounded) {clonAddHitGrounded = true;}
		    MonoBehaviour.Destroy(shot_compo);
	    }
	    Collider2D[] collider2Ds = clon.GetComponents<Collider2D>();
	    foreach(Collider2D c in collider2Ds) { //Colliders
	        if(c.isTrigger == true) {continue;}
	        MonoBehaviour.Destroy(c);
	    }
	    //PROYECTION
        if(shotBased && angle_ >= 0 && speed_ > 0.1f && duration_ > 0) {
            float angleInRadiant = angle_ * Mathf.PI / 180.0f;
            // With speed 600 and duration 2, distanceInTime is 1.0 and the count is ceil(1.0 /
            // 0.2) = 5. Copies are placed at times 0, 0.2, 0.4, 0.6 and 0.8. Any distance under
            // 0.2 gives a single copy at the original center.
            float distanceInTime = speed_ * duration_ / 1200.0f;
            float cos_xCurve = Mathf.Cos(angleInRadiant) * distanceInTime;
            float sin_xCurve = Mathf.Sin(angleInRadiant) * distanceInTime;
            float yZoneBorder = 0.2f;
            int yCurveZoneCount = (distanceInTime < yZoneBorder) ? 1
                                  : (int)Mathf.Ceil(distanceInTime / yZoneBorder);
            for(int i = 0; i < yCurveZoneCount; i++) {
                float time = i * yZoneBorder;
                cos_xCurve = Mathf.Cos(angleInRadiant) * time;
                sin_xCurve = Mathf.Sin(angleInRadiant) * time;
                // The drop uses the index, not the time: i² * 0.5 * gravity_ / 5000. With gravity_
                // 10 and i = 4, that is 0.016.
                if(gravity_ != 0) {sin_xCurve -= (i * i * 0.5f * gravity_) / (shotGravityFactor * 200);}
                BoxCollider2D clonC1 = clon.GetComponent<BoxCollider2D>();
                if(clonC1) {
                    // Each new collider copies size, trigger flag and an offset center from the
                    // collider GetComponent returns for that type.
                    BoxCollider2D newCollider1 = clon.AddComponent<BoxCollider2D>();
                    newCollider1.size = clonC1.size;
                    newCollider1.center = new Vector2(clonC1.center.x + cos_xCurve, clonC1.center.y + sin_xCurve);
                    newCollider1.isTrigger = clonC1.isTrigger;
                }
                CircleCollider2D clonC2 = clon.GetComponent<CircleCollider2D>();
                if(clonC2) {
                    CircleCollider2D newCollider2 = clon.AddComponent<CircleCollider2D>();
                    newCollider2.radius = clonC2.radius;
                    newCollider2.center = new Vector2(clonC2.center.x + cos_xCurve, clonC2.center.y + sin_xCurve);
                    newCollider2.isTrigger = clonC2.isTrigger;
                }
            }
        }
	    Zone clonZone = clon.AddComponent<Zone>();
	    clon.name = "[ZONE]" + prefab_name;
	    clonZone.HitGrounded = clonAddHitGrounded;
		// A danger zone needs a non-null parent_obj. When the parent has a BoxCollider2D, its size
		// replaces the zone's box size.
		if(dangerZone) {
            clonZone.dangerZone = true;
			BoxCollider2D parentC = parent_obj.GetComponent<BoxCollider2D>();
			if(parentC) {
				BoxCollider2D clonC = clon.GetComponent<BoxCollider2D>();
				clonC.size = parentC.size;
			}
        }
		return clon;
	}
	
	
	
	public static GameObject createEffect(string prefab_name, float x, float y) {
	    s2df_main_cam main_cam = Camera.main.GetComponent<s2df_main_cam>();
        // Effects are parented under parent_effects and registered with addEffect on the same
        // camera component.
        GameObject clon = createObj(main_cam.parent_effects, "Effects/" + prefab_name, x, y);
        main_cam.addEffect(clon);
	    return clon;
	}
	
	
	
	/// <summary>
	/// Either source is enough: the animation state's flag or the buff flag. unitEndu below follows
	/// the same pattern.
	/// </summary>
	public static bool unitInvi(GameObject unit) {
	    AnimationController animControl = unit.GetComponent<AnimationController>();
	    obj_unit unitCompo = unit.GetComponent<obj_unit>();
	    if((animControl) && (animControl.isInvi)) {return true;}
	    if((unitCompo) && (unitCompo.buffBonus.isInvi)) {return true;}
	    return false;	    
	}
	
	public static bool unitEndu(GameObject unit) {
	    AnimationController animControl = unit.GetComponent<AnimationController>();
	    obj_unit unitCompo = unit.GetComponent<obj_unit>();
	    if((animControl) && (animControl.isEndu)) {return true;}
	    if((unitCompo) && (unitCompo.buffBonus.isEndu)) {return true;}
	    return false;
	}
	
	
	
	/// <summary>
	/// activeSelf checks only the object's own flag, so a child of an inactive parent still counts
	/// as active.
	/// </summary>
	public static bool isActive(GameObject obj) {	//is always "true" for prefab
	    if(obj == null) {return false;}
	    if(!obj.activeSelf) {return false;}
	    return true;
	}
	
	
	/// <summary>
	/// A bot must pass three checks: it is active, it has obj_player, and it has an AI_unit whose
	/// AI_activated is true.
	/// </summary>
	public static bool isBot(GameObject obj) {
	    if(!isActive(obj)) {return false;}
	    if(!obj.GetComponent<obj_player>()) {return false;}
	    AI_unit AIcompo = obj.GetComponent<AI_unit>();
	    if((!AIcompo) || (!AIcompo.AI_activated)) {return false;}
	    return true;
	}
	
	
	public static int BlessingsGetGold(int heroLevel, int dungeonLevel) {
		// The level used is the lower of the two, clamped to the item level range. For example,
		// hero 12 in dungeon 20 gives level 12 (if within range) and returns (goldDirect1 + 11 *
		// goldDirectStep) / 2 with integer division.
		int dungeonLevelSafe = Mathf.Min(dungeonLevel, heroLevel);
		if(dungeonLevelSafe < items.itemLevelMin) {dungeonLevelSafe = items.itemLevelMin;}
		else if(dungeonLevelSafe > items.itemLevelMax) {dungeonLevelSafe = items.itemLevelMax;}
		return (items.goldDirect1 + (dungeonLevelSafe - 1) * items.goldDirectStep) / 2;
	}
	
	
//BUFFS handling

	public static void buffUnit(GameObject unit, string buffName, Vector3 scale) { //used by obj_unit
	    // An unknown buff name only prints a message. A unit without obj_unit returns before any
	    // instance is created.
	    if(!(AllSkills.b.ContainsKey(buffName))) {MonoBehaviour.print("Buff '" + buffName + "' not found."); return;}
	    obj_unit unitCompo = unit.GetComponent<obj_unit>();
	    if(!unitCompo) {return;}
	    // The buff instance is parented to the unit at the unit's position. It takes the unit's
	    // force and death_color before addBuff registers it.
	    GameObject buffClon = createObj(unit, "Buffs/" + AllSkills.b[buffName].prefabName, unit.transform.position.x, unit.transform.position.y);
	    buffClon.transform.localScale = scale;
		SpriteRenderer buffClonSprite = buffClon.GetComponent<SpriteRenderer>();
		obj buffCompo = buffClon.GetComponent<obj>();
		obj unitCompo2 = unit.GetComponent<obj>();
		if((buffCompo) && (unitCompo2)) {buffCompo.force = unitCompo2.force;}
		if((buffClonSprite)) {ApplyBuffColor(buffClon, unitCompo.death_color, buffClonSprite);}
	    unitCompo.addBuff(buffName, buffClon);
	}
	
	public static Buff copyBuff(Buff inBu) { //used by game_skills to copy buffs from buffList to unit with "new Buff()"
	    // A new Buff is built from the five listed fields.
	    return new Buff(inBu.prefabName, inBu.duration, inBu.isEndu, inBu.isInvi, inBu.damageTaken);
	}
	
	
	public static float applyGravity(float vec_z, float delta) {
	    // With delta 0.02, z speed drops by 4 * 3 * 0.02 = 0.24.
	    return vec_z - gravity * gravity_factor * delta;
	}




//DAMAGE CALCULATOR
	
	public static float calcOutDamage(GameObject shot, GameObject caster, int skillIndex) {
	    obj_unit caster_unitCompo = caster.GetComponent<obj_unit>();
	    // The result is 0 when the caster is not a unit or the shot has no obj_shot.
	    if(!caster_unitCompo) {return 0;}
	    obj_shot shot_shotCompo = shot.GetComponent<obj_shot>();
	    if(!shot_shotCompo) {return 0;}
	    float ad = caster_unitCompo.statAD;
	    float sd = (shot_shotCompo.isSkill) ? caster_unitCompo.statSD : 0;
	    float damage = ad + sd;
		obj_player caster_playerCompo = caster.GetComponent<obj_player>();
		// For players, GetSkillDamage replaces the ad + sd sum entirely and statCC is written into
		// the shot for calcInDamage to roll later. For other units, an enemy with statAD 21 and
		// statSD 10 firing a skill shot at level_dmg_multi 1.5 and damage 80 gets 31 * 1.5 * 0.8 =
		// 37.2.
		if(caster_playerCompo) {
		    damage = caster_playerCompo.GetSkillDamage(skillIndex);
            shot_shotCompo.critChance = caster_playerCompo.statCC;
		}
		else {
			damage *= caster_unitCompo.level_dmg_multi;
		}
		damage *= (shot_shotCompo.damage/100.0f);	//damage% factor
	    return damage;
	}
	
	
	/// <summary>
	/// hitEffectID is a one-element channel back to the caller. It goes down one on a guard roll
	/// and up one on a crit, so the two can cancel.
	/// </summary>
	public static float calcInDamage(GameObject shot, GameObject victim, int[] hitEffectID) {
	    obj_unit victim_unitCompo = victim.GetComponent<obj_unit>();
	    if(!victim_unitCompo) {return 0;}
	    obj_shot shot_shotCompo = shot.GetComponent<obj_shot>();
	    if(!shot_shotCompo) {return 0;}
	    float damage = shot_shotCompo.outDamage;
		obj_player victim_playerCompo = victim.GetComponent<obj_player>();
		if(victim_playerCompo) {
		    float reduction = getDefReduction(victim, victim_playerCompo);
	        damage *= (1f - reduction);
            if(victim_playerCompo.statGC > 0) {		//GC stat
			    // statGC acts as a percent chance, so 25 means a roll from 0 to 100 that lands at
			    // or below 25.
			    float randpos = UnityEngine.Random.Range(0, 100f);
                if(randpos <= victim_playerCompo.statGC) {
			        damage *= items.GCdamageReduction;
			        hitEffectID[0]--;
                }
            }
		}
		else {
		       damage *= victim_unitCompo.level_dmg_taken;
		}
		// critChance is set here only for player casters; other shots roll with whatever value the
		// instance already had.
		if(shot_shotCompo.critChance > 0) {    //CC stat
			float randpos = UnityEngine.Random.Range(0f, 100f);
            if(randpos <= shot_shotCompo.critChance) {
                damage *= items.CCdamageMulti;
                hitEffectID[0]++;
            }
        }
		damage *= victim_unitCompo.buffBonus.damageTaken; //buffs
		// The limits come from the percentages at the top. A non-champion hero with 300 max_HP
		// takes at least 10.2. A boss with 10000 max_HP takes at most 500. Champion heroes have
		// neither a floor nor a cap. A boss at or under its own cap cannot exceed the looser caps
		// checked after it.
		if(victim_playerCompo) {	//max damage taken
			if((!victim_playerCompo.isChampion) && (damage < heroMinDmgTakenPerc * victim_unitCompo.max_HP)) {
				damage = heroMinDmgTakenPerc * victim_unitCompo.max_HP;
			}
		}
		else if(victim_unitCompo.is_boss && (damage > bossMaxDmgTakenPerc * victim_unitCompo.max_HP)) {damage = bossMaxDmgTakenPerc * victim_unitCompo.max_HP;}
		else if(victim_unitCompo.is_bossAd && (damage > bossAdsMaxDmgTakenPerc * victim_unitCompo.max_HP)) {damage = bossAdsMaxDmgTakenPerc * victim_unitCompo.max_HP;}
		else if(damage > enemyMaxDmgTakenPerc * victim_unitCompo.max_HP) {damage = enemyMaxDmgTakenPerc * victim_unitCompo.max_HP;}
	    return damage;
	}
	
	
	public static float getDefReduction(GameObject victim, obj_player victimPlayerCompo) {
	    s2df_main_cam mainCam = Camera.main.GetComponent<s2df_main_cam>();
	    // A negative dungeon_level returns -0.001, which makes calcInDamage multiply damage by
	    // 1.001.
	    if(mainCam.dungeon_level < 0) {return -0.001f;}
	    float DEF = victimPlayerCompo.statDEF * (100+victimPlayerCompo.statDEF_perc)/100f;
	    // With statDEF 200 and statDEF_perc 50, DEF is 300; in dungeon 5 the reduction is 300 /
	    // 500 = 0.6 before the cap. A dungeon_level of 0 with positive DEF gives infinity, which
	    // the cap then clamps.
	    float reduction = DEF/((float)mainCam.dungeon_level * 100f);
		if(reduction > items.capDEFdamageReduction) {reduction = items.capDEFdamageReduction;}
		if(reduction < 0) {reduction = 0;}
		return reduction;
	}
	
	public static float getEnemyDamageMulti(int level) {
		// Level 1 gives 1 and level 5 gives 1 + 4 * 0.5 = 3. The defense multiplier below gives 1
		// / 3 at level 5.
		return 1f + (float)(level - 1) * enemyLevelDamageBonus;
	}
	public static float getEnemyDefenseMulti(int level) {
		return 1f / (1f + (float)(level - 1) * enemyLevelDefenseBonus);
	}
	
	
	/// <summary>
	/// A new array is always returned and the input is left unchanged, so callers must store the
	/// result. Each call copies every element, and a null arr throws.
	/// </summary>
	public static T[] ArrayAdd<T>(T[] arr, T newValue) {
		if(arr.Length <= 0) {
			return new T[]{newValue};
		}
	
		T[] newarr = new T[arr.Length +1];
		for(int i=0; i < arr.Length; i++) {
			newarr[i] = arr[i];
		}
		newarr[arr.Length] = newValue;
		return newarr;
	}
	
	
	/// <summary>
	/// The copy is shallow: elements of reference types are shared with the source.
	/// </summary>
	public static T[] CopyArray<T>(T[] arr) {
	    T[] newarr = new T[arr.Length];
		for(int i=0; i < arr.Length; i++) {
			newarr[i] = arr[i];
		}
		return newarr;
	}
	
	
	
	public static void ShuffleArray<T>(T[] arr) {
		if(arr.Length <= 1) {return;}
	    for(int i = arr.Length - 1; i > 0; i--) {
	        // The integer overload of Random.Range excludes its maximum, so n falls between 0 and
	        // i inclusive. This is what keeps the Fisher–Yates shuffle unbiased.
	        int n = Random.Range(0, i+1);//n value between (0 and i+1)
	        T temp = arr[i];
	        arr[i] = arr[n];
	        arr[n] = temp;
	    }
	}
	
	public static Color rgbColor(int _r, int _g, int _b) {
		// Each channel is clamped after division: 300 becomes 1 and -5 becomes 0. Alpha is always
		// 1.
		float r = _r/255f; if(r < 0f) {r = 0f;} else if (r > 1f) {r = 1f;}
		float g = _g/255f; if(g < 0f) {g = 0f;} else if (g > 1f) {g = 1f;}
		float b = _b/255f; if(b < 0f) {b = 0f;} else if (b > 1f) {b = 1f;}
		return new Color(r, g, b, 1f);
	}
	

	public static Color hsbColor(int hue, int sat, int bri) {
		// The C# remainder keeps the sign of the dividend, so a hue of -30 stays -30 and is
		// clamped to 0, while 370 becomes 10/360.
		float c_hue = (hue % 360) / 360f; if(c_hue < 0f) {c_hue = 0f;} else if (c_hue > 1f) {c_hue = 1f;}
		float c_sat = sat/100f; if(c_sat < 0f) {c_sat = 0f;} else if (c_sat > 1f) {c_sat = 1f;}
		float c_bri = bri/100f; if(c_bri < 0f) {c_bri = 0f;} else if (c_bri > 1f) {c_bri = 1f;}
		HSBColor col = new HSBColor(c_hue, c_sat, c_bri, 1f);
		return HSBColor.ToColor(col);
	}
	
	
	
	public static string TextRemoveColor(string _text) {
		int charIndex;
		charIndex = _text.IndexOf('#');
		// A string with no '#' is returned as is, including any closing tags.
		if(charIndex < 0) {return _text;}
		char[] charArray = _text.ToCharArray();
		System.Collections.Generic.List<char> charList = new System.Collections.Generic.List<char>(charArray);
		int charInfCount = 100;
		
		// An opening tag spans from 7 characters before '#' to 9 after, as in "<color=#" followed
		// by eight characters and '>'. The loop ends when IndexOf returns -1 or 0, or after 100
		// passes.
		for(; ((charIndex > 0) && (charInfCount > 0)); charInfCount--) {
			int bottomIndex = charIndex - 7;
			int topIndex = charIndex + 9;
			bool colorTag = false;
			if((bottomIndex >= 0) && (topIndex < charList.Count) && (charList[bottomIndex] == '<') && (charList[bottomIndex+1] == 'c') && (charList[topIndex] == '>') && (charList[charIndex-1] == '=')) {
				colorTag = true;
				for(int i = topIndex; i >= bottomIndex; i--) {
					charList.RemoveAt(i);
				}
			}
		
			// After a removal the indices have shifted, so the search restarts from the start;
			// otherwise it continues past the current '#'.
			if(colorTag) {charIndex = charList.IndexOf('#');}
			else {charIndex = charList.IndexOf('#', charIndex +1);}
		}
		
		charIndex = charList.IndexOf('/');
		charInfCount = 100;
		for(; ((charIndex > 0) && (charInfCount > 0)); charInfCount--) {
			// A closing tag runs from the '<' before '/' to the '>' six characters after it,
			// matching "</color>".
			int bottomIndex = charIndex - 1;
			int topIndex = charIndex + 6;
			bool colorTag = false;
			if((bottomIndex >= 0) && (topIndex < charList.Count) && (charList[bottomIndex] == '<') && (charList[charIndex+1] == 'c') && (charList[topIndex] == '>') && (charList[topIndex-1] == 'r')) {
				colorTag = true;
				for(int i = topIndex; i >= bottomIndex; i--) {
					charList.RemoveAt(i);
				}
			}
			if(colorTag) {charIndex = charList.IndexOf('/');}
			else {charIndex = charList.IndexOf('/', charIndex +1);}
		}
		charArray = charList.ToArray();
		
		return new string(charArray);
	}
}
