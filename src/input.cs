/*
 * Turns keyboard and joystick state into per-player button queries for up to five players (indices
 * 0–4). Each query first rejects out-of-range players and players whose GC_main.playerInputPause
 * entry is positive. It then checks the keyboard layout cont_kb if that player has keyboard
 * access, then the joystick slot from p_joy_num. Direction queries read joystick axes and stay
 * true while held, and the _digi variants turn them into one-shot presses by remembering the last
 * result per player. Start adjusts joystick button layouts by the device names Awake read, and
 * switches to a single joystick-bound keyboard layout when GC_main.systemID is 1.
 */
using UnityEngine;

public class input : MonoBehaviour {
	
	public string[] jNames;
	
	/// <summary>
	/// Joystick slot per player. The defaults give player 0 slot 3 (Unity "joystick 4") and players
	/// 1–3 slots 0–2. Player 4 gets -1, which fails every range check, so that player has no
	/// joystick.
	/// </summary>
	int [] p_joy_num = {3,0,1,2,-1};
	/// <summary>
	/// Only player 0 reads the keyboard by default; set_input can change both tables.
	/// </summary>
	bool [] p_has_kb = {true,false,false,false,false};
	
	s2df_main_cam GC_main;
	GUI GC_gui;
	
	/// <summary>
	/// Default keyboard layout; it is the same layout the else branch of ChangeKeyboard restores.
	/// </summary>
	controller cont_kb = new controller(
		"right", "down", "left", "up", "s", "a", "d", "w", "", "e"
	);
	
	/// <summary>
	/// One layout per Unity joystick number 1–4. The direction strings are empty because directions
	/// come from axes, so only the button names are read.
	/// </summary>
	controller [] cont_j = {
		new controller( "", "", "", "", "joystick 1 button 0", "joystick 1 button 2", "joystick 1 button 1", "joystick 1 button 3", "joystick 1 button 7", "joystick 1 button 5"),
		new controller( "", "", "", "", "joystick 2 button 0", "joystick 2 button 2", "joystick 2 button 1", "joystick 2 button 3", "joystick 2 button 7", "joystick 2 button 5"),
		new controller( "", "", "", "", "joystick 3 button 0", "joystick 3 button 2", "joystick 3 button 1", "joystick 3 button 3", "joystick 3 button 7", "joystick 3 button 5"),
		new controller( "", "", "", "", "joystick 4 button 0", "joystick 4 button 2", "joystick 4 button 1", "joystick 4 button 3", "joystick 4 button 7", "joystick 4 button 5")
	};
	
	/// <summary>
	/// Previous direction result per player, read and written only by the matching _digi method.
	/// </summary>
	bool [] p_last_UP = new bool[5];
	bool [] p_last_DOWN = new bool[5];
	bool [] p_last_LEFT = new bool[5];
	bool [] p_last_RIGHT = new bool[5];
	
	void Awake(){
		GC_main = Camera.main.GetComponent<s2df_main_cam>();
		GC_gui = Camera.main.GetComponent<GUI>();
		jNames = Input.GetJoystickNames();
	}
	
	void Start () {
		// Only the first min(connected, 4) names are checked. A name containing one of the two
		// listed substrings gets its own button order for that slot, and other devices keep the
		// default layout.
		int num = Mathf.Min(jNames.Length, cont_j.Length);
		if ( num>0 ){
			for( int i=0 ; i<num ; i++ ){
				
				if ( jNames[i].IndexOf("Logitech(R) Precision(TM) Gamepad")>=0 ){
					cont_j[i] = new controller(
						"", "", "", "",
						"joystick "+(i+1)+" button 1",
						"joystick "+(i+1)+" button 0",
						"joystick "+(i+1)+" button 2",
						"joystick "+(i+1)+" button 3",
						"joystick "+(i+1)+" button 9",
						"joystick "+(i+1)+" button 5"
					);
				}
				
				else if ( jNames[i].IndexOf("SmartJoy PLUS Adapter")>=0 ){
					cont_j[i] = new controller(
						"", "", "", "",
						"joystick "+(i+1)+" button 2",
						"joystick "+(i+1)+" button 3",
						"joystick "+(i+1)+" button 1",
						"joystick "+(i+1)+" button 0",
						"joystick "+(i+1)+" button 8",
						"joystick "+(i+1)+" button 7"
					);
				}
				
			}
		}
		
		printGamepads();
		
		
		// On systemID 1 the joystick table becomes empty, so every joystick range check fails and
		// all input goes through cont_kb. In that layout the buttons are bound to joystick 1 and
		// the directions stay on the arrow keys.
		if ( GC_main.systemID==1 ){
			cont_j = new controller[0];
			cont_kb = new controller(
				"right", "down", "left", "up",
				"joystick 1 button 0",
				"joystick 1 button 2",
				"joystick 1 button 1",
				"joystick 1 button 3",
				"",
				"joystick 1 button 5"
			);
		}
	}
	
