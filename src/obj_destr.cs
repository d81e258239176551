/*
 * Hit points for a destructible. obj.Start calls Start_custom, which records the starting HP as
 * the maximum once, and Reset restores it.
 */
using UnityEngine;

public class obj_destr : MonoBehaviour {
	
	public float DESTR_HP = 1.0f;
	
	float max_HP;
	
	bool ini_done;

	s2df_main_cam GC_main;
	
	void Awake(){
		GC_main = Camera.main.GetComponent<s2df_main_cam>();
	}
	
	public void Start_custom(){
		if ( ini_done ) return;
		
		max_HP = DESTR_HP;
		
		ini_done = true;
	}
	public void Reset(){
		if ( !ini_done ) return;
		
		DESTR_HP = max_HP;
	}
	
	public void update_HP( float hp_change ){
		DESTR_HP += hp_change;
		
		// DEATH
		if ( DESTR_HP <= 0 ) {
			GC_main.kill( gameObject );
		}
		
		// PROTECT MAX
		else if ( DESTR_HP > max_HP ){
			DESTR_HP = max_HP;
		}
	}
}
