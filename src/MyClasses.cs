/*
 * Holds the game's skill and buff definitions as static lookup tables, plus two small
 * MonoBehaviour components. A static constructor fills a Dictionary<string, Skill> and a
 * Dictionary<string, Buff> once, before the first use of AllSkills, and publishes them through s
 * and b. Each Skill bundles an animation name, flags, timed Events, Combo windows and an AutoMove.
 * Events, Combo, AutoMove and Buff are plain data holders, and several of their constructors set
 * unused fields to -1 or empty values. DeathSpawn plays a sound and fires a set of shots from its
 * object's position when StartSpawn is called, and Link opens its stored address when its object
 * is clicked.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Has only static members. Entries are read by key, as in AllSkills.s["knight_a"], and reading a
/// key that was never added through the indexer throws KeyNotFoundException.
/// </summary>
public class AllSkills{

	/// <summary>
	/// Keyed by the lookup name, which is separate from Skill.aniName. Several keys share one
	/// animation name; for example knight_a, barb_a and pala_a all use "a".
	/// </summary>
	public static Dictionary<string, Skill> s;
	/// <summary>
	/// The keys here match the names carried by the "buff" events in s: buff_block and
	/// buff_boss_block.
	/// </summary>
	public static Dictionary<string, Buff> b;

	/// <summary>
	/// Runs once, before the first access to s or b. Dictionary.Add throws on a duplicate key. An
	/// exception here leaves AllSkills unusable for the rest of the run, because every later access
	/// throws TypeInitializationException, so each key added below must be unique.
	/// </summary>
	static AllSkills(){

		// Filled locally and assigned to s only after every entry is added. Entries with a float
		// as the sixth argument (whirlwind, hurricane) bind to the 13-parameter Skill constructor,
		// which inserts moveMulti right after allowMove.
		Dictionary<string, Skill> tempDic = new Dictionary<string, Skill>();

		//Dictionary format: Key (for search), Skill stats:
//(string _an, string _gn, float _s, string _nsn, bool _am, bool _ask, bool _ig, bool _ie, bool _ii, Events[] events, Combo[] comboReq)

		//Basics
tempDic.Add("flinch", new Skill ("flinch","",1.0f,"",false,false,false,false,false, new Events[]{}, new Combo[]{}, new AutoMove()));
// Same values as flinch under its own key: no events, no combos, and the do-nothing AutoMove.
tempDic.Add("airFlinch", new Skill ("airFlinch","",1.0f,"",false,false,false,false,false, new Events[]{}, new Combo[]{}, new AutoMove()));
// The only entry with isGrounded set. Each Combo stores a source key, a target key and a frame
// window. Here knight_a, barb_a and pala_a map to standUp_a in frames 3–7, buff_block maps to
// itself from frame 2, and buff_boss_block maps to itself from frame 1.
tempDic.Add("grounded", new Skill ("grounded","",1.0f,"",false,false,true,false,false, 
								 	new Events[]{
								 		new Events(0,"sound",7)
								 	},
								 	new Combo[]{
										new Combo("buff_block", "buff_block", 2, 7),
										new Combo("buff_boss_block", "buff_boss_block", 1, 7),
										new Combo("knight_a", "standUp_a", 3, 7),
										new Combo("barb_a", "standUp_a", 3, 7),
										new Combo("pala_a", "standUp_a", 3, 7) 
									}, new AutoMove()));
// Sets isEndu and moves over frames 1–2 with x 2 and y 1. The events array is not sorted by frame:
// the frame-2 magnet comes before the frame-0 sound, and most melee entries follow the same order.
tempDic.Add("standUp_a", new Skill ("ad","od",1.2f, "",false,false,false,true,false, 
									new Events[]{
										new Events(2,"magnet","magnet_standUp_a",0,0,2.5f),
										new Events(0,"sound",0) 
									}, new Combo[]{}, new AutoMove(1,2,2,1,0)));

		//Battlemage
tempDic.Add("knight_a", new Skill ("a","o",1.0f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"magnet","magnet_knight_a",0,0,2.5f),
										new Events(0,"sound",0) 
									},
									new Combo[]{
										new Combo("knight_a", "knight_a2", 3, 4),
										new Combo("sky_slash", "sky_slash", 3, 4),
										new Combo("sword_blast", "sword_blast", 3, 4),
										new Combo("shield_dash", "shield_dash", 3, 4),
										new Combo("sword_dash", "sword_dash", 3, 4) 
									},	new AutoMove(1,2,2,1,0)));

// knight_a, knight_a2 and knight_a3 chain through the knight_a source key. knight_a maps it to
// knight_a2, knight_a2 maps it to knight_a3, and knight_a3 has no knight_a combo, so the chain
// stops there while the four special skills stay reachable from every step.
tempDic.Add("knight_a2", new Skill ("ad","o",1.0f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"magnet","magnet_knight_ad",0,0,2.5f),
										new Events(0,"sound",0) 
									},
									new Combo[]{
										new Combo("knight_a", "knight_a3", 3, 4),
										new Combo("sky_slash", "sky_slash", 3, 4),
										new Combo("sword_blast", "sword_blast", 3, 4),
										new Combo("shield_dash", "shield_dash", 3, 4),
										new Combo("sword_dash", "sword_dash", 3, 4) 
									},	new AutoMove(1,3,2,1,0)));

// The AutoMove here spans frames 1–2 with x 1 and y 1.5. The first step used x 2 and y 1 over
// frames 1–2, and the second step used the same x and y over frames 1–3.
tempDic.Add("knight_a3", new Skill ("au","o",1.0f, "",false,false,false,false,false, 
										new Events[]{
										new Events(2,"magnet","magnet_knight_au",0,0,2.5f),
										new Events(0,"sound",0) 
									},
									new Combo[]{
										new Combo("sky_slash", "sky_slash", 3, 4),
										new Combo("sword_blast", "sword_blast", 3, 4),
										new Combo("shield_dash", "shield_dash", 3, 4),
										new Combo("sword_dash", "sword_dash", 3, 4) 
									},	new AutoMove(1,2,1,1.5f,0)));

// Shot skills spawn their prefab at frame 2 with zero offset, and the sixth argument stays 0 where
// melee magnets pass a duration. The sound here is also at frame 2, not frame 0.
tempDic.Add("sky_slash", new Skill ("au","o",1.3f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"shot","shot_sky_slash",0,0,0),
										new Events(2,"sound",1) 
									},
									new Combo[]{}, new AutoMove()));

tempDic.Add("sword_blast", new Skill ("ad","ro",1.3f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"shot","shot_sword_blast",0,0,0),
										new Events(2,"sound",1) 
									},
									new Combo[]{}, new AutoMove()));

// Differs from sword_dash only in groupName, in isInvi being set, and in its AutoMove ending at
// frame 3 instead of 5. Both move x 7.5 from frame 0, with a frame-0 magnet of duration 3.8.
tempDic.Add("shield_dash", new Skill ("dash","dro",1.0f, "",false,false,false,false,true, 
									new Events[]{
										new Events(0,"magnet","magnet_shield_dash",0,0,3.8f),
										new Events(0,"sound",1) 
									},
									new Combo[]{}, new AutoMove(0,3,7.5f,1,0)));

tempDic.Add("sword_dash", new Skill ("dash","ro",1.0f, "",false,false,false,false,false, 
									new Events[]{
										new Events(0,"magnet","magnet_sword_dash",0,0,3.8f),
										new Events(0,"sound",1) 
									},
									new Combo[]{}, new AutoMove(0,5,7.5f,1,0)));

// Its speed multiplier of 10 is the highest in the table, shared only with buff_boss_block. The
// single frame-0 event names the buff_block entry of b.
tempDic.Add("buff_block", new Skill ("stand","d",10f, "",false,false,false,true,false, 
									new Events[]{ new Events(0,"buff","buff_block",0,0,0)},
									new Combo[]{}, new AutoMove()));

		//Barbarian
tempDic.Add("barb_a", new Skill ("a","o",0.8f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"magnet","magnet_barb_a",0,0,2.5f),
										new Events(0,"sound",0) 
									},
									new Combo[]{
										new Combo("barb_a", "barb_a2", 3, 4),
										new Combo("whirlwind", "whirlwind", 3, 4),
										new Combo("hurricane", "hurricane", 3, 4),
										new Combo("throw_axe", "throw_axe", 3, 4),
										new Combo("shockwave", "shockwave", 3, 4) 
									},	new AutoMove(1,2,2,1,0)));

// The barbarian chain mirrors the knight one through the barb_a source key, but its aniNames run
// "a", "au", "ad" where the knight's run "a", "ad", "au".
tempDic.Add("barb_a2", new Skill ("au","o",0.8f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"magnet","magnet_barb_au",0,0,2.5f),
										new Events(0,"sound",0) 
									},
									new Combo[]{
										new Combo("barb_a", "barb_a3", 3, 4),
										new Combo("whirlwind", "whirlwind", 3, 4),
										new Combo("hurricane", "hurricane", 3, 4),
										new Combo("throw_axe", "throw_axe", 3, 4),
										new Combo("shockwave", "shockwave", 3, 4) 
									},	new AutoMove(1,2,2,1,0)));

tempDic.Add("barb_a3", new Skill ("ad","o",0.8f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"magnet","magnet_barb_ad",0,0,2.5f),
										new Events(0,"sound",0) 
									},
									new Combo[]{
										new Combo("whirlwind", "whirlwind", 3, 4),
										new Combo("hurricane", "hurricane", 3, 4),
										new Combo("throw_axe", "throw_axe", 3, 4),
										new Combo("shockwave", "shockwave", 3, 4) 
									},	new AutoMove(1,2,2,1,0)));

tempDic.Add("throw_axe", new Skill ("throwAxe","ro",1.0f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"shot","shot_throw_axe",0,0,0),
										new Events(2,"sound",1) 
									},
									new Combo[]{}, new AutoMove()));

tempDic.Add("shockwave", new Skill ("ad","o",1.3f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"shot","shot_shockwave",0,0,0),
										new Events(2,"sound",1) 
									},
									new Combo[]{}, new AutoMove()));

// Uses the 13-parameter constructor: allowMove true, moveMulti 0.5, allowSkills false, isEndu
// true. Sound fires on every second frame from 1 to 7, and the only combo, back to barb_a, opens
// at frame 7 and closes at 8.
tempDic.Add("whirlwind", new Skill ("whirlwind","do",0.9f, "",true,0.5f,false,false,true,false, 
									new Events[]{
										new Events(0,"magnet","magnet_whirlwind",0,0,8.8f),
										new Events(1,"sound",0),
										new Events(3,"sound",0),
										new Events(5,"sound",0),
										new Events(7,"sound",0)
									},
									new Combo[]{
										new Combo("barb_a", "barb_a", 7, 8)
									}, new AutoMove()));

// Same layout as whirlwind, stretched. The magnet duration is 12.8 instead of 8.8, sounds run
// every second frame up to 11, and the barb_a window is 11–12. Unlike whirlwind it leaves isEndu
// false and uses groupName "o".
tempDic.Add("hurricane", new Skill ("whirlwind","o",0.9f, "",true,0.5f,false,false,false,false, 
									new Events[]{
										new Events(0,"magnet","magnet_whirlwind",0,0,12.8f),
										new Events(1,"sound",0),
										new Events(3,"sound",0),
										new Events(5,"sound",0),
										new Events(7,"sound",0),
										new Events(9,"sound",0),
										new Events(11,"sound",0)
									},
									new Combo[]{
										new Combo("barb_a", "barb_a", 11, 12)
									}, new AutoMove()));

		//Paladin
tempDic.Add("pala_a", new Skill ("a","o",0.9f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"magnet","magnet_pala_a",0,0,2.5f),
										new Events(0,"sound",0) 
									},
									new Combo[]{
										new Combo("pala_a", "pala_a2", 3, 4),
										new Combo("spirit", "spirit", 3, 4),
										new Combo("holy_cross", "holy_cross", 3, 4),
										new Combo("cross_trap", "cross_trap", 3, 4),
										new Combo("force_nova", "force_nova", 3, 4)
									},	new AutoMove(1,2,2,1,0)));

// The paladin chain follows the same pattern through pala_a, but its third step, pala_a3, is a
// frame-2 shot skill with aniName "spell" rather than a melee hit.
tempDic.Add("pala_a2", new Skill ("ad","o",0.9f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"magnet","magnet_pala_ad",0,0,2.5f),
										new Events(0,"sound",0) 
									},
									new Combo[]{
										new Combo("pala_a", "pala_a3", 3, 4),
										new Combo("spirit", "spirit", 3, 4),
										new Combo("holy_cross", "holy_cross", 3, 4),
										new Combo("cross_trap", "cross_trap", 3, 4),
										new Combo("force_nova", "force_nova", 3, 4)
									},	new AutoMove(1,2,2,1,0)));

// Keeps the four special combos but drops the pala_a entry, so the chain ends here.
tempDic.Add("pala_a3", new Skill ("spell","ro",0.9f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"shot","shot_pala_a3",0,0,0),
										new Events(2,"sound",1) 
									},
									new Combo[]{
										new Combo("spirit", "spirit", 3, 4),
										new Combo("holy_cross", "holy_cross", 3, 4),
										new Combo("cross_trap", "cross_trap", 3, 4),
										new Combo("force_nova", "force_nova", 3, 4)
									}, new AutoMove()));

tempDic.Add("spirit", new Skill ("spell","ro",1.3f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"shot","shot_spirit",0,0,0),
										new Events(2,"sound",1) 
									},
									new Combo[]{}, new AutoMove()));

tempDic.Add("holy_cross", new Skill ("spell","ro",1.3f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"shot","shot_holy_cross",0,0,0),
										new Events(2,"sound",1) 
									},
									new Combo[]{}, new AutoMove()));

tempDic.Add("cross_trap", new Skill ("spell","ro",1.3f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"shot","shot_cross_trap",0,0,0),
										new Events(2,"sound",1) 
									},
									new Combo[]{}, new AutoMove()));

// Unlike the other paladin spells it sets isEndu, uses groupName "d", and runs at speed 0.7.
tempDic.Add("force_nova", new Skill ("spell","d",0.7f, "",false,false,false,true,false, 
									new Events[]{
										new Events(2,"shot","shot_force_nova",0,0,0),
										new Events(2,"sound",1) 
									},
									new Combo[]{}, new AutoMove()));

		//Dungeon Mobs
tempDic.Add("headless_a", new Skill ("a","o",0.7f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"magnet","magnet_headless_a",0,0,2.5f),
										new Events(0,"sound",0) 
									},
									new Combo[]{},	new AutoMove(1,2,2,1,0)));

// Mob melee entries copy the basic-attack layout (frame-2 magnet of 2.5, frame-0 sound, AutoMove
// from frame 1) but with an empty combo list.
tempDic.Add("ghost_a", new Skill ("a","o",0.7f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"magnet","magnet_ghost_a",0,0,2.5f),
										new Events(0,"sound",0) 
									},
									new Combo[]{},	new AutoMove(1,2,2,1,0)));

tempDic.Add("skeleton_a", new Skill ("a","o",1f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"magnet","magnet_skeleton_a",0,0,2.5f),
										new Events(0,"sound",0) 
									},
									new Combo[]{},	new AutoMove(1,3,2,1,0)));

tempDic.Add("bat_a", new Skill ("a","o",0.7f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"magnet","magnet_bat_wave",0,0,2.5f),
										new Events(0,"sound",0) 
									},
									new Combo[]{},	new AutoMove(1,2,2,1,0)));

tempDic.Add("wyrm_a", new Skill ("a","o",0.9f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"magnet","magnet_skeleton_a",0,0,2.5f),
										new Events(0,"sound",0) 
									},
									new Combo[]{},	new AutoMove(1,3,2,1,0)));

tempDic.Add("spear_wyrm_a", new Skill ("a","o",0.8f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"magnet","magnet_spear_wyrm_a",0,0,2.5f),
										new Events(0,"sound",0) 
									},
									new Combo[]{},	new AutoMove(1,2,2,1,0)));

tempDic.Add("spider_a", new Skill ("a","o",0.7f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"magnet","magnet_spider_a",0,0,2.5f),
										new Events(0,"sound",0) 
									},
									new Combo[]{},	new AutoMove(1,2,2,1,0)));

// Mob throw entries use aniName "throw" and a frame-2 shot. The head throws use sound index 20 and
// the spear throws use index 1.
tempDic.Add("throw_head", new Skill ("throw","ro",1.0f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"shot","shot_throw_head",0,0,0),
										new Events(2,"sound",20) 
									},
									new Combo[]{}, new AutoMove()));

tempDic.Add("throw_head1", new Skill ("throw","ro",1.0f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"shot","shot_throw_head1",0,0,0),
										new Events(2,"sound",20) 
									},
									new Combo[]{}, new AutoMove()));

tempDic.Add("throw_spear", new Skill ("throw","ro",1.0f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"shot","shot_throw_spear",0,0,0),
										new Events(2,"sound",1) 
									},
									new Combo[]{}, new AutoMove()));

tempDic.Add("throw_spear1", new Skill ("throw","ro",1.0f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"shot","shot_throw_spear1",0,0,0),
										new Events(2,"sound",1) 
									},
									new Combo[]{}, new AutoMove()));

// Fires three shots on the same frame, listed in the order head 2, head 1, head 3, with a single
// sound.
tempDic.Add("codon_throw", new Skill ("throw","ro",1.0f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"shot","shot_codon_head_2",0,0,0),
										new Events(2,"shot","shot_codon_head_1",0,0,0),
										new Events(2,"shot","shot_codon_head_3",0,0,0),
										new Events(2,"sound",20) 
									},
									new Combo[]{}, new AutoMove()));

tempDic.Add("nova", new Skill ("spell","o",0.7f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"shot","shot_force_nova",0,0,0),
										new Events(2,"sound",1) 
									},
									new Combo[]{}, new AutoMove()));

		//Bosses
tempDic.Add("echo", new Skill ("spell","ro",1.0f, "",false,false,false,false,false, 
				  					new Events[]{
											new Events(2,"shot","shot_echo",0.5f,0,0),
											new Events(2,"sound",20) 
									},
									new Combo[]{}, new AutoMove()));

// The two shot_echo events use the 7-argument Events constructor to set angles 350 and 10, 20
// degrees apart on either side of 0. Both keep the 0.5 x offset used by echo.
tempDic.Add("double_echo", new Skill ("spell","ro",1.0f, "",false,false,false,false,false, 
				  					new Events[]{
											new Events(2,"shot","shot_echo",0.5f,0,0,350),
											new Events(2,"shot","shot_echo",0.5f,0,0,10),
											new Events(2,"sound",20) 
									},
									new Combo[]{}, new AutoMove()));

// Spreads four shots over frames 1–4 at angles 345, 355, 5 and 15, 10 degrees apart, with its own
// sound event on each of those frames.
tempDic.Add("quad_echo", new Skill ("spell","ro",1.0f, "",false,false,false,false,false, 
				  					new Events[]{
											new Events(1,"shot","shot_echo",0.5f,0,0, 345),
											new Events(2,"shot","shot_echo",0.5f,0,0, 355),
											new Events(3,"shot","shot_echo",0.5f,0,0, 5),
											new Events(4,"shot","shot_echo",0.5f,0,0, 15),
											new Events(1,"sound",20),
											new Events(2,"sound",20),
											new Events(3,"sound",20),
											new Events(4,"sound",20)
									},
									new Combo[]{}, new AutoMove()));

tempDic.Add("web", new Skill ("spell","ro",1.0f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"shot","shot_web",0,0,0),
										new Events(2,"sound",19) 
									},
									new Combo[]{}, new AutoMove()));

tempDic.Add("wind_ele_a", new Skill ("a","ro",0.7f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"shot","shot_pala_a3",0,0,0),
										new Events(2,"sound",1) 
									},
									new Combo[]{}, new AutoMove()));

tempDic.Add("storm", new Skill ("spell","ro",1.0f, "",false,false,false,false,false, 
									new Events[]{
										new Events(2,"shot","shot_storm",0,0,0),
										new Events(2,"sound",1) 
									},
									new Combo[]{}, new AutoMove()));

// Speed 10 and isEndu like buff_block, but its event names the buff_boss_block entry of b.
tempDic.Add("buff_boss_block", new Skill ("stand","d",10f, "",false,false,false,true,false, 
									new Events[]{ new Events(0,"buff","buff_boss_block",0,0,0)},
									new Combo[]{}, new AutoMove()));

// Ulti entries share speed 0.25, isInvi and a frame-0 ulti_indicator shot. Their g_shot offsets
// stay within 0–16 in x and 0–6 in y. Here one shot comes from each corner with its own angle:
// (0,0) at 45, (16,0) at 135, (16,6) at 225 and (0,6) at 315.
tempDic.Add("ulti_corners", new Skill ("ulti","ro",0.25f, "",false,false,false,false,true, 
									new Events[]{
											new Events(0, "shot", "ulti_indicator", 0,0,0),
											new Events(0, "g_shot", "x_shot", 0, 0,0,45),
											new Events(0, "g_shot", "x_shot", 16, 0,0,135),
											new Events(0, "g_shot", "x_shot", 16, 6,0,225),
											new Events(0, "g_shot", "x_shot", 0, 6,0,315),
											new Events(0, "sound", 11)
									},
									new Combo[]{}, new AutoMove()));

// Adds an x_shot2 one step along x and an x_shot3 one step along y from each corner, both at that
// corner's angle. For example, corner (16,6) also gets (15,6) and (16,5).
tempDic.Add("ulti_corners2", new Skill ("ulti","ro",0.25f, "",false,false,false,false,true, 
									new Events[]{
											new Events(0, "shot", "ulti_indicator", 0,0,0),

											new Events(0, "g_shot", "x_shot", 0, 0,0,45),
											new Events(0, "g_shot", "x_shot2", 1, 0,0,45),
											new Events(0, "g_shot", "x_shot3", 0, 1,0,45),

											new Events(0, "g_shot", "x_shot", 16, 0,0,135),
											new Events(0, "g_shot", "x_shot2", 15, 0,0,135),
											new Events(0, "g_shot", "x_shot3", 16, 1,0,135),

											new Events(0, "g_shot", "x_shot", 16, 6,0,225),
											new Events(0, "g_shot", "x_shot2", 15, 6,0,225),
											new Events(0, "g_shot", "x_shot3", 16, 5,0,225),

											new Events(0, "g_shot", "x_shot", 0, 6,0,315),
											new Events(0, "g_shot", "x_shot2", 1, 6,0,315),
											new Events(0, "g_shot", "x_shot3", 0, 5,0,315),

											new Events(0, "sound", 11)
									},
									new Combo[]{}, new AutoMove()));

// Rows 0–1 and 5–6 fire from x 0 at angle 0, while rows 2–4 fire from x 16 at angle 180.
tempDic.Add("ulti_232", new Skill ("ulti","ro",0.25f, "",false,false,false,false,true, 
										new Events[]{
											new Events(0, "shot", "ulti_indicator", 0,0,0),

											new Events(0, "g_shot", "x_shot", 0, 0,0,0),
											new Events(0, "g_shot", "x_shot", 0, 1,0,0),

											new Events(0, "g_shot", "x_shot", 16, 2,0,180),
											new Events(0, "g_shot", "x_shot", 16, 3,0,180),
											new Events(0, "g_shot", "x_shot", 16, 4,0,180),

											new Events(0, "g_shot", "x_shot", 0, 5,0,0),
											new Events(0, "g_shot", "x_shot", 0, 6,0,0),

											new Events(0, "sound", 11)
									},
									new Combo[]{}, new AutoMove()));

// Columns at y 0 fire at angle 90 and columns at y 6 fire at 270. Columns 7–9 get no shot.
tempDic.Add("ulti_vert_223_322", new Skill ("ulti","ro",0.25f, "",false,false,false,false,true, 
									new Events[]{
											new Events(0, "shot", "ulti_indicator", 0,0,0),

											new Events(0, "g_shot", "x_shot", 0, 0,0,90),
											new Events(0, "g_shot", "x_shot", 1, 0,0,90),
											new Events(0, "g_shot", "x_shot", 2, 6,0,270),
											new Events(0, "g_shot", "x_shot", 3, 6,0,270),
											new Events(0, "g_shot", "x_shot", 4, 0,0,90),
											new Events(0, "g_shot", "x_shot", 5, 0,0,90),
											new Events(0, "g_shot", "x_shot", 6, 0,0,90),

											new Events(0, "g_shot", "x_shot", 10, 6,0,270),
											new Events(0, "g_shot", "x_shot", 11, 6,0,270),
											new Events(0, "g_shot", "x_shot", 12, 6,0,270),
											new Events(0, "g_shot", "x_shot", 13, 0,0,90),
											new Events(0, "g_shot", "x_shot", 14, 0,0,90),
											new Events(0, "g_shot", "x_shot", 15, 6,0,270),
											new Events(0, "g_shot", "x_shot", 16, 6,0,270),

											new Events(0, "sound", 11)
									},
									new Combo[]{}, new AutoMove()));

// All five shots come from x 16 at angle 180 on rows 1–5: x_shot in the middle row 3, x_shot2 on
// rows 2 and 4, and x_shot3 on rows 1 and 5.
tempDic.Add("ulti_050", new Skill ("ulti","ro",0.25f, "",false,false,false,false,true, 
									new Events[]{
											new Events(0, "shot", "ulti_indicator", 0,0,0),

											new Events(0, "g_shot", "x_shot3", 16, 1,0,180),
											new Events(0, "g_shot", "x_shot2", 16, 2,0,180),
											new Events(0, "g_shot", "x_shot", 16, 3,0,180),
											new Events(0, "g_shot", "x_shot2", 16, 4,0,180),
											new Events(0, "g_shot", "x_shot3", 16, 5,0,180),

											new Events(0, "sound", 11)
									},
									new Combo[]{}, new AutoMove()));

		//Static var for accessing from the whole game
		s = tempDic;

//(string _pn, float _dur, bool _ie, bool _ii, float _dt)

		Dictionary<string, Buff> tempDic2 = new Dictionary<string, Buff>();
		// buff_block lasts 0.7 with isEndu set and damageTaken 0.5.
		tempDic2.Add("buff_block", new Buff("buff_block",0.7f, true, false, 0.5f));
		// Lasts 10 and keeps damageTaken at 1, the same value the invalid Buff() uses.
		tempDic2.Add("buff_boss_block", new Buff("buff_boss_block",10f, true, false, 1f));

		//Static var for accessing from the whole game
		b = tempDic2;
	}
}

//Build skills from common events
public class Events{
	/// <summary>
	/// In this table, action is one of magnet, shot, g_shot, sound or buff. name is the prefab or
	/// buff key the event refers to.
	/// </summary>
	public int frame;
	public string action;
	public string name;
	public float xOff;
	public float yOff;
	public float duration;
	/// <summary>
	/// Left at -1 by the constructors that take no angle. The values passed in the table range from
	/// 0 to 355.
	/// </summary>
	public float angle;
	/// <summary>
	/// Left at -1 except in the integer constructor, which every sound event in the table uses.
	/// </summary>
	public int index;

	/// <summary>
	/// Used for magnet, shot and buff events. For example, Events(2, "magnet", "magnet_knight_a",
	/// 0, 0, 2.5f) gives frame 2, zero offset, duration 2.5, and angle and index of -1.
	/// </summary>
	public Events(int _frame, string _action, string _n, float xo, float yo, float dur){
		frame = _frame;
		action = _action;
		name = _n;
		xOff = xo;
		yOff = yo;
		duration = dur;
		angle = -1;
		index = -1;
	}

	/// <summary>
	/// Chosen when a seventh numeric argument is passed, as in the echo and g_shot events. For
	/// example, Events(0, "g_shot", "x_shot", 16, 6, 0, 225) stores angle 225.
	/// </summary>
	public Events(int _frame, string _action, string _n, float xo, float yo, float dur, float _a){
		frame = _frame;
		action = _action;
		name = _n;
		xOff = xo;
		yOff = yo;
		duration = dur;
		angle = _a;
		index = -1;
	}

	/// <summary>
	/// Chosen when the third argument is an int. The number lands in index and name stays empty;
	/// for example, Events(0, "sound", 7) gives frame 0 and index 7.
	/// </summary>
	public Events(int _frame, string _action, int _i){
		frame = _frame;
		action = _action;
		name = "";
		xOff = 0;
		yOff = 0;
		duration = 0;
		angle = -1;
		index = _i;
	}
}

public class Combo{
	/// <summary>
	/// In the table, every comboSkillName is itself a key of AllSkills.s, and startFrame never
	/// exceeds endFrame.
	/// </summary>
	public string originalSkillName;
	public string comboSkillName;
	public int startFrame;
	public int endFrame;

	public Combo(string _osn, string _sn, int _sf, int _ef){
		originalSkillName = _osn;
		comboSkillName = _sn;
		startFrame = _sf;
		endFrame = _ef;
	}

}

public class AutoMove{
	public int startFrame;
	public int endFrame;
	public float x;
	public float y;
	public float z;

	// Default to invalid do-nothing AutoMove
	public AutoMove(){
		// Frames of -1 mark this AutoMove as unset. Every entry with an empty or non-melee layout
		// in AllSkills uses it.
		startFrame = -1;
		endFrame = -1;
		x = 0;
		y = 0;
		z = 0;
	}

	/// <summary>
	/// For example, AutoMove(1,2,2,1,0) from the basic attacks covers frames 1–2 with x 2, y 1 and
	/// z 0. Every z passed in the table is 0.
	/// </summary>
	public AutoMove(int _sf, int _ef, float _x, float _y, float _z){
		startFrame = _sf;
		endFrame = _ef;
		x = _x;
		y = _y;
		z = _z;
	}
}

//List to store event data
public class Skill{
	/// <summary>
	/// nextSkillName is "" in every entry of AllSkills.s. groupName values such as "o", "ro" and
	/// "d" are stored as given.
	/// </summary>
	public string aniName;
	public string groupName;
	public float speedMulti;
	public string nextSkillName;
	public bool allowMove;
	/// <summary>
	/// This initializer runs before either constructor body, so the 12-parameter form leaves
	/// moveMulti at 1 and only the 13-parameter form changes it.
	/// </summary>
	public float moveMulti = 1f;
	public bool allowSkills;
	public bool isGrounded;
	public bool isEndu;
	public bool isInvi;
	public Events[] events;
	public Combo[] combos;
	public AutoMove autoMove;

	/// <summary>
	/// The parameter order matches the format note in AllSkills: animation, group, speed, next
	/// skill, then the flags allowMove, allowSkills, isGrounded, isEndu and isInvi.
	/// </summary>
	public Skill(string an, string gn, float speed, string nsn, bool am, bool ask, bool ig, bool ie, bool ii, Events[] ev, Combo[] co, AutoMove auto){
		aniName = an;
		groupName = gn;
		speedMulti = speed;
		nextSkillName = nsn;
		allowMove = am;
		allowSkills = ask;
		isGrounded = ig;
		isEndu = ie;
		isInvi = ii;
		events = ev;
		combos = co;
		autoMove = auto;
	}

	/// <summary>
	/// Identical to the other constructor except that a float moveMulti sits between allowMove and
	/// allowSkills. A float in sixth position selects this overload.
	/// </summary>
	public Skill(string an, string gn, float speed, string nsn, bool am, float mm, bool ask, bool ig, bool ie, bool ii, Events[] ev, Combo[] co, AutoMove auto){
		aniName = an;
		groupName = gn;
		speedMulti = speed;
		nextSkillName = nsn;
		allowMove = am;
		moveMulti = mm;
		allowSkills = ask;
		isGrounded = ig;
		isEndu = ie;
		isInvi = ii;
		events = ev;
		combos = co;
		autoMove = auto;
	}
}

//Keep track of player buffs
public class Buff{
	/// <summary>
	/// prefabName doubles as the key under which the Buff is stored in AllSkills.b.
	/// </summary>
	public string prefabName;
	public float duration;
	public bool isEndu;
	public bool isInvi;
	public float damageTaken;

	public Buff(string pn, float dur, bool ie, bool ii, float d){
		prefabName = pn;
		duration = dur;
		isEndu = ie;
		isInvi = ii;
		damageTaken = d;
	}

	//Invalid
	public Buff(){
		// An empty prefabName and a duration of -1 mark the absence of a buff, while damageTaken 1
		// leaves it at the same value as buff_boss_block.
		prefabName = "";
		duration = -1;
		isEndu = false;
		isInvi = false;
		damageTaken = 1;
	}
}

//----- Custom componenets -----

public class DeathSpawn : MonoBehaviour {

	//Shot to release on death
	public int shotSound = 1;
	/// <summary>
	/// shotPrefab, shotAngle and shotOffset are read at the same index, so element i of each
	/// describes one shot. As public fields they can be set per object in the Unity inspector,
	/// which replaces these one-shot defaults.
	/// </summary>
	public string[] shotPrefab = new string[1]{"shot_spirit"};
	public float[] shotAngle = new float[1]{0,};
	public Vector2[] shotOffset = new Vector2[1]{
				new Vector2(0,0)
			};
	/// <summary>
	/// Passed unchanged to every shot this component spawns.
	/// </summary>
	public Vector3 scale = new Vector3(4,4,1);
	/// <summary>
	/// Either component may be absent. SpawnShot only fires when at least one is present, and only
	/// the obj_shot one changes the angle.
	/// </summary>
	private obj_unit GC_unit;
	private obj_shot GC_shot;
	private Transform tform;
	private s2df_main_cam GC_main;

	/// <summary>
	/// Caches components once. Camera.main must exist and carry s2df_main_cam when Awake runs;
	/// otherwise GetComponent is called on null and throws, and StartSpawn later fails on GC_main.
	/// </summary>
	void Awake () {
		GC_unit = GetComponent<obj_unit>();
		GC_shot = GetComponent<obj_shot>();
		tform = transform;
		GC_main = Camera.main.GetComponent<s2df_main_cam>();
	}

	//Activate the death shots on death
	public void StartSpawn () {
		// The sound plays once per call, even when no shot ends up spawning.
		GC_main.PlaySound(shotSound);

		// The count is the shortest of shotPrefab, shotAngle and shotOffset, which are read at the
		// same index.
		int length = Mathf.Min(shotPrefab.Length, Mathf.Min(shotAngle.Length, shotOffset.Length));

		if(length > 0){
			// For example, with two prefabs, one angle and two offsets, the length is 1, so only
			// index 0 spawns.
			for(int i = 0; i < length; i++){
				SpawnShot(shotPrefab[i], shotAngle[i], shotOffset[i]);
			}
		}
	}

	//Spawn a shot
	void SpawnShot (string prefab_name, float _angle, Vector2 offset) {
		
		// Unity components compare false when absent or destroyed, so an object with neither
		// obj_unit nor obj_shot spawns nothing.
		if(GC_unit || GC_shot){

			//Get the shot angle
			float spawn_angle = _angle;
			// On a shot, the configured angle is added to that shot's own SHOT_Angle. One
			// subtraction wraps the sum: 350 + 30 = 380 becomes 20, which keeps the result below
			// 360 when both inputs lie in 0–359.
			if(GC_shot){
				spawn_angle += GC_shot.SHOT_Angle;
				if(spawn_angle >= 360){
					spawn_angle += -360;
				}
			}

			//Set the offsets
			float xOffset = offset.x;
			// A negative x scale mirrors the object, so the x offset is flipped to match. For
			// example, offset (2,1) with localScale.x of -4 spawns at position.x - 2, position.y +
			// 1.
			if(tform.localScale.x < 0){
				xOffset = -xOffset;
			}

			//Spawn the shot
			GSF.createShot(gameObject,prefab_name,tform.position.x+xOffset,tform.position.y+offset.y,
				spawn_angle,scale,-1,true);
		}
	}
}

//Just to make hit links easier to access
public class Link : MonoBehaviour{

	/// <summary>
	/// Opened as given. The default is an empty string.
	/// </summary>
	public string linkAddress = "";

	/// <summary>
	/// Unity calls this when the mouse is pressed over this object's Collider, so the object needs
	/// one. The address is opened with Application.OpenURL and then written to the log.
	/// </summary>
	void OnMouseDown(){
		Application.OpenURL(linkAddress);
		print(linkAddress);
	}
}