	public void printGamepads(){
		// Re-reads the names so the printed list reflects devices connected now; at most as many
		// names as there are joystick layouts are printed.
		jNames = Input.GetJoystickNames();
		
		int num = Mathf.Min(jNames.Length, cont_j.Length);
		if ( num>0 ){
			for( int i=0 ; i<num ; i++ ){
				print( jNames[i] );
			}
		}
	}
	
	/// <summary>
	/// Type 1 moves directions to WASD and buttons to bracketed key names; any other value restores
	/// the default arrow-key layout.
	/// </summary>
	public void ChangeKeyboard(int type){
		if ( type == 1 ){
			cont_kb = new controller(
				"d", "s", "a", "w", "[5]", "[4]", "[6]", "[8]", "", "[9]"
			);
		}
		else{
			cont_kb = new controller(
				"right", "down", "left", "up", "s", "a", "d", "w", "", "e"
			);
		}
	}
	
	// INPUT_SETTERS
	// THAT LET OTHER SCRIPTS CHANGE THE value THAT AFFECT THIS SCRIPT
	public void set_input( int [] new_joy_num, bool [] new_has_kb ){
		// Both arrays need at least five entries; the values are copied in one by one, so later
		// changes to the caller's arrays do not reach this component.
		for( int i=0 ; i<=4 ; i++ ){
			p_joy_num[i] = new_joy_num[i];
			p_has_kb[i] = new_has_kb[i];
		}
	}
	
	// INPUT GETTERS
	// DECIDE WHAT KEY/BUTTON DO
	public bool IsInputPause( int p_num ){
		// A positive pause counter blocks every query for that player, including the _digi
		// bookkeeping.
		if ( GC_main.playerInputPause[p_num] > 0 ) return true;
		return false;
	}
	
	public bool UP( int p_num ){
		// ERROR
		if ( p_num<0 || p_num>=p_joy_num.Length ) return false;
		
		// STOP
		if ( IsInputPause(p_num)) return false;
		
		// KEYBOARD?
		if ( p_has_kb[p_num] ){
			// Keyboard directions count while held. During UI pause the arrow key also counts, but
			// only on the frame it goes down, so menus can be stepped with arrows even under the
			// WASD layout.
			if ( Input.GetKey( cont_kb.up ) ) return true;
			if ( GC_main.UI_pause ){
				if ( Input.GetKeyDown("up") ) return true;
			}
		}
		
		// JOYSTICK?
		int jNum = p_joy_num[p_num];
		// Also reached when the keyboard gave nothing; a player without a valid joystick slot
		// stops here with false.
		if ( jNum<0 || jNum>=cont_j.Length ) return false;
		// Either vertical axis above 0.1 counts as up, leaving a small dead zone; DOWN reads the
		// same two axes below -0.1.
		if ( Input.GetAxisRaw("joystick "+(jNum+1)+" axis v") > 0.1f
			|| Input.GetAxisRaw("joystick "+(jNum+1)+" axis v2") > 0.1f
		){
			return true;
		}
		
		// NO INPUT
		return false;
	}
	public bool UP_digi( int p_num ){
		if ( p_num<0 || p_num>=p_joy_num.Length ) return false;
		
		// STOP
		if ( IsInputPause(p_num)) return false;
		
		// START
		bool result = false;
		bool curBool = UP(p_num);
		// Rising-edge test: true only when the direction is held now and was not held on the
		// previous call. Example: held across three calls gives true, false, false.
		if ( !p_last_UP[p_num] && curBool ){
			result = true;
		}
		// Stored on every call that passes the checks, so calling this more than once per frame
		// for a player would consume the press. A paused player returns earlier and keeps the old
		// value.
		p_last_UP[p_num] = curBool;
		return result;
	}
	
