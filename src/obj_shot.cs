/*
 * Moves a projectile by setting its Rigidbody2D velocity from SHOT_Angle and speed, mirrored when
 * the x scale is negative, with optional manual gravity, rebounds and orbiting around a parent.
 * Reset clears per-use state and sets ini_done to false, so Update does nothing until Start_custom
 * recomputes the velocity. SHOT_duration counts down by 100 per second, and the shot is removed
 * through the main camera's kill when it runs out or its parent is destroyed.
 */
using UnityEngine;

public class obj_shot : MonoBehaviour {
	
	public float speed = 3;
	public float damage = 100;
	public bool isSkill = true;
	
	public float liftUp = 0;
	public float push_dist = 3;
	
	public float liftCont = 0.7f;
	
	public float nextHitDelay = 0;
	
	public int FlinchDur = 2;
	
	public Color hitColor = new Color(1,1,1,1);
	public bool keepSpriteColor = false;
	public bool keepHitColor = false;

	/// <summary>
	/// Values of 90000 or more never count down.
	/// </summary>
	public float SHOT_duration = 100;
	public GameObject Target;
	public GameObject caster;
	public GameObject Parent;
	[HideInInspector]
	public bool has_parent = false;	
	public float SHOT_Angle = 0;
	[HideInInspector]
	public float basicAngle = 0;
	public float randomAngle = 0;
	public float SHOT_Gravity = 0;
	float DEFAULT_duration = 0;
	
	public bool SHOT_PierceUnit = false;
	public bool SHOT_PierceDestr = false;
	public bool SHOT_PierceWall = false;
	
	public bool HitNormal = true;
	public bool HitAir = true;
	public bool HitGrounded = false;
	
	public float critChance = 0;
	public int PLAYER_number = -1;
	
	public bool doRebound = false;
	float reboundCD = 0;
	float reboundCDmax = 0.3f;

	[HideInInspector]
	public bool on_attack_ready = false;
	
	
	
	[HideInInspector]
	public float outDamage = 20;
	
	[HideInInspector]
	public bool ini_done = true;
	
	float SHOT_move_x = 0;
	float SHOT_move_y = 0;
	float SHOT_grav_y = 0;
	
	float last_angle = 0;
	
	[HideInInspector]
	public float pas_rotator_value;
	
	obj GC_obj;
	s2df_main_cam GC_main;
	Rigidbody2D r2D;
	
	
	
	void Awake(){
		GC_obj = GetComponent<obj>();
		GC_main = Camera.main.GetComponent<s2df_main_cam>();

		r2D = rigidbody2D;
		
		// Inspector values are saved here so Reset can restore the duration. Gravity is applied by
		// CalcGravity, not by the physics engine.
		DEFAULT_duration = SHOT_duration;
		
		basicAngle = SHOT_Angle;
		
		if (r2D){
			r2D.gravityScale = 0;
		}
	}//awake
	
	
	public void Start_custom(){
		if (ini_done){
			return;
		}
		
		//check if has parent
		if (Parent != null){
			has_parent = true;
		}
		
		//calc x and y movement
		float angle = SHOT_Angle * Mathf.PI / 180;

		SHOT_move_x = (Mathf.Cos(angle) * speed);
		if (transform.localScale.x < 0){
			SHOT_move_x = -SHOT_move_x;
		}
		
		SHOT_move_y = (Mathf.Sin(angle) * speed);

		last_angle = SHOT_Angle;

		
		SHOT_grav_y = 0;
		
		SHOT_move();
		
		ini_done = true;
	}//start
	
	public void Reset(){
		if (!ini_done){
			return;
		}

		SHOT_duration = DEFAULT_duration;

		Target = null;
		caster = null;
		Parent = null;
		has_parent = false;
		critChance = 0;
		reboundCD = 0;
		
		ini_done = false;
	}//reset
	
	void Update () {
		if (!ini_done){
			return;
		}
		
		if (GC_obj.is_pause){
			return;
		}

		// While the game is paused the body is stopped, and velocity is set again on the next
		// unpaused frame.
		if (GC_main.is_pause()){
			Vector2 pauseV = new Vector2(0,0);
			
			if (r2D){
				r2D.velocity = pauseV;
			}
			
			return;
		}
		
		//kill if parent is dead
		if (has_parent && Parent == null){
			GC_main.kill(gameObject);
			return;
		}

		if (reboundCD > 0){
			reboundCD -= Time.deltaTime;
		}
		
		CalcGravity();

		// Velocity is recomputed only after the angle changes, for example from ShotRebound.
		if (last_angle != SHOT_Angle){
			//calc x and y movement
			float angle = SHOT_Angle * Mathf.PI / 180;
			
			SHOT_move_x = (Mathf.Cos(angle) * speed);
			if (transform.localScale.x < 0){
				SHOT_move_x = -SHOT_move_x;
			}
			
			SHOT_move_y = (Mathf.Sin(angle) * speed);
			last_angle = SHOT_Angle;
		}
		
		if (SHOT_duration < 90000){
			SHOT_duration -= Time.deltaTime * 100;
		}
		
		if (SHOT_duration <= 0){
			GC_main.kill(gameObject);
		}else{
			SHOT_move();
		}
	}//update
	
	void LateUpdate(){
		// Shots tagged rotate circle the parent at radius 1.5 and 100 degrees per second; at 0
		// degrees the shot sits 1.5 above the parent.
		if (tag == "rotate" && Parent){
			pas_rotator_value += 100 * Time.deltaTime;
			pas_rotator_value = pas_rotator_value % 360;
			
			float m = 1.5f;
			float d = Mathf.Cos(pas_rotator_value/180 * Mathf.PI) * m;
			float e = Mathf.Sin(pas_rotator_value/180 * Mathf.PI) * m;
			
			Vector3 pos = new Vector3(Parent.transform.position.x + e , Parent.transform.position.y + d , transform.position.z);
			
			transform.position = pos;
		}
	}//lateUpdate
	
	void SHOT_move(){
		if (!r2D){
			return;
		}
		
		
		r2D.velocity = new Vector2(SHOT_move_x , SHOT_move_y + SHOT_grav_y);
	}//shot_move
	
	public void ShotRebound(){
		if (reboundCD > 0){
			return;
		}

		// Reverses direction with up to 30 degrees of random spread, wrapped into 0..360, then
		// blocks further rebounds for 0.3 seconds.
		float angle = SHOT_Angle + 180;
		
		angle += Random.Range(-30f , 30f);
		
		if (angle < 0){
			angle += 360;
		}
		
		if (angle > 360){
			angle -= 360;
		}
		
		if (angle > 360){
			angle -= 360;
		}
			
		SHOT_Angle = angle;
		reboundCD = reboundCDmax;
	}//ShotRebound
	
	void CalcGravity(){
		if (SHOT_Gravity == 0){
			return;
		}
		
		SHOT_grav_y -= (SHOT_Gravity * Time.deltaTime)/GSF.shotGravityFactor;
		
		// Total vertical speed is kept within ±2 * speed. With speed 3 and SHOT_move_y 1,
		// SHOT_grav_y stays between -7 and 5.
		if ( (SHOT_grav_y + SHOT_move_y) < (-2*speed)){
			SHOT_grav_y = -2*speed - SHOT_move_y;
		}else if ( (SHOT_grav_y + SHOT_move_y) > (2*speed)){
			SHOT_grav_y = 2*speed - SHOT_move_y;
		}
	}//CalcGravity
}//class
