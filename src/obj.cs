/*
 * Classifies its GameObject once in Start from the components it carries (player unit, unit, shot,
 * destructible, abyss, zone, otherwise wall), setting flags, tag and layer and calling that
 * component's custom start. For shots it also resolves trigger contacts. Same-force and abyss
 * objects are filtered out, then units or destructibles take damage, rebound is triggered, and the
 * shot's lifetime is shortened on walls or non-piercing hits. alreadyHit stops a shot from
 * striking the same victim twice. With a positive nextHitDelay, hits come from OnTriggerStay2D and
 * Update clears that list every delay period, so the victim can be hit again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class obj : MonoBehaviour {
	
	public bool is_pause;
	[HideInInspector] public bool is_player;
	[HideInInspector] public bool is_unit;
	[HideInInspector] public bool is_wall;
	[HideInInspector] public bool is_shot;
	[HideInInspector] public bool is_abyss;
	[HideInInspector] public bool is_destr;
	[HideInInspector] public bool is_effect;
	[HideInInspector] public bool is_zone;
	
	/// <summary>
	/// Objects with equal force ignore each other in both trigger handlers; walls subtract 1000 in
	/// Start, so a wall left at the default 2 ends at -998.
	/// </summary>
	public int force = 2;
	
	float nextHitTimer; // decides if this shot can hit a target or not
	float nextHitDelay;
	
	s2df_main_cam GC_main;
	
	obj_unit GC_unit;
	obj_player GC_player;
	obj_shot GC_shot;
	SpriteRenderer GC_spriteRen;
	
	Transform tform;
	
	List<GameObject> alreadyHit = new List<GameObject>();
	
	void Awake(){
		GC_unit = GetComponent<obj_unit>();
		GC_player = GetComponent<obj_player>();
		GC_shot = GetComponent<obj_shot>();
		GC_main = Camera.main.GetComponent<s2df_main_cam>();
		GC_spriteRen = GetComponent<SpriteRenderer>();
		
		tform = transform;
	}
	
	void Start () {
		if ( GC_player && GC_unit ){
			is_player = true;
			is_unit = true;
			gameObject.tag = "Player";
			gameObject.layer = 8;
			
			GC_unit.Start_player();
			GC_player.Start_custom();
		}
		else if ( GC_unit ){
			is_unit = true;
			// Only units left at force 2 get the enemy tag; other force values keep their existing
			// tag.
			if ( force == 2 ){
				gameObject.tag = "enemy";
			}
			GC_unit.Start_custom();
		}
		else if ( GC_shot ){
			is_shot = true;
			if ( GC_shot.doRebound ){
				// Rebounding shots get one layer per force band: 1 or less, 2, 3, and anything
				// higher. Non-rebounding shots all share one layer.
				if ( force <= 1 ){
					gameObject.layer = 19;
				}
				else if ( force == 2 ){
					gameObject.layer = 20;
				}
				else if ( force == 3 ){
					gameObject.layer = 21;
				}
				else{
					gameObject.layer = 22;
				}
			}
			else{
				gameObject.layer = 11;
			}
			
			// Update reads this copy, while both trigger handlers read GC_shot.nextHitDelay
			// directly.
			nextHitDelay = GC_shot.nextHitDelay;
			nextHitTimer = nextHitDelay;
			
			GC_shot.ini_done = false;
			GC_shot.Start_custom();
		}
		else if ( GetComponent<obj_destr>() ){
			is_destr = true;
			gameObject.tag = "destr";
			if ( rigidbody2D ){
				if ( !rigidbody2D.isKinematic ){
					rigidbody2D.isKinematic = true;
				}
			}
			gameObject.layer = 14;
			
			GetComponent<obj_destr>().Start_custom();
		}
		else if ( GetComponent<tiles_abyss>() ){
			is_abyss = true;
			gameObject.tag = "abyss";
			if ( rigidbody2D ){
				if ( !rigidbody2D.isKinematic ){
					rigidbody2D.isKinematic = true;
				}
			}
			gameObject.layer = 13;
		}
		else if ( tag == "zone" ){
			is_zone = true;
			gameObject.layer = 16;
		}
		else {
			is_wall = true;
			gameObject.tag = "wall";
			if ( rigidbody2D ){
				if ( !rigidbody2D.isKinematic ){
					rigidbody2D.isKinematic = true;
				}
			}
			force -= 1000;
			gameObject.layer = 12;
		}
		
		// Applies to every kind of object, so physics never rotates these bodies.
		if ( rigidbody2D ){
			if ( !rigidbody2D.fixedAngle ){
				rigidbody2D.fixedAngle = true;
			}
		}
		
	}
	
	void Update(){
		// Non-shots and shots without a repeat delay stop here, so their alreadyHit list is only
		// emptied through Reset.
		if ( nextHitDelay <= 0 ) return;
		
		nextHitTimer -= Time.deltaTime;
		if ( nextHitTimer <= 0 ){
			nextHitTimer = nextHitDelay;
			
			alreadyHit.Clear();
		}
	}
	
	public void Reset(){
		alreadyHit.Clear();
	}
	
	/// <summary>
	/// Applies the shot's damage to a unit and returns a code used to pick the hit effect. The
	/// one-element array is a slot GSF.calcInDamage can write into, and its first entry becomes the
	/// return value. Flinch and hit counting are skipped when GSF.unitEndu is true for the victim.
	/// AI_unit components on the victim and the caster, when present, are each told about the
	/// other.
	/// </summary>
	int deal_damage_to_unit( GameObject victim, obj_unit otherUnitCompo ){
		if ( !otherUnitCompo ) return 0;
		if ( !GC_shot ) return 0;
		
		int player_number = GC_shot.PLAYER_number;
		int FlinchDur = GC_shot.FlinchDur;
		
		int [] target_endurance = new int[1];
		float incoming_damage = GSF.calcInDamage( gameObject, victim, target_endurance );
		
		float push_dist = GC_shot.push_dist;
		
		otherUnitCompo.update_HP( -incoming_damage, player_number, GC_shot.outDamage );
		
		if ( !GSF.unitEndu(victim) ){
			otherUnitCompo.do_flinch( gameObject, push_dist, FlinchDur );
			otherUnitCompo.CountBeingHit();
		}
		
		// ALSO UPDATE AI
		if ( GC_shot.caster != null ){
			GameObject shortCaster = GC_shot.caster;
			
			AI_unit victimAI = victim.GetComponent<AI_unit>();
			AI_unit casterAI = shortCaster.GetComponent<AI_unit>();
			
			if ( victimAI ){
				victimAI.CombatBeingAttacked( shortCaster );
			}
			if ( casterAI ){
				casterAI.CombatIAttacked( victim );
			}
		}
		
		return target_endurance[0];
	}
	
	void on_attack_effect(){
	}
	
	void OnTriggerEnter2D( Collider2D other ){
		if ( !GC_shot ) return;
		// Without a repeat delay hits are taken on entry only; with one, OnTriggerStay2D takes
		// them instead, so only one of the two handlers acts for a given shot.
		if ( GC_shot.nextHitDelay > 0 ) return;
		
		obj otherObjCompo =  other.GetComponent<obj>();
		if ( !otherObjCompo ) return;
		
		if ( force == otherObjCompo.force ) return;
		
		if ( otherObjCompo.is_abyss ) return;
		
		// These tag checks sit behind the obj_shot, delay and force gates above, so they run only
		// on objects that pass them.
		if ( gameObject.tag == "room_changer" ){
			if ( otherObjCompo.is_player ){
				player_hits_room_changer( other );
			}
			return;
		}

		if (gameObject.tag == "powerup") {
			if (otherObjCompo.is_player) {
				player_hits_powerup( other );
			}
			return;
		}
		
		if ( is_shot ){
			shotHitsX( other, otherObjCompo );
		}
	}
	
	void OnTriggerStay2D( Collider2D other ){
		if ( !GC_shot ) return;
		if ( GC_shot.nextHitDelay <= 0 ) return;
		
		obj otherObjCompo =  other.GetComponent<obj>();
		if ( !otherObjCompo ) return;
		
		if ( force == otherObjCompo.force ) return;
		
		if ( otherObjCompo.is_abyss ) return;

		if ( is_shot ){
			shotHitsX( other, otherObjCompo );
		}
	}
	
	void shotHitsX( Collider2D other, obj otherObjCompo ){
		GameObject victim = other.gameObject;
		
		// MAKING SURE WE DONT INFLICT DAMAGE TWICE
		if ( !otherObjCompo.is_wall ){
			// Walls are exempt from the duplicate check, so a shot touching a wall again still
			// reaches shot_hits_wall.
			if ( alreadyHit.Count > 0 ){
				if ( alreadyHit.Contains(victim) ){
					return;
				}
			}
		}
		
		// MAKING THE OBJECT TRAVEL IN A STRAIGHT LINE AFTER REBOUND
		if ( GC_shot && GC_shot.doRebound ){
			// Rebound runs before damage on any contact that passed the duplicate check, walls
			// included.
			GC_shot.ShotRebound();
		}
		
		if ( GC_shot.damage > 0 ){
			if ( otherObjCompo.is_unit ){
				obj_unit otherUnitCompo = other.GetComponent<obj_unit>();
				if ( shotCanHitUnit(victim, otherUnitCompo) ){
					shot_hits_unit( other, victim, otherUnitCompo );
				}
			}
			else if ( otherObjCompo.is_destr ){
				obj_destr otherDestrCompo = other.GetComponent<obj_destr>();
				shot_hits_destr( other, victim, otherDestrCompo );
			}
		}
		
		if ( otherObjCompo.is_wall ){
			shot_hits_wall( other );
		}
	}
	
	void create_hit_unit_effect( GameObject victim, obj_unit otherUnitCompo, int hitEffectID ){
		if ( otherUnitCompo && (otherUnitCompo.UNIT_HP <= 0) ){
			return;
		}
		
		GC_main.PlaySound(2); // dink
		
		string effectName = "being_hit";
		// Codes -2 (also used for invincible victims) and -1 give the guard effect, 1 gives the
		// critical effect, and anything else the plain one.
		if ( hitEffectID <= -2 ){
			effectName = "being_hit_guard";
		}
		else if ( hitEffectID == -1 ){
			effectName = "being_hit_guard";
		}
		else if ( hitEffectID == 1 ){
			effectName = "being_hit_crit";
		}
		
		Vector2 pos = new Vector2(
			victim.transform.position.x,
			victim.transform.position.y
		);
		
		GameObject effect;
		SpriteRenderer effectRenderer;
		
		effect = GSF.createEffect( effectName, pos.x, pos.y );
		effectRenderer = effect.GetComponent<SpriteRenderer>();
		
		// Effect colour comes from the shot's hitColor, else the unit's death_color, else the
		// first child tagged "sprite" that has a SpriteRenderer.
		if ( is_shot && GC_spriteRen && effectRenderer ){ // copy shot color
			effectRenderer.color = GC_shot.hitColor;
		}
		else if ( GC_unit && effectRenderer ){
			effectRenderer.color = GC_unit.death_color;
		}
		else if ( effectRenderer ){
			foreach( Transform child in tform ){
				if ( child.tag != "sprite" ){
					continue;
				}
				
				var childSpriteRen = child.GetComponent<SpriteRenderer>();
				if ( !childSpriteRen ){
					continue;
				}
				
				effectRenderer.color = childSpriteRen.color;
				break;
			}
		}
	}
	
	void create_hit_destr_effect( GameObject victim, obj_destr otherDestrCompo ){
		if ( otherDestrCompo && (otherDestrCompo.DESTR_HP <= 0) ){
			return;
		}
		
		GC_main.PlaySound(2); // dink
		
		Vector2 pos = new Vector2(
			victim.transform.position.x,
			victim.transform.position.y
		);
		
		GameObject effect;
		SpriteRenderer effectRenderer;
		
		effect = GSF.createEffect( "being_hit", pos.x, pos.y );
		effectRenderer = effect.GetComponent<SpriteRenderer>();
		
		if ( is_shot && GC_spriteRen && effectRenderer ){ // copy shot color
			effectRenderer.color = GC_shot.hitColor;
		}
		else if ( GC_unit && effectRenderer ){
			effectRenderer.color = GC_unit.death_color;
		}
		else if ( effectRenderer ){
			foreach( Transform child in tform ){
				if ( child.tag != "sprite" ){
					continue;
				}
				
				var childSpriteRen = child.GetComponent<SpriteRenderer>();
				if ( !childSpriteRen ){
					continue;
				}
				
				effectRenderer.color = childSpriteRen.color;
				break;
			}
		}
	}
	
	bool shotCanHitUnit( GameObject victim, obj_unit otherUnitCompo ){
		if ( !otherUnitCompo || !otherUnitCompo.unit_can_be_hit() ){
			return false;
		}
		if ( !GC_shot ){
			return false;
		}
		
		AnimationController victimAnim = victim.GetComponent<AnimationController>();
		if ( victimAnim ){
			// AIR UNIT?
			if ( victimAnim.isAir && !GC_shot.HitAir ){
				return false;
			}
			
			// FLYING HIGH?
			if ( victimAnim.air_z >= GSF.max_hit_z ){
				return false;
			}
			
			// GROUNDED UNIT?
			if ( victimAnim.isGrounded && !GC_shot.HitGrounded ){
				return false;
			}
		}
		
		// GOOD
		return true;
	}
	
	void shot_hits_unit( Collider2D other, GameObject victim, obj_unit otherUnitCompo ){
		// Only trigger colliders on the victim count as hits.
		if ( ! other.isTrigger ) return;
		
		alreadyHit.Add(victim);
		
		// WILL THE SHOT HIT THIS UNIT?
		int hitEffectID = -2;
		// Invincible victims are still recorded in alreadyHit and still get an effect, with the
		// default -2 code.
		if ( !GSF.unitInvi(victim) ){
			hitEffectID = deal_damage_to_unit( victim, otherUnitCompo );
		}
		
		
		// HIT EFFECT
		create_hit_unit_effect( victim, otherUnitCompo, hitEffectID );
		
		if ( GC_shot && !GC_shot.SHOT_PierceUnit ){
			ShotKillSoon();
		}
	}
	
	void shot_hits_destr( Collider2D other, GameObject victim, obj_destr otherDestrCompo ){
		// Only shots with damage above 1 affect destructibles, and each such hit removes exactly 1
		// HP whatever the damage. Example: damage 3 takes a 1 HP destructible to 0, while damage 1
		// does nothing.
		if ( GC_shot && GC_shot.damage <= 1.0f ) return;
		
		alreadyHit.Add(victim);
		
		// WILL THE SHOT HIT THIS DESTR?
		if( otherDestrCompo ){
			otherDestrCompo.update_HP( -1.0f );
			
			// HIT EFFECT
			create_hit_destr_effect( victim, otherDestrCompo );
		}
		
		if ( GC_shot && !GC_shot.SHOT_PierceDestr ){
			ShotKillSoon();
		}
	}
	
	void shot_hits_wall( Collider2D other ){
		// MAKE SURE ASKING AGAIN DOESNT RETURN FALSE
		alreadyHit.Add(other.gameObject);
		
		// THE OBJECT WILL DISAPPEAR FASTER FROM THE FIELD
		if ( GC_shot && !GC_shot.SHOT_PierceWall ){
			ShotKillSoon();
		}
	}
	
	void ShotKillSoon(){
		if ( ! GC_shot ) return;
	
		// Caps the remaining lifetime at 10 without lengthening shorter ones.
		if ( GC_shot.SHOT_duration > 10.0f ) GC_shot.SHOT_duration = 10.0f;
	}
	
	void player_hits_room_changer( Collider2D other ){
		if ( ! other.isTrigger ) return;
		
		// THIS OBJ IS A TRIGGER? PLAYER ENTERS IT
		GC_main.room_player_enters_changer( gameObject );
	}

	void player_hits_powerup( Collider2D other ){
		if (!other.isTrigger) return;
		GC_main.player_collects_powerup( gameObject, other.gameObject );
	}
}