	public bool DOWN( int p_num ){
		// ERROR
		if ( p_num<0 || p_num>=p_joy_num.Length ) return false;
		
		// STOP
		if ( IsInputPause(p_num)) return false;
		
		// KEYBOARD?
		if ( p_has_kb[p_num] ){
			if ( Input.GetKey( cont_kb.down ) ) return true;
			if ( GC_main.UI_pause ){
				if ( Input.GetKeyDown("down") ) return true;
			}
		}
		
		// JOYSTICK?
		int jNum = p_joy_num[p_num];
		if ( jNum<0 || jNum>=cont_j.Length ) return false;
		if ( Input.GetAxisRaw("joystick "+(jNum+1)+" axis v") < -0.1f
			|| Input.GetAxisRaw("joystick "+(jNum+1)+" axis v2") < -0.1f
		){
			return true;
		}
		
		// NO INPUT
		return false;
	}
	public bool DOWN_digi( int p_num ){
		if ( p_num<0 || p_num>=p_joy_num.Length ) return false;
		
		// STOP
		if ( IsInputPause(p_num)) return false;
		
		// START
		bool result = false;
		bool curBool = DOWN(p_num);
		if ( !p_last_DOWN[p_num] && curBool ){
			result = true;
		}
		p_last_DOWN[p_num] = curBool;
		return result;
	}
	
	public bool LEFT( int p_num ){
		// ERROR
		if ( p_num<0 || p_num>=p_joy_num.Length ) return false;
		
		// STOP
		if ( IsInputPause(p_num)) return false;
		
		// KEYBOARD?
		if ( p_has_kb[p_num] ){
			
			if ( Input.GetKey( cont_kb.left ) ) return true;
			if ( GC_main.UI_pause ){
				if ( Input.GetKeyDown("left") ) return true;
			}
		}
		
		// JOYSTICK?
		int jNum = p_joy_num[p_num];
		if ( jNum<0 || jNum>=cont_j.Length ) return false;
		// Horizontal axes follow the same rule: below -0.1 is left, above 0.1 is right.
		if ( Input.GetAxisRaw("joystick "+(jNum+1)+" axis h") < -0.1f
			|| Input.GetAxisRaw("joystick "+(jNum+1)+" axis h2") < -0.1f
		){
			return true;
		}
		
		// NO INPUT
		return false;
	}
	public bool LEFT_digi( int p_num ){
		if ( p_num<0 || p_num>=p_joy_num.Length ) return false;
		
		// STOP
		if ( IsInputPause(p_num)) return false;
		
		// START
		bool result = false;
		bool curBool = LEFT(p_num);
		if ( !p_last_LEFT[p_num] && curBool ){
			result = true;
		}
		p_last_LEFT[p_num] = curBool;
		return result;
	}
	
	public bool RIGHT( int p_num ){
		// ERROR
		if ( p_num<0 || p_num>=p_joy_num.Length ) return false;
		
		// STOP
		if ( IsInputPause(p_num)) return false;
		
		// KEYBOARD?
		if ( p_has_kb[p_num] ){
			if ( Input.GetKey( cont_kb.right ) ) return true;
			if ( GC_main.UI_pause ){
				if ( Input.GetKeyDown("right") ) return true;
			}
		}
		
		// JOYSTICK?
		int jNum = p_joy_num[p_num];
		if ( jNum<0 || jNum>=cont_j.Length ) return false;
		if ( Input.GetAxisRaw("joystick "+(jNum+1)+" axis h") > 0.1f
			|| Input.GetAxisRaw("joystick "+(jNum+1)+" axis h2") > 0.1f
		){
			return true;
		}
		
		// NO INPUT
		return false;
	}
	public bool RIGHT_digi( int p_num ){
		if ( p_num<0 || p_num>=p_joy_num.Length ) return false;
		
		// STOP
		if ( IsInputPause(p_num)) return false;
		
		// START
		bool result = false;
		bool curBool = RIGHT(p_num);
		if ( !p_last_RIGHT[p_num] && curBool ){
			result = true;
		}
		p_last_RIGHT[p_num] = curBool;
		return result;
	}
	
	
	
	public bool X( int p_num ){
		// ERROR
		if ( p_num<0 || p_num>=p_joy_num.Length ) return false;
		
		// STOP
		if ( IsInputPause(p_num)) return false;
		
		// KEYBOARD?
		if ( p_has_kb[p_num] ){
			// GC_gui.ButtonsShowKeyboard gets true after a keyboard press and false after a
			// gamepad press. The gamepad case applies only to players who also have keyboard
			// access.
			if ( Input.GetKeyDown( cont_kb.x ) ){
				GC_gui.ButtonsShowKeyboard(true, p_num);
				return true;
			}
			if ( GC_main.UI_pause ){
				if ( Input.GetKeyDown("return") || Input.GetKeyDown("enter") ){
					GC_gui.ButtonsShowKeyboard(true, p_num);
					return true;
				}
			}
		}
		
		// JOYSTICK?
		int jNum = p_joy_num[p_num];
		if ( jNum<0 || jNum>=cont_j.Length ) return false;
		// Buttons use GetKeyDown, so unlike directions they report only the frame of the press.
		if ( Input.GetKeyDown( cont_j[jNum].x ) ){
			if ( p_has_kb[p_num] ){
				GC_gui.ButtonsShowKeyboard(false, p_num);
			}
			return true;
		}
		
		// NO INPUT
		return false;
	}
	
	
	
	public bool SQUARE( int p_num ){
		// ERROR
		if ( p_num<0 || p_num>=p_joy_num.Length ) return false;
		
		// STOP
		if ( IsInputPause(p_num)) return false;
		
		// KEYBOARD?
		if ( p_has_kb[p_num] ){
			if ( Input.GetKeyDown( cont_kb.square ) ) return true;
		}
		
		// JOYSTICK?
		int jNum = p_joy_num[p_num];
		if ( jNum<0 || jNum>=cont_j.Length ) return false;
		if ( Input.GetKeyDown( cont_j[jNum].square ) ) return true;
		
		// NO INPUT
		return false;
	}
	
	
	
	public bool O( int p_num ){
		// ERROR
		if ( p_num<0 || p_num>=p_joy_num.Length ) return false;
		
		// STOP
		if ( IsInputPause(p_num)) return false;
		
		// KEYBOARD?
		if ( p_has_kb[p_num] ){
			if ( Input.GetKeyDown( cont_kb.o ) ) return true;
			if ( GC_main.UI_pause ){
				// During UI pause escape also counts as O, just as return and enter count as X.
				if ( Input.GetKeyDown("escape") ) return true;
			}
		}
		
		// JOYSTICK?
		int jNum = p_joy_num[p_num];
		if ( jNum<0 || jNum>=cont_j.Length ) return false;
		if ( Input.GetKeyDown( cont_j[jNum].o ) ){
			return true;
		}
		
		// NO INPUT
		return false;
	}
	
	
	
	public bool TRIANGLE( int p_num ){
		// ERROR
		if ( p_num<0 || p_num>=p_joy_num.Length ) return false;
		
		// STOP
		if ( IsInputPause(p_num)) return false;
		
		// KEYBOARD?
		if ( p_has_kb[p_num] ){
			if ( Input.GetKeyDown( cont_kb.triangle ) ) return true;
		}
		
		// JOYSTICK?
		int jNum = p_joy_num[p_num];
		if ( jNum<0 || jNum>=cont_j.Length ) return false;
		if ( Input.GetKeyDown( cont_j[jNum].triangle ) ) return true;
		
		// NO INPUT
		return false;
	}
	
	
	
	public bool START( int p_num ){
		// ERROR
		if ( p_num<0 || p_num>=p_joy_num.Length ) return false;
		
		// STOP
		if ( IsInputPause(p_num)) return false;
		
		// KEYBOARD?
		// During UI pause the keyboard START keys stay silent, so return and escape act only
		// as X and O there. The gamepad start button still works.
		if ( p_has_kb[p_num] && !GC_main.UI_pause ){
			if ( Input.GetKeyDown("return") ) return true;
			if ( Input.GetKeyDown("enter") ) return true;
			if ( Input.GetKeyDown("escape") ) return true;
		}
		
		// JOYSTICK?
		int jNum = p_joy_num[p_num];
		if ( jNum<0 || jNum>=cont_j.Length ) return false;
		if ( Input.GetKeyDown( cont_j[jNum].start ) ) return true;
		
		// NO INPUT
		return false;
	}
	
	
	
	public bool BLOCK( int p_num ){
		// ERROR
		if ( p_num<0 || p_num>=p_joy_num.Length ) return false;
		
		// STOP
		if ( IsInputPause(p_num)) return false;
		
		// KEYBOARD?
		if ( p_has_kb[p_num] ){
			if ( Input.GetKeyDown( cont_kb.block ) ) return true;
		}
		
		// JOYSTICK?
		int jNum = p_joy_num[p_num];
		if ( jNum<0 || jNum>=cont_j.Length ) return false;
		if ( Input.GetKeyDown( cont_j[jNum].block ) ) return true;
		
		// NO INPUT
		return false;
	}
	
}
