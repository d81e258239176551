/*
 * Runs the game from the main camera. It builds a grid of up to 63 rooms and fills each room's
 * 17×7 tile array with abysses, destructibles and enemies. It moves the camera and minimap between
 * rooms as heroes pass through doors. Update sends each seat's input to the GUI or to its hero.
 * Once the freeze-frame pause_timer runs out, LateUpdate performs the step queued in
 * nextLateStarter and checks the room clears and deaths that kill flagged. UI_pause, set only by
 * setShowGUI, gates almost every flow method, so the order must be menu, then choice, then resume.
 * Hero progress is written through Save after choices, clears, deaths and portals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class s2df_main_cam : MonoBehaviour
{
	public int gameVersion = 0;// 0 = v1.0, 1 = v2.0
	/// <summary>
	/// Start, createHero and the AI helpers use parent_players. Its direct children are scanned as
	/// the full set of heroes in AI_set_enemy_list and AI_ini_room, and createHero spawns every
	/// hero under it.
	/// </summary>
	public GameObject parent_players,parent_shots,parent_effects,parent_UI,fix_objs,floor_last,floor_current;
	public GameObject Rooms,Minimap,Minimap_at_room,UI_find_new_item,heroDeathBG,pvpBG,pvpText;
	public GameObject camLight;
	public GameObject audioController;
	/// <summary>
	/// Indices 0 to 3 are wall sprites, chosen by wall object name in TilesetApplyWall, and index 4
	/// is the floor sprite. With fewer than 4 or 5 entries, those steps leave the sprites
	/// unchanged.
	/// </summary>
	public Sprite[] tilesetSprites;
	/// <summary>
	/// Start builds one colour per seat from fixed HSB values. createHero indexes it by seat
	/// number, so seats must stay within 0 to 3.
	/// </summary>
	[HideInInspector]
	public Color[] player_colors;
	/// <summary>
	/// Each channel is the matching player colour plus color_pale_add. For example, a red channel
	/// of 0.5 becomes 0.8, and the alpha is forced to 1.
	/// </summary>
	[HideInInspector]
	public Color[] player_colors_pale;
	private float color_pale_add = 0.3f;
	/// <summary>
	/// This is true for a seat that has joined, human or bot. IsPlayerIngame needs this, the
	/// matching playerAlive entry and a non-null hero before it treats a seat as playing.
	/// </summary>
	[HideInInspector]
	public bool[] player_active = new bool[4];
	/// <summary>
	/// add_player and the player reset methods set this true. heroicDeath and ExitToMenu set it
	/// false.
	/// </summary>
	[HideInInspector]
	public bool[] playerAlive = new bool[4]; //False, when at the end of their way AND nothing that is still currently in their control
	/// <summary>
	/// Holds every hero object passed to add_player, including bots and deactivated heroes. Loops
	/// over it (healing, experience, room entry placement) do not check player_active.
	/// </summary>
	[HideInInspector]
	public List<GameObject> players = new List<GameObject>();
	[HideInInspector]
	public GameObject[] player_heroes = new GameObject[4];
	[HideInInspector]
	public string[] heroNames = new string[4] {string.Empty, string.Empty, string.Empty, string.Empty};
	[HideInInspector]
	public List<string> skills4 = new List<string> ();
	[HideInInspector]
	public List<string> skills3 = new List<string> ();
	[HideInInspector]
	public List<string> skillsO = new List<string> ();
	/// <summary>
	/// One list per seat. ShowFindNewItem fills each with two random item types at indices 0 and 1
	/// and a money item at index 2, and end_new_item reads exactly those indices.
	/// </summary>
	[HideInInspector]
	public List<List<Item>> newItemSelection = new List<List<Item>>();
	/// <summary>
	/// Seconds during which a seat's input is ignored. Update counts each entry down and calls
	/// PlayerInput for that seat only once it is zero or less.
	/// </summary>
	[HideInInspector]
	public float[] playerInputPause = new float[4];
	//
	private Point start_loc;
	/// <summary>
	/// One empty parent object per map cell, indexed by y * map_width + x. Start creates them once
	/// and stage_reset_all deactivates them between stages; they are never destroyed. Room contents
	/// are parented under them.
	/// </summary>
	private List<GameObject> room_parents = new List<GameObject> ();
	/// <summary>
	/// These lists track every spawned wall, door, abyss, destructible, enemy, minimap cell, shot,
	/// powerup and effect. kill keeps them current, and stage_reset_all empties them when a new map
	/// is built.
	/// </summary>
	private List<GameObject> walls = new List<GameObject> ();
	private List<GameObject> doors = new List<GameObject> ();
	private List<GameObject> abysses = new List<GameObject> ();
	private List<GameObject> destrs = new List<GameObject> ();
	private List<GameObject> enemies = new List<GameObject> ();
	private List<GameObject> minimap_room = new List<GameObject> ();
	private List<GameObject> shots = new List<GameObject> ();
	private List<GameObject> powerups = new List<GameObject> ();
	private List<GameObject> effects = new List<GameObject> ();
	//-
	public int atDungeon = 0;
	/// <summary>
	/// Counts the stages finished in the current dungeon. SetDungeon resets it, and ShowEnterPortal
	/// increments it after each portal.
	/// </summary>
	public int atDungeonStage = 0;
	public float dungeonTime = 0f;
	/// <summary>
	/// A deferred action that LateUpdate runs once no freeze frame or menu is active. 1 runs the
	/// next PVP round, 2 finishes a game over, 3 shows item choice, 4 and 5 show blessing screens,
	/// and 6 follows a portal. 0 means nothing is pending, and each handler resets it to 0.
	/// </summary>
	private int nextLateStarter = 0;
	/// <summary>
	/// Room type per grid cell: 0 is empty, 1 normal, 2 start, 3 boss, 4 treasure, 6 statue, and 5
	/// is the single PVP room. room_ini_this adds 10 once a room's contents are built, so 13 means
	/// a built boss room.
	/// </summary>
	private int[] map = new int[63];
	/// <summary>
	/// One tile array per room, indexed row * tiles_width + column with row 0 at the bottom. The
	/// ones digit marks reserved tiles: 1 for lanes abysses may not cover, 2 for door and centre
	/// areas nothing is placed on. The tens digit holds the object: +10 abyss, +20 destructible,
	/// +30 enemy.
	/// </summary>
	[HideInInspector]
	public int [][] map_tiles = new int [63][];
	/// <summary>
	/// Distance in rooms from the start, written when each room is placed; unused cells hold 99.
	/// map_set_event_rooms uses it to rank dead-end rooms.
	/// </summary>
	private int[] map_dist = new int[63];
	/// <summary>
	/// Which of the three first branches around the start (1 to 3) a room grew from; the start
	/// holds 0. Treasure and boss rooms are placed on different branches.
	/// </summary>
	private int[] map_branch = new int[63];
	/// <summary>
	/// 9 columns by 7 rows gives the 63 cells that map, map_tiles, map_dist and map_branch are
	/// sized for.
	/// </summary>
	private int map_width = 9;
	private int map_height = 7;
	/// <summary>
	/// 17 by 7 interior tiles. That is room_width 19 and room_height 9 minus one wall tile on each
	/// side.
	/// </summary>
	[HideInInspector]
	public int tiles_width = 17;
	[HideInInspector]
	public int tiles_height = 7;
	//- room related
	public int dungeon_level = 1;
	/// <summary>
	/// Added to dungeon_level after every portal, so stage n of a dungeon uses dungeonLevel + n *
	/// step.
	/// </summary>
	public int dungeon_level_step = 1;
	/// <summary>
	/// Per-seat counters for the current dungeon run. StartDungeon clears them, and DungeonCleared
	/// compares them with the hero's best records.
	/// </summary>
	public int[] dungeonHits = new int[4];
	public double[] dungeonDamage = new double[4];
	/// <summary>
	/// Grid coordinates of the current room, not world units. The room's first interior tile sits
	/// at at_room * room size + 1 in world space.
	/// </summary>
	private Vector2 at_room = new Vector2 (0, 0);
	/// <summary>
	/// World size of one grid cell. Rooms, camera targets and tile positions are all offset by
	/// multiples of these values.
	/// </summary>
	private float room_width = 19f;
	private float room_height = 9f;
	/// <summary>
	/// Horizontal and vertical distances from the room centre at which stage_prepare_rooms places
	/// the side and top/bottom walls.
	/// </summary>
	private float room_offset_x = 9f;
	private float room_offset_y = 4f;
	/// <summary>
	/// Blocks re-entry while room_player_enters_changer is running, so a second door trigger cannot
	/// start another room change.
	/// </summary>
	private bool room_change_allowed = true;
	private GameObject room_obj;
	//- color management
	private float colorset = 5f;
	private Color wall_color;
	private Color bg_color;
	private Color light_color;
	/// <summary>
	/// Minimap colour for rooms that are known but not cleared. Rooms that are cleared, or that
	/// need no clearing, switch to minimap_color_clear.
	/// </summary>
	private Color minimap_color_ini = new Color(0.45f, 0.45f, 0.45f, 0.45f);
	private Color minimap_color_clear = new Color(1f, 1f, 1f, 1f);
	private Color color_bossroom_floor = new Color(0.75f, 0.25f, 0f, 1f);
	private Color bossDeathColor = new Color(1f, 0.7f, 0f, 1f);
	/// <summary>
	/// Both start fully transparent. The freeze-frame methods set the overlay to one of them and
	/// then lerp it towards a darker colour with alpha 0.7.
	/// </summary>
	private Color newItemColor = new Color(1f, 1f, 0f, 0f);
	private Color portalColor = new Color(0f, 0.66f, 1f, 0f);
	//- light
	public float lightRange = 40f;
	public float lightIntensity = 1f;
	/// <summary>
	/// ColorsRandom uses a directional light for PVP and ColorsDungeon a point light. ColorsApply
	/// copies this value to the light component.
	/// </summary>
	private LightType lightType = LightType.Point;
	//- freeze frames
	private GameObject old_room;
	/// <summary>
	/// After a room change the old room stays active for old_room_deac_max seconds so it remains
	/// visible while the camera lerps away; Update then deactivates it.
	/// </summary>
	private float old_room_deac_timer = 0f;
	private float old_room_deac_max = 0.5f;
	/// <summary>
	/// Freeze length for a room change. It is assigned outright, while event freezes only raise
	/// pause_timer to a minimum.
	/// </summary>
	private float pause_max = 0.25f;
	/// <summary>
	/// While positive, LateUpdate skips all deferred actions and checks, and is_pause reports true.
	/// Event methods only raise it (for example to at least 0.75 or 2.5), so a longer running
	/// freeze is never shortened.
	/// </summary>
	private float pause_timer = 0f;
	/// <summary>
	/// kill sets these during the frame. LateUpdate consumes them and clears them at its end, so
	/// room-clear and death checks run once per frame, after every kill in that frame.
	/// </summary>
	private bool an_enemy_died = false;
	private bool a_player_died = false;
	/// <summary>
	/// Camera position at Start. It is used as the menu view and as the origin for every room's
	/// camera target.
	/// </summary>
	private Vector3 cam_at_start;
	/// <summary>
	/// Target positions that Update lerps the camera and minimap marker towards. change_room sets
	/// them, and setShowGUI(false) snaps the camera onto the camera target.
	/// </summary>
	private Vector3 cam_next_pos;
	private Vector3 minimap_next_pos;
	/// <summary>
	/// True while any menu is shown and at game start. Only setShowGUI changes it.
	/// </summary>
	[HideInInspector]
	public bool UI_pause = true;
	//-
	private float loopStep = 0.05f;
	/// <summary>
	/// Off by default, so Loop only counts the timer down. When enabled, a screenshot is taken each
	/// time the counter runs out and a new interval of 8 to 15 seconds is drawn.
	/// </summary>
	private bool takeAutoScreenshot = false;
	private float autoScreenshotCounter = 8f;
	private float autoScreenshotIntervalMin = 8f;
	private float autoScreenshotIntervalMax = 15f;
	//- Options
	[HideInInspector]
	public int optionsKeyboardType = 0;
	[HideInInspector]
	public int activeKeyboardType = 0;
	[HideInInspector]
	public bool optionsFullscreen = false;
	[HideInInspector]
	public int optionsRes = 0;
	/// <summary>
	/// Filled by IniOptions from largest to smallest. optionsRes indexes it in windowed mode.
	/// </summary>
	[HideInInspector]
	public List<Point> optionsAllowedRes = new List<Point>();
	/// <summary>
	/// Volume steps. OptionsApplyChanges turns a step into a volume of step * 0.25, so the default
	/// 2 gives 0.5.
	/// </summary>
	[HideInInspector]
	public int optionsVolSound = 2;
	[HideInInspector]
	public int optionsVolMusic = 2;
	//-
	public List<string> saveFiles = new List<string>();
	/// <summary>
	/// Holds one loaded HeroData per entry of saveFiles, in the same order. It is rebuilt by
	/// UpdateSaveFiles only while savaDataChanged is true.
	/// </summary>
	[HideInInspector]
	public List<HeroData> saveData = new List<HeroData>();
	[HideInInspector]
	public bool savaDataChanged = true;
	//-
	public List<int> playerPrefsIndex = new List<int>();
	/// <summary>
	/// Stays 0 unless Awake recognises one of the specific device models it checks.
	/// </summary>
	public int systemID = 0;
	//- GameControllers
	private PVP GC_pvp;
	private GUI GC_gui;
	private Version GC_version;
	private Pooling GC_pool;
	private input GC_input;
	private Transform tform;
	private Transform minimapTform;
	private SpriteRenderer heroDeathBG_SpriteRen;
	private Light lightCompo;
	private Audio GC_audio;
	//-
	private float epsylon = 0.1f; //tolerance for floating comparison

	/// <summary>
	/// True from StartPVP until the first PVP map fills empty forces with bot champions. Later
	/// rounds in the same match reuse those bots instead of creating new ones.
	/// </summary>
	private bool noBotsYetPVP = false;
	public bool modePVP = false;
	//--- color sets
	private Color[] ocean = new Color [] {new Color (0f, 0f, 252f/255f, 1f), new Color (0f, 120f/255f, 248f/255f, 1f), new Color (60f/255f, 188f/255f, 252f/255f, 1f), new Color (164f/255f, 228f/255f, 252f/255f, 1f)};
	/// <summary>
	/// Like ocean, each colour set holds four shades ordered from dark (index 0) to light (index
	/// 3); get_color picks one by its white factor.
	/// </summary>
	private Color[] blue = new Color [] {new Color (0f, 0f, 188f/255f, 1f), new Color (0f, 88f/255f, 248f/255f, 1f), new Color (104f/255f, 136f/255f, 252f/255f, 1f), new Color (184f/255f, 184f/255f, 248f/255f, 1f)};
	private Color[] lilac = new Color [] {new Color (68f/255f, 40f/255f, 188f/255f, 1f), new Color (104f/255f, 68f/255f, 252f/255f, 1f), new Color (152f/255f, 120f/255f, 248f/255f, 1f), new Color (216f/255f, 184f/255f, 248f/255f, 1f)};
	private Color[] pink = new Color [] {new Color (148f/255f, 0f, 132f/255f, 1f), new Color (216f/255f, 0f, 204f/255f, 1f), new Color (248f/255f, 120f/255f, 248f/255f, 1f), new Color (248f/255f, 184f/255f, 248f/255f, 1f)};
	private Color[] wine = new Color [] {new Color (168f/255f, 0f, 32f/255f, 1f), new Color (228f/255f, 0f, 88f/255f, 1f), new Color (248f/255f, 88f/255f, 152f/255f, 1f), new Color (248f/255f, 164f/255f, 192f/255f, 1f)};
	private Color[] orange = new Color [] {new Color (168f/255f, 16f/255f, 0f, 1f), new Color (248f/255f, 56f/255f, 0f, 1f), new Color (248f/255f, 120f/255f, 88f/255f, 1f), new Color (240f/255f, 208f/255f, 176f/255f, 1f)};
	private Color[] brown = new Color [] {new Color (136f/255f, 20f/255f, 0f, 1f), new Color (228f/255f, 92f/255f, 16f/255f, 1f), new Color (252f/255f, 0.62755f, 68f/255f, 1f), new Color (252f/255f, 224f/255f, 168f/255f, 1f)};
	private Color[] yellow = new Color [] {new Color (80f/255f, 48f/255f, 0f, 1f), new Color (172f/255f, 124f/255f, 0f, 1f), new Color (248f/255f, 184f/255f, 0f, 1f), new Color (248f/255f, 216f/255f, 120f/255f, 1f)};
	private Color[] grass = new Color [] {new Color (0f, 120f/255f, 0f, 1f), new Color (0f, 184f/255f, 0f, 1f), new Color (184f/255f, 248f/255f, 24f/255f, 1f), new Color (216f/255f, 248f/255f, 120f/255f, 1f)};
	private Color[] forest = new Color [] {new Color (0f, 104f/255f, 0f, 1f), new Color (0f, 168f/255f, 0f, 1f), new Color (88f/255f, 216f/255f, 84f/255f, 1f), new Color (184f/255f, 248f/255f, 184f/255f, 1f)};
	private Color[] poison = new Color [] {new Color (0f, 88f/255f, 0f, 1f), new Color (0f, 168f/255f, 68f/255f, 1f), new Color (88f/255f, 248f/255f, 152f/255f, 1f), new Color (184f/255f, 248f/255f, 216f/255f, 1f)};
	private Color[] cyan = new Color [] {new Color (0f, 64f/255f, 88f/255f, 1f), new Color (0f, 136f/255f, 136f/255f, 1f), new Color (0f, 232f/255f, 216f/255f, 1f), new Color (0f, 252f/255f, 252f/255f, 1f)};
	private Color[] grey = new Color [] {new Color (8f/255f, 8f/255f, 8f/255f, 1f), new Color (124f/255f, 124f/255f, 124f/255f, 1f), new Color (188f/255f, 188f/255f, 188f/255f, 1f), new Color (216f/255f, 216f/255f, 216f/255f, 1f)};
	private Color ally_HP = new Color (0.12f, 0.7f, 0f, 1f);
	private Color enemy_HP = new Color (1f, 0.12f, 0.12f, 1f);

	/// <summary>
	/// Caches the controller components from the main camera and local references. This runs before
	/// Start, which already needs GC_gui, GC_input and GC_audio.
	/// </summary>
	void Awake()
	{
		//--- get all GameController Scripts
		GC_pvp = Camera.main.GetComponent<PVP>();
		GC_gui = Camera.main.GetComponent<GUI>();
		GC_version = Camera.main.GetComponent<Version>();
		GC_pool = Camera.main.GetComponent<Pooling>();
		GC_input = Camera.main.GetComponent<input>();
		tform = transform;
		minimapTform = Minimap_at_room.transform;
		heroDeathBG_SpriteRen = heroDeathBG.GetComponent<SpriteRenderer>();
		lightCompo = camLight.GetComponent<Light>();
		GC_audio = audioController.GetComponent<Audio>();
		//--- get SystemID
		if(SystemInfo.deviceModel.Contains("Sony Ericsson"))
		{
			// Only the device models checked here set systemID to 1; every other device keeps 0.
			if(SystemInfo.deviceModel.Contains("R800") || SystemInfo.deviceModel.Contains("Z1i"))
			{
				systemID = 1;
			}
		}
	}
	
	void Start () 
	{
		// Outside the editor the camera aspect is fixed at 16:9, whatever the window size.
		if(!Application.isEditor)
		{
			Camera.main.aspect = 16f / 9f;
		}

		//- some layer collisions ignored
		Physics2D.IgnoreLayerCollision (8, 9, true);//player vs enemy
		Physics2D.IgnoreLayerCollision (11, 13, true); //unit (player/enemy/(boss!)) + shots --> no abysses
		Physics2D.IgnoreLayerCollision (14, 13, true); //particles
		Physics2D.IgnoreLayerCollision (15, 13, true); //one-way/door abysses
		Physics2D.IgnoreLayerCollision (15, 14, true); //particle collider --> no abyss
		Physics2D.IgnoreLayerCollision (15, 8, true); //invisible Wall layer
		//- Shots no hit
		Physics2D.IgnoreLayerCollision (8, 17, true); //player vs shot
		Physics2D.IgnoreLayerCollision (8, 18, true); //player vs enemy_shot
		Physics2D.IgnoreLayerCollision (9, 17, true); //enemy vs shot
		Physics2D.IgnoreLayerCollision (9, 18, true); //enemy vs enemy_shot
		Physics2D.IgnoreLayerCollision (17, 18, true); //shot vs enemy_shot
		//
		Physics2D.IgnoreLayerCollision (19, 8, true); //new item - player
		Physics2D.IgnoreLayerCollision (19, 19, true); //new item - new item
		Physics2D.IgnoreLayerCollision (19, 11, true); //new item - unit
		Physics2D.IgnoreLayerCollision (19, 13, true); //new item - abyss
		//
		Physics2D.IgnoreLayerCollision (20, 9, true); //blessings - enemy
		Physics2D.IgnoreLayerCollision (20, 15, true); //blessings - invisible walls
		Physics2D.IgnoreLayerCollision (20, 20, true); //blessings - blessings
		Physics2D.IgnoreLayerCollision (20, 11, true); //blessings - unit
		Physics2D.IgnoreLayerCollision (20, 13, true); //blessings - abyss
		Physics2D.IgnoreLayerCollision (21, 17, true); //blessings - player shot
		Physics2D.IgnoreLayerCollision (21, 21, true); //blessings - blessings indi
		Physics2D.IgnoreLayerCollision (21, 11, true); //blessings - unit
		Physics2D.IgnoreLayerCollision (21, 13, true); //blessings - abyss
		Physics2D.IgnoreLayerCollision (22, 18, true); //blessings - enemy shot
		Physics2D.IgnoreLayerCollision (22, 22, true); //blessings - blessings indi
		Physics2D.IgnoreLayerCollision (22, 11, true); //blessings - unit
		Physics2D.IgnoreLayerCollision (22, 13, true); //blessings - abyss
		//- Tile arrays
		for(int i = 0; i < map_tiles.Length; i++)
		{
			// Each room gets 17 * 7 = 119 tiles, all cleared to 0 below.
			map_tiles[i] = new int[tiles_width * tiles_height];
			//... put all 0s to all tiles
			for(int j = 0; j < map_tiles[i].Length; j++)
			{
				map_tiles[i][j] = 0; //0 => walkable tiles, 1 => abysses, 2 => destrs, 3 => enemies
			}
		}
		//- rooms and minimap rooms as GO
		cam_at_start = transform.position;
		// The camera's start position doubles as its first target, so Update does not move it
		// before the first room change.
		cam_next_pos = transform.position;
		minimap_next_pos = Minimap_at_room.transform.position;
		// Float loop counters give parent names such as "Room (3,2)". a walks rows and b columns,
		// so room_parents[a * 9 + b] matches map_xy_to_arr(b, a).
		for(float a = 0; a < map_height; a++)
		{
			for(float b = 0; b < map_width; b++)
			{
				//-room parents
				GameObject room = new GameObject("Room (" + b + "," + a + ")");
				// Each room parent sits at its cell's world corner; for example cell (2,1) is at
				// (38, 9).
				Vector3 v_pos_room = new Vector3(b * room_width, a * room_height, 0f);
				room.transform.parent = Rooms.transform;
				room.transform.position = v_pos_room;
				room_parents.Add(room);
				room.SetActive(false);
				//-minimap_room
				float x_nextMRoom = -0.231f + b * 0.3791f;
				// Minimap cells start at (-0.231, 8.7) and step 0.3791 horizontally and 0.2167
				// vertically. change_room reuses these constants for the current-room marker.
				float y_nextMRoom = 8.7f + a * 0.2167f;
				GameObject mroom = GSF.createObj(Minimap, "minimap_room", x_nextMRoom, y_nextMRoom);
				mroom.SetActive(false);
				minimap_room.Add(mroom);
			}
		}
		//- player character specific
		player_colors = new Color[4] { GSF.hsbColor(120, 100, 100) , GSF.hsbColor(180, 100, 100) , GSF.hsbColor(275, 80, 100), GSF.hsbColor(240, 75, 100) };
		// Pale versions are derived from the four seat colours at Start, so changing player_colors
		// later does not update them.
		player_colors_pale = new Color[4] {new Color(player_colors[0].r + color_pale_add, player_colors[0].g + color_pale_add, player_colors[0].b + color_pale_add, 1f), 
										   new Color(player_colors[1].r + color_pale_add, player_colors[1].g + color_pale_add, player_colors[1].b + color_pale_add, 1f),
										   new Color(player_colors[2].r + color_pale_add, player_colors[2].g + color_pale_add, player_colors[2].b + color_pale_add, 1f),
										   new Color(player_colors[3].r + color_pale_add, player_colors[3].g + color_pale_add, player_colors[3].b + color_pale_add, 1f)};

		//-  player cam deaths
		heroDeathBG.SetActive (true);
		// The overlay's editor colour is stored as the death flash colour. The sprite is then made
		// transparent and the lerp target set to the same value, so Update has nothing to fade
		// until an event sets a new target.
		heroDeathColor = heroDeathBG_SpriteRen.color;
		heroDeathBG_SpriteRen.color = new Color (heroDeathColor.r, heroDeathColor.g, heroDeathColor.b, 0f);
		heroDeathColorNext = heroDeathBG_SpriteRen.color;
		
		//- new Item
		for(int i=0; i<player_active.Length; i++)
		{
			// One selection list per seat, so newItemSelection always has four entries.
			newItemSelection.Add(new List<Item>());
		}

		//- game settings
		savaDataChanged = true;
		// Order matters: save directories must exist before the file list is read, and options
		// (which touch input and GUI) are applied before GC_gui.Start_custom shows the first menu.
		Save.CheckCreateDirectories();
		UpdateSaveFiles();
		IniOptions();

		// The game starts in the menu, so Update only handles menu input and LateUpdate does
		// nothing until a mode is started.
		UI_pause = true;
		GC_gui.Start_custom();
	}
	
	/// <summary>
	/// Input runs first and even while paused, because menus are driven by PlayerInput. Everything
	/// after the UI_pause check only runs during play.
	/// </summary>
	void Update () 
	{
		//- player input
		for(int i=0; i<playerInputPause.Length; i++)
		{
			// A seat with time left on its pause skips input for this frame. For example 0.1
			// seconds at 60 fps is about six frames.
			if(playerInputPause[i]>0f)
			{
				playerInputPause[i] -= Time.deltaTime;
			}
			else
			{
				PlayerInput(i);
			}
		}

		//- game over: no more continous lerp
		if(UI_pause)
		{
			return;
		}

		//- update dungeon timer
		if(dungeonTime < 60000f)
		{
			// The dungeon timer stops growing at 60000 seconds.
			dungeonTime += Time.deltaTime;
		}

		//- cam tracking
		tform.position = Vector3.Lerp (tform.position, cam_next_pos, 10f*Time.deltaTime);
		// Both the camera and the minimap marker move a fraction of 10 * deltaTime of the
		// remaining distance per frame. At 60 fps that is about 17 %, giving a quick ease-out.
		minimapTform.position = Vector3.Lerp (minimapTform.position, minimap_next_pos, 10f*Time.deltaTime);

		//- death cam: change alpha during death to avoid color alpha problem
		if (heroDeathColorNext != heroDeathBG_SpriteRen.color) 
		{	
			// The overlay fades towards heroDeathColorNext at 4 * deltaTime per frame. This fades
			// the flashes set by deaths, portals, items and boss clears.
			heroDeathBG_SpriteRen.color = Color.Lerp (heroDeathBG_SpriteRen.color, heroDeathColorNext, 4f * Time.deltaTime);
		}

		//- freeze frame: old room deactivation
		if (old_room_deac_timer > 0f) 
		{
			// When the timer crosses zero the previous room is deactivated once. The null check
			// covers the first room change, which has no old room.
			old_room_deac_timer -= Time.deltaTime;
			if (old_room_deac_timer <= 0f && old_room != null) 
			{	
				old_room.SetActive (false);
			}
		}

		//- freeze frames possible with later reaction (powerups etc.)
		if (pause_timer > 0f) 
		{
			// The timer only runs during play, so a freeze started just before a menu resumes
			// after the menu closes.
			pause_timer -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Deferred actions wait for the end of any freeze frame. Because the early return also skips
	/// the flag reset below, kills and deaths during a freeze are still handled once it ends.
	/// </summary>
	void LateUpdate()
	{
		//- don't change rooms during room change or after bossroom clear
		if (UI_pause || pause_timer > 0f) 
		{
			// A menu or freeze blocks everything here, including queued actions.
			return;
		}

		//- check portal/bossroomclears (nextLateStarter)
		if(nextLateStarter==1)
		{
			// Each handler resets nextLateStarter and most end by showing a menu, so only one
			// deferred action runs.
			NextRoundPVP();
		}
		else if(nextLateStarter==2)
		{
			FinishGameOver();
		}
		else if(nextLateStarter==3)
		{
			//show new items/ select new items
			ShowFindNewItem();
		}
		else if(nextLateStarter==4)
		{
			//show new blessings
			ShowNewBlessing(2);
		}
		else if(nextLateStarter==5)
		{
			//show new blessings
			ShowNewBlessing(3);
		}
		//Open Portal
		else if(nextLateStarter==6)
		{
			ShowEnterPortal();
		}


		//-- earlier room clear detection
		if (an_enemy_died) 
		{
			// Counts every direct child of the current room tagged "enemy", whether active or not.
			// The room is cleared only when none are left.
			int enemies_count = 0;
			foreach (Transform child in room_obj.transform) 
			{
				GameObject new_obj_in_room = child.gameObject;

				if (new_obj_in_room.tag == "enemy") 
				{
					enemies_count++;
				}
			}
			if (enemies_count <= 0) 
			{
				room_clear();
			}
		}

		//-- death check
		if (a_player_died) 
		{
			CheckPlayerDeath();
		}

		//-- turn bools off again after latecheck
		an_enemy_died = false;
		// Flags are cleared only here, so several kills in one frame cause a single room-clear
		// check.
		a_player_died = false;
	}

	/// <summary>
	/// Half of the light flicker cycle in seconds; the full ping-pong cycle is twice this.
	/// </summary>
	private float lightFlickerDurat = 6f;
	private Color heroDeathColor;
	private Color heroDeathColorNext;
	
	/// <summary>
	/// Loop is started by name each time the component is enabled.
	/// </summary>
	private void OnEnable()
	{
		StartCoroutine("Loop");
	}
	/// <summary>
	/// Runs every loopStep seconds instead of every frame, for the light flicker and auto
	/// screenshots. It skips all work while a menu is open.
	/// </summary>
	IEnumerator Loop()
	{
		while(true)
		{
			yield return new WaitForSeconds(loopStep);

			if(UI_pause)
			{
				continue;
			}

			//- light flicker
			float colorIndi = Mathf.PingPong (Time.time, lightFlickerDurat);
			// PingPong runs 0 to 6 and back. Scaled to 0.4 to 2.0 and capped at 1, the range is
			// full whenever the ping-pong value is at least 2.25. For example, a value of 1.5
			// gives 0.8, so a lightRange of 40 becomes 32.
			colorIndi = colorIndi / lightFlickerDurat * 1.6f + 0.4f;
			if (colorIndi > 1f) 
			{
				colorIndi = 1f;
			}
			lightCompo.range = lightRange * colorIndi;

			//- auto screenshot
			autoScreenshotCounter -= loopStep;
			// The counter falls by loopStep each tick whether or not screenshots are enabled. When
			// enabled and expired, the next interval is drawn before the shot is taken.
			if(takeAutoScreenshot && autoScreenshotCounter <= 0f)
			{
				autoScreenshotCounter = UnityEngine.Random.Range(autoScreenshotIntervalMin, autoScreenshotIntervalMax);
				Save.TakeScreenshot(false);
			}
		}
	}
	
	/// <summary>
	/// True during freeze frames or menus, so callers can stop acting while either is active.
	/// </summary>
	public bool is_pause()
	{
		if (pause_timer > 0f || UI_pause) 
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Equal when b lies strictly within a ± 0.1. For example 3.0 and 3.05 match, 3.0 and 3.2 do
	/// not. The abyss sprite check relies on this for tile positions.
	/// </summary>
	public bool float_eq(float a, float b)
	{
		if(a-epsylon<b && a+epsylon>b)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same test with a caller-chosen tolerance instead of epsylon.
	/// </summary>
	public bool float_eq(float a, float b, float tolerance)
	{
		if(a-tolerance<b && a+tolerance>b)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// World position of the current room's first interior tile, one unit in from the wall. For
	/// example at_room (2,1) gives (39, 10).
	/// </summary>
	public Vector2 get_bottom_left_corner()
	{
		return new Vector2(at_room.x*room_width+1, at_room.y*room_height+1);
	}

	/// <summary>
	/// World position of interior tile (8,3), the middle of the 17×7 area. For example at_room
	/// (2,1) gives (47, 13).
	/// </summary>
	public Vector2 get_room_center()
	{
		return new Vector2(at_room.x*room_width+1+8f, at_room.y*room_height+1+3f);
	}

	public Vector2 get_random_loc_in_room()
	{
		// room_width is a float, so the float Range overload is used. dx falls anywhere in 1 to 17
		// and dy in 1 to 7, not on tile centres.
		float dx = UnityEngine.Random.Range(1, room_width-2);
		float dy = UnityEngine.Random.Range(1, room_height-2);
		return new Vector2(at_room.x*room_width+dx, at_room.y*room_height+dy);
	}


	///
	///	Saving Options & Setting the game
	///
	private void IniOptions()
	{
		//--  Add possible resolutions
		if(Screen.currentResolution.height >= 1080)
		{
			// Resolutions are added from largest to smallest, keeping only those whose height fits
			// the current display. A 900-pixel display therefore lists 1600×900 first, and 800×450
			// is always last, so the list is never empty.
			optionsAllowedRes.Add(new Point(1920, 1080));
		}
		if(Screen.currentResolution.height >= 900)
		{
			optionsAllowedRes.Add(new Point(1600, 900));
		}
		if(Screen.currentResolution.height >= 768)
		{
			optionsAllowedRes.Add(new Point(1366, 768));
		}
		if(Screen.currentResolution.height >= 720)
		{
			optionsAllowedRes.Add(new Point(1280, 720));
		}
		if(Screen.currentResolution.height >= 558)
		{
			optionsAllowedRes.Add(new Point(992, 558));
		}
		if(Screen.currentResolution.height >= 480)
		{
			optionsAllowedRes.Add(new Point(854, 480));
		}
		optionsAllowedRes.Add(new Point(800, 450));

		//-- check for existing data
		bool newOptionsHaveBeenCreated = true;
		// Saved options replace the defaults. newOptionsHaveBeenCreated stays true only when no
		// file exists, so OptionsApplyChanges writes the defaults once.
		if(Save.OptionsFileExists())
		{
			//- load options
			OptionsData savedOptions = Save.LoadOptions();
			optionsKeyboardType = savedOptions.optionsKeyboardType;
			optionsVolSound = savedOptions.optionsVolSound;
			optionsVolMusic = savedOptions.optionsVolMusic;
			optionsFullscreen = savedOptions.optionsFullscreen;
			optionsRes = savedOptions.optionsRes;
			newOptionsHaveBeenCreated = false;
		}
		else
		{
			//- use default values
			optionsKeyboardType = 0;
			// First run defaults: keyboard layout 0, both volumes at step 2, and fullscreen on.
			optionsVolSound = 2;
			optionsVolMusic = 2;
			optionsFullscreen = true;
			optionsRes = 0;
		}

		// Options are applied in both cases, and saved only when they were just created.
		OptionsApplyChanges(newOptionsHaveBeenCreated);
	}

	/// <summary>
	/// Applies the current option fields to input, GUI, audio and screen. Passing true also writes
	/// them through Save.SaveOptions. It is used at start-up and can be called again after the
	/// option fields change.
	/// </summary>
	public void OptionsApplyChanges(bool saveChanges)
	{
		//- just apply them
		//-> keyboard
		GC_input.ChangeKeyboard(optionsKeyboardType);
		// The active layout is recorded after the input component switches, and the GUI is
		// refreshed so it shows the matching key labels.
		activeKeyboardType = optionsKeyboardType;
		GC_gui.RefreshShowKeyboard();
		//-> audio
		GC_audio.volumeSound = optionsVolSound * 0.25f;
		// UpdateMusicVol is needed because changing volumeMusic alone does not change the playing
		// music.
		GC_audio.volumeMusic = optionsVolMusic * 0.25f;
		GC_audio.UpdateMusicVol();
		//-> resolution
		if(optionsFullscreen)
		{
			// Fullscreen always uses the desktop resolution and resets optionsRes to 0, so a later
			// switch to windowed starts at the largest allowed size.
			optionsRes = 0;
			Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
		}
		else
		{
			// A stored index outside the list is clamped. For example 7 with five allowed
			// resolutions becomes 4, which matters when the display is smaller than when the
			// options were saved.
			if(optionsRes < 0)
			{
				optionsRes = 0;
			}
			else if(optionsRes >= optionsAllowedRes.Count)
			{
				optionsRes = optionsAllowedRes.Count - 1;
			}
			Screen.SetResolution(optionsAllowedRes[optionsRes].x, optionsAllowedRes[optionsRes].y, false);
		}

		//- save if changed
		if(saveChanges)
		{
			// The clamped optionsRes is what gets saved, so an out-of-range value is corrected on
			// disk too.
			Save.SaveOptions(optionsKeyboardType, optionsVolSound, optionsVolMusic, optionsFullscreen, optionsRes);
		}
	}

	/// Savedata Handling
	public void UpdateSaveFiles()
	{
		// Rescanning is skipped unless something marked the data as changed. SavePlayer,
		// PlayerCreateHero and Start set the flag.
		if(!savaDataChanged)
		{
			return;
		}
		
		// saveFiles is refilled by Save.GetFileList and saveData rebuilt, one loaded entry per
		// file name in the same order.
		Save.GetFileList(saveFiles);
		saveData.Clear();
		// With no save files the method returns before clearing the flag, so the next call
		// rescans.
		if(saveFiles.Count <= 0)
		{
			return;
		}
		for(int i = 0; i < saveFiles.Count; i++)
		{
			saveData.Add(Save.load(saveFiles[i]));
		}
		
		// Cleared only after every file has loaded.
		savaDataChanged = false;
	}
	
	/// 
	/// //////////////////////////////// Stage Activities		STAGE ACTIVITIES		STAGE ACTIVITIES 
	/// 

	/// Player zeug
	public void PlayerCreateHero(List<int> playerValues, int i)
	{
		// Seats that have not joined are ignored. A seat that already has a hero loses it from
		// players and from the scene first, so one seat never owns two heroes.
		if(!player_active[i])
		{
			return;
		}
		
		if(player_heroes[i] != null)
		{
			players.Remove(player_heroes[i]);
			Remove(player_heroes[i]);
		}
		
		//- create with default player values
		int choice = -1;
		// playerValues[0] is the class choice, defaulting to -1, and playerValues[1] == 1 marks
		// hardcore. A null or short list keeps the defaults.
		bool isHardcore = false;

		if(playerValues!=null)
		{
			if(playerValues.Count>0)
			{
				choice = playerValues[0];
			}
			if(playerValues.Count>1)
			{
				isHardcore = (playerValues[1] == 1);
			}
		}

		//- look for existing files
		bool existingSave = false;
		// A save whose name equals the seat's hero name is loaded instead of creating a new hero.
		// In that case the hardcore flag comes from the save, not from playerValues.
		for(int l=0; l<saveFiles.Count; l++)
		{
			if(heroNames[i] == saveFiles[l])
			{
				existingSave = true;
				break;
			}
		}
		if(existingSave)
		{
			LoadHero(i, heroNames[i]);
		}
		else
		{
			// A new hero gets its name and hardcore flag, is saved at once, and the file list is
			// refreshed, so the name appears in saveFiles for the next lookup.
			GameObject newHero = createHero(i, choice);
			//- stuff
			obj_player checkObj = newHero.GetComponent<obj_player>();
			if(checkObj)
			{
				checkObj.heroName = heroNames[i];
				checkObj.isHardcore = isHardcore;
			}
			Save.save (newHero, heroNames[i]);
			savaDataChanged = true;
			UpdateSaveFiles();
		}
	}

	/// <summary>
	/// Clears the seat like PlayerCreateHero, then leaves creation of the champion to
	/// GC_pvp.CreateChampion.
	/// </summary>
	public void PlayerCreateChampion(int i, int champID)
	{
		if(!player_active[i])
		{
			return;
		}
		
		if(player_heroes[i] != null)
		{
			players.Remove(player_heroes[i]);
			Remove(player_heroes[i]);
		}
		//
		GC_pvp.CreateChampion(i, champID);
	}

	/// GameModes and Stages
	public void SetDungeon(int v_dNum)
	{
		// An index outside GC_version.d falls back to dungeon 0; for example -1 or d.Length both
		// give 0. The theme, starting level and level step are copied from that entry.
		int nextStage = v_dNum;
		if(v_dNum < 0 || v_dNum >= GC_version.d.Length)
		{
			nextStage = 0;
		}
		atDungeon = nextStage;
		atDungeonStage = 0;
		GC_audio.themeDungeon = GC_version.d[nextStage].themeDungeon;
		dungeon_level = GC_version.d[nextStage].dungeonLevel;
		dungeon_level_step = GC_version.d[nextStage].dungeonLevelStep;
	}
	
	/// <summary>
	/// Only works from a menu. Heroes are revived before the map is built, because map_new_random
	/// places them and CountPlayers sets enemy counts from live heroes.
	/// </summary>
	public void StartDungeon()
	{
		if(!UI_pause)
		{
			return;
		}

		Minimap.SetActive(true);
		Minimap_at_room.SetActive(true);
		ResAndIniAllPlayers();
		map_new_random(false);
		// Colours are applied after generation because ColorsApply recolours the walls that
		// generation creates.
		ColorsDungeon();
		// The timer and per-seat hit and damage counters restart only here, not in
		// ContinueDungeon, so continuing keeps the run's statistics.
		dungeonTime = 0;
		for(int i = 0; i < player_active.Length; i++)
		{
			dungeonHits[i] = 0;
			dungeonDamage[i] = 0;
		}
		GC_audio.PlayDungeon();
		setShowGUI(false);
	}
	
	/// <summary>
	/// Like StartDungeon, but heroes keep their health and state and only refresh their toughness
	/// values.
	/// </summary>
	public void ContinueDungeon()
	{
		if(!UI_pause)
		{
			return;
		}

		map_new_random(false);
		ColorsDungeon();
		allPlayersUpdateIngame();
		GC_audio.PlayDungeon();
		setShowGUI(false);
	}
	
	/// <summary>
	/// Records dungeon progress for every seat still in game, saves changed heroes, then exits to
	/// the menu.
	/// </summary>
	private void DungeonCleared()
	{
		for(int i = 0; i < player_active.Length; i++)
		{
			if(!IsPlayerIngame(i))
			{
				continue;
			}
			if(player_heroes[i] == null)
			{
				continue;
			}
			//-- update time&hits
			obj_player playerScript = player_heroes[i].GetComponent<obj_player>();
			// lastAdventureDungeon is one-based, so clearing dungeon 0 stores 1, and it only ever
			// rises.
			bool needsToSave = false;
			// adventure dungeon progress
			if(playerScript.lastAdventureDungeon < (atDungeon+1) )
			{
				playerScript.lastAdventureDungeon = atDungeon+1;
				needsToSave = true;
			}
			// time check
			if(playerScript.bestDungeonTime.Count <= atDungeon)
			{
				// The record lists are indexed by dungeon number and padded with -1 for skipped
				// dungeons. For example atDungeon 3 with one stored entry adds -1 and -1 and then
				// the new time at index 3.
				int extraSteps = atDungeon - playerScript.bestDungeonTime.Count;
				if(extraSteps>0)
				{
					for(int k = 0; k < extraSteps; k++)
					{
						playerScript.bestDungeonTime.Add(-1);
					}
				}
				playerScript.bestDungeonTime.Add (dungeonTime);
				needsToSave = true;
			}
			else if(playerScript.bestDungeonTime[atDungeon] < 0f || dungeonTime < playerScript.bestDungeonTime[atDungeon])
			{
				// A negative stored entry means no record yet, so any result replaces it;
				// otherwise only a lower time or hit count does.
				playerScript.bestDungeonTime[atDungeon] = dungeonTime;
				needsToSave = true;
			}
			// hit check
			if(playerScript.bestDungeonHit.Count <= atDungeon)
			{
				int extraSteps = atDungeon - playerScript.bestDungeonHit.Count;
				if(extraSteps > 0)
				{
					for(int k = 0; k < extraSteps; k++)
					{
						playerScript.bestDungeonHit.Add(-1);
					}
				}
				playerScript.bestDungeonHit.Add (dungeonHits[i]);
				needsToSave = true;
			}
			else if(playerScript.bestDungeonHit[atDungeon] < 0 || dungeonHits[i] < playerScript.bestDungeonHit[atDungeon])
			{
				playerScript.bestDungeonHit[atDungeon] = dungeonHits[i];
				needsToSave = true;
			}
			
			// Heroes are saved only when a record changed.
			if(needsToSave)
			{
				SavePlayer(i);
			}
		}
		//exit dungeon
		ExitToMenu();
	}
		

	/// PVP Gamemode

	public void StartPVP()
	{
		// Only from a menu. nextLateStarter is set to 1 before the direct call because
		// NextRoundPVP returns unless it is 1; that is the same check LateUpdate relies on after
		// RoundOver.
		if(!UI_pause)
		{
			return;
		}

		noBotsYetPVP = true;
		GC_pvp.StartNewMatch();
		nextLateStarter = 1;
		NextRoundPVP();
	}
	
	/// <summary>
	/// Runs a new round, or ends the match when GC_pvp.CheckWinnerForce reports a winner. Reached
	/// from StartPVP and from LateUpdate after RoundOver.
	/// </summary>
	public void NextRoundPVP()
	{
		if(nextLateStarter!=1)
		{
			return;
		}

		nextLateStarter = 0;
		pvpBG.SetActive(false);
		GUI.SetActiveText(pvpText, false);

		//- check for winner
		int checkWinner = GC_pvp.CheckWinnerForce();
		//-> no winner yet
		if(checkWinner < 0)
		{
			// A negative result means no winner yet. The round counter rises, the minimap is
			// hidden and the single-room map is rebuilt.
			GC_pvp.round++;
			Minimap.SetActive(false);
			Minimap_at_room.SetActive(false);
			AllPlayerPreparePVP();
			map_new_random(true);
			// A random seed between 0 and 31999999 gives each round a new wall and background
			// colour.
			ColorsRandom(UnityEngine.Random.Range(0, 32000000));
			setShowGUI(false);
		}
		//-> someone won
		else
		{
			// With a winner the heroes are deactivated and the menu shown before GC_gui shows its
			// match-over screen.
			MatchOverPVP();
			GC_gui.MatchOverPVP();
		}
	}
	
	/// <summary>
	/// Shows the text overlay, freezes for at least 2.5 seconds and queues NextRoundPVP for
	/// LateUpdate.
	/// </summary>
	public void RoundOver(string displayText)
	{
		//- freeze frame on player deaths
		pvpBG.SetActive(true);
		GUI.SetActiveText(pvpText, true);
		GUI.changeText(pvpText, displayText);
		if(pause_timer < 2.5f)
		{
			pause_timer = 2.5f;
		}
		nextLateStarter = 1;
	}
	
	/// <summary>
	/// Skipped if a menu is already open; otherwise heroes leave play and the menu is shown.
	/// </summary>
	private void MatchOverPVP()
	{
		if(UI_pause)
		{
			return;
		}
		ExitToMenu();
		setShowGUI(true);
	}


	/// General Dungeon & Survival
	///
	
	private void GameOver()
	{
		// Pauses the music and shows the overlay text, freezes for at least 2.5 seconds, then
		// queues FinishGameOver.
		GC_audio.PlaySound(16);
		GC_audio.PauseMusic();
		pvpBG.SetActive(true);
		GUI.SetActiveText(pvpText, true);
		GUI.changeText(pvpText, "\n\n<color=#cc2c00ff>Game Over</color>");
		if(pause_timer < 2.5f)
		{
			pause_timer = 2.5f;
		}
		nextLateStarter = 2;
	}
	
	/// <summary>
	/// Runs the queued game-over step: hides the overlay, removes heroes from play and hands over
	/// to GC_gui's game-over screen.
	/// </summary>
	private void FinishGameOver()
	{
		if(UI_pause)
		{
			return;
		}
		nextLateStarter = 0;
		pvpBG.SetActive(false);
		GUI.SetActiveText(pvpText, false);
		ExitToMenu();
		GC_gui.GameOver();
		setShowGUI(true);
	}
	
	/// <summary>
	/// Leaves PVP mode and takes every hero out of play. A bot (AI_unit with AI_activated) also
	/// loses its seat unless it sits in seat GC_gui.babo. Afterwards IsPlayerIngame is false for
	/// every seat.
	/// </summary>
	public void ExitToMenu()
	{
		modePVP = false;

		for(int i = 0; i < player_active.Length; i++)
		{
			if(player_heroes[i] != null)
			{
				// GetComponent is called twice. The first result guards against heroes without an
				// AI_unit before AI_activated is read.
				if(i != GC_gui.babo && player_heroes[i].GetComponent<AI_unit>() && player_heroes[i].GetComponent<AI_unit>().AI_activated)
				{
					player_active[i] = false;
				}
				player_heroes[i].SetActive(false);
			}
			playerAlive[i] = false;
		}
	}
	
	/// <summary>
	/// Every active seat must already have a hero. Each one is reactivated, marked alive, fully
	/// healed, has its cooldowns and animation reset and its GUI slot restored.
	/// </summary>
	private void ResAndIniAllPlayers()
	{
		for(int i = 0; i < player_heroes.Length; i++)
		{
			if(!player_active[i])
			{
				continue;
			}
			// These components are read without null checks, so every hero prefab needs obj_unit,
			// obj_player and AnimationController.
			obj_unit pUnit = player_heroes[i].GetComponent<obj_unit>();
			obj_player pPlayer = player_heroes[i].GetComponent<obj_player>();
			AnimationController animCntr = player_heroes[i].GetComponent<AnimationController>();
			//
			player_heroes[i].SetActive(true);
			playerAlive[i] = true;
			pUnit.unit_heal_perc(100f);
			pUnit.ResetAllCD();
			GC_gui.PlayerRes(i);
			pPlayer.playerUpdateIngameToughness();
			animCntr.Reset();
		}
	}
	
	/// <summary>
	/// Heroes are healed and reset but left inactive, with their in-game GUI hidden.
	/// PrepareCharForPVP reactivates only those that get a start position, so the others stay
	/// hidden for the round.
	/// </summary>
	private void AllPlayerPreparePVP()
	{
		for(int i = 0; i < player_heroes.Length; i++)
		{
			if(!player_active[i])
			{
				continue;
			}
			obj_unit pUnit = player_heroes[i].GetComponent<obj_unit>();
			AnimationController animCntr = player_heroes[i].GetComponent<AnimationController>();
			//
			player_heroes[i].SetActive(false);
			playerAlive[i] = true;
			pUnit.unit_heal_perc(100f);
			pUnit.ResetAllCD();
			animCntr.Reset();
			GC_gui.setActiveIngame(i, false);
		}
	}

	//- still general: new quests & next room!
	private void enter_portal()
	{
			//freeze frame on enter portal
			heroDeathBG_SpriteRen.color = portalColor;
			// The overlay jumps to the transparent portal colour and then lerps towards a dark
			// tint during at least 0.75 seconds of freeze. LateUpdate then runs ShowEnterPortal.
			GC_audio.PlaySound(17);
			GC_audio.PauseMusic();
			if(pause_timer<0.75f)
			{
				pause_timer = 0.75f;
			}
			nextLateStarter = 6;
			heroDeathColorNext = new Color(0f, 0.1f, 0.2f, 0.7f);	
	}
	
	/// <summary>
	/// Clears the portal tint at once, saves every seat still in game, then either finishes the
	/// dungeon or moves to the next stage screen.
	/// </summary>
	private void ShowEnterPortal()
	{
		if(UI_pause)
		{
			return;
		}
		nextLateStarter = 0;
		heroDeathColorNext = new Color(0f, 0f, 0f, 0f);
		heroDeathBG_SpriteRen.color = heroDeathColorNext;
		//<-- save here
		for(int i = 0; i < player_active.Length; i++)
		{
			if(!IsPlayerIngame(i))
			{
				continue;
			}
			if(player_heroes[i] == null)
			{
				continue;
			}
			SavePlayer(i);
		}
		//check for dungeon end
		bool dClear = GC_version.IsLastStage(); 
		// On the last stage DungeonCleared records results and exits to the menu. The level and
		// stage counters below still advance.
		if(dClear)
		{
			DungeonCleared();
		}

		// For example a dungeon with dungeonLevel 3 and step 2 runs stages at levels 3, 5 and 7.
		dungeon_level = dungeon_level + dungeon_level_step;
		atDungeonStage++;

		// Each seat gets a GUI state: at dungeon end, seat GC_gui.babo gets the end screen and
		// everyone else state 3. Otherwise seats in game get the next-stage state and the rest
		// state 3.
		for(int i=0; i<player_active.Length; i++)
		{
			if(dClear)
			{
				//- end screen
				if(i == GC_gui.babo)
				{
					GC_gui.changeState(i, 25);
				}
				else
				{
					GC_gui.changeState(i, 3);
				}
			}
			else if(!IsPlayerIngame(i))
			{
				GC_gui.changeState(i, 3);
			}
			else
			{
				GC_gui.changeState(i, 24);
			}
		}
		setShowGUI(true);
	}
	
	public void find_new_item()
	{
		//-- freeze frame... enter skilltree/find new item
		heroDeathBG_SpriteRen.color =  newItemColor;
		// Same freeze pattern as the portal, with the yellow item tint, at least 0.75 seconds of
		// freeze, and ShowFindNewItem queued.
		GC_audio.PlaySound(14);
		GC_audio.PauseMusic();
		if(pause_timer<0.75f)
		{
			pause_timer = 0.75f;
		}
		nextLateStarter = 3;
		heroDeathColorNext = new Color(0.2f, 0.2f, 0f, 0.7f);
	}
	
	//--- still general
	public void ShowFindNewItem()
	{
		// Builds a fresh three-entry choice list for every seat in game and shows the selection
		// screen; joined but dead seats get state 3.
		if(UI_pause)
		{
			return;
		}
		nextLateStarter = 0;
		heroDeathColorNext = new Color(0f, 0f, 0f, 0f);
		heroDeathBG_SpriteRen.color = heroDeathColorNext;
		//
		
		for(int i=0; i<player_active.Length; i++)
		{
			if(IsPlayerIngame(i))
			{
				// The list is cleared first, so the indices 0 to 2 used by end_new_item always
				// refer to this draw.
				newItemSelection[i].Clear();
				obj_unit unitScript = player_heroes[i].GetComponent<obj_unit>();
				obj_player playerScript = player_heroes[i].GetComponent<obj_player>();
				//
				List<int> possibleItemTypes = new List<int>() {0, 1, 2, 3, 4};
				// Two different item types are drawn from 0 to 4 without replacement. For example
				// if the first draw picks 2, the second chooses from 0, 1, 3 and 4.
				for(int j=0; j<2; j++)
				{
					// The int overload of Range excludes its maximum, so every remaining type is
					// possible.
					int listPos = UnityEngine.Random.Range (0, possibleItemTypes.Count); 
					int itemChoice = possibleItemTypes[listPos];
					possibleItemTypes.Remove(itemChoice);
					newItemSelection[i].Add (items.createItem(itemChoice, dungeon_level, unitScript.unit_level, playerScript.classID));
				}
				//add money choice
				newItemSelection[i].Add (items.createItem(5, dungeon_level, unitScript.unit_level, playerScript.classID));
				// Type 5 is always added third and is the money choice end_new_item reads at index
				// 2.
				GC_gui.changeState(i, 4);
			}
			else if(player_active[i])
			{
				GC_gui.changeState(i, 3);
			}
		}
		// The GUI is shown before bots choose, so a bot's choice arrives while UI_pause is true,
		// as end_new_item requires.
		setShowGUI(true);
		//
		for(int i=0; i<player_active.Length; i++)
		{
			// Only seats in game whose hero is a bot choose automatically here.
			if(!IsPlayerIngame(i) || !GSF.isBot(player_heroes[i]))
			{
				continue;
			}
			player_heroes[i].GetComponent<obj_player>().BotChooseNewItem(i);
		}
	}
	
	//--- still general?
	public void end_new_item(List<List<int>> storeNumbers)
	{
		//- store numbers is a list of lists with two number each 
		//-> if number 2 of an item is 0, then equip it; otherwise add to inventory
		if(!UI_pause)
		{
			// Accepted only while the item menu is open, and only with one entry per seat (four);
			// otherwise the whole call is ignored.
			return;
		}
		if(storeNumbers.Count < player_active.Length)
		{
			return;
		}
		//--- convert storeNumbers list of lists to an array of arrays
		int [] firstInt = new int[4] {-1,-1,-1,-1}; 
		// Missing or short entries stay -1, and a first value below 0 skips that seat, so a seat
		// can be left out without an error.
		int [] secondInt = new int[4] {-1,-1,-1,-1};
		for(int i=0; i<storeNumbers.Count; i++)
		{
			if(storeNumbers[i] != null && storeNumbers[i].Count > 0)
			{
				firstInt[i] = storeNumbers[i][0];
			}
			if(storeNumbers[i] != null && storeNumbers[i].Count > 1)
			{
				secondInt[i] = storeNumbers[i][1];
			}
		}
		//- check equip decisions
		for(int i=0; i<player_active.Length; i++)
		{
			if(!IsPlayerIngame(i))
			{
				continue;
			}
			if(firstInt[i]<0)
			{
				continue;
			}
			//- check inventory space and full eq
			obj_player playerScript = player_heroes[i].GetComponent<obj_player>();
			// With no free inventory slot, the choice is forced to 2, the money branch, even when
			// the player picked an item to equip.
			if(playerScript.InventorySlotsFree() <= 0)
			{
				firstInt[i] = 2;
			}

			//- pass new Items
			if(firstInt[i]==0 || firstInt[i]==1)
			{
				// Indices 0 and 1 are the two items. A second value of 0 equips the item and
				// anything else stores it in the inventory.
				if(newItemSelection[i].Count > firstInt[i])
				{
					//-- (secondInt == 0) then equip else save in inventory
					if(secondInt[i] == 0)
					{
						playerScript.PlayerEquipItem(newItemSelection[i][firstInt[i]]);
					}
					else
					{
						playerScript.PlayerAddInventoryItem(newItemSelection[i][firstInt[i]]);
					}
				}
			}
			//- money choice
			else
			{
				// Gold equals the quality of the money item at index 2, or 1 if that entry is
				// missing.
				int moneyVal = 1;
				if(newItemSelection[i].Count > 2)
				{
					moneyVal = newItemSelection[i][2].quality;
				}
				playerScript.player_add_gold(moneyVal);
			}
		}

		//--> clear new item lists and resume game
		for(int i=0; i<player_active.Length; i++)
		{
			// Every seat's list is cleared, seats in game are saved, and the music and game
			// resume.
			newItemSelection[i].Clear();
			if(IsPlayerIngame(i))
			{
				SavePlayer(i);// Save
			}
		}
		GC_audio.UnpauseMusic();
		setShowGUI(false);
	}

	/// <summary>
	/// Same freeze pattern with the item tint. Type 3 queues nextLateStarter 5 (blessing type 3)
	/// and any other type queues 4 (blessing type 2).
	/// </summary>
	private void PowerupBlessing(int specialID)
	{
		//-- freeze frame... new blessing
		heroDeathBG_SpriteRen.color = newItemColor;
		GC_audio.PlaySound(13);
		GC_audio.PauseMusic();
		if(pause_timer<0.75f)
		{
			pause_timer = 0.75f;
		}
		if(specialID == 3)
		{
			nextLateStarter = 5;
		}
		else
		{
			nextLateStarter = 4;
		}
		heroDeathColorNext = new Color(0.2f, 0.2f, 0f, 0.7f);
	}

	/// <summary>
	/// Clears the tint and sends seats in game to GUI state 27 plus the blessing type, so type 2
	/// gives 29 and type 3 gives 30. All other seats get state 3.
	/// </summary>
	private void ShowNewBlessing(int nextBlessingType)
	{
		if(UI_pause)
		{
			return;
		}
		nextLateStarter = 0;
		heroDeathColorNext = new Color(0f, 0f, 0f, 0f);
		heroDeathBG_SpriteRen.color = heroDeathColorNext;
		//
		for(int i=0; i<player_active.Length; i++)
		{
			if(!IsPlayerIngame(i))
			{
				GC_gui.changeState(i, 3);
			}
			else
			{
				// The offset means new blessing types need GUI states at matching numbers.
				GC_gui.changeState(i, 27 + nextBlessingType);
			}
		}
		setShowGUI(true);
	}
	
	/// <summary>
	/// Closes a menu and resumes music and play; ignored when no menu is open.
	/// </summary>
	public void HideGUI()
	{
		if(!UI_pause)
		{
			return;
		}
		GC_audio.UnpauseMusic();
		setShowGUI(false);
	}
	
	//- inventory accessable via start button ingame
	public void OpenInventory()
	{
		// Only during play: seats in game get the inventory state, and the game pauses into the
		// menu.
		if(UI_pause)
		{
			return;
		}
		for(int i=0; i<player_active.Length; i++)
		{
				if(!IsPlayerIngame(i))
				{
					continue;
				}
				GC_gui.changeState(i, 6);
		}
		setShowGUI(true);
	}
	
	/// <summary>
	/// Toggles the pause menu. Each direction is ignored when already in that state, so repeated
	/// calls do nothing.
	/// </summary>
	public void SetPause(bool pause)
	{
		if(pause)
		{
			if(UI_pause)
			{
				return;
			}
			// Only seat GC_gui.babo receives the pause menu, one state for PVP and another for the
			// dungeon; every other seat gets state 3.
			for(int i=0; i<player_active.Length; i++)
			{
				if(i == GC_gui.babo)
				{
					if(modePVP)
					{
						GC_gui.changeState(i, 21);
					}
					else
					{
						GC_gui.changeState(i, 14);
					}
				}
				else
				{
					GC_gui.changeState(i, 3);
				}
			}
			GC_audio.PlaySound(15);
			GC_audio.PauseMusic();
			setShowGUI(true);
		}
		else
		{
			if(!UI_pause)
			{
				return;
			}
			//- set left player HUD active
			for(int i=0; i<player_active.Length; i++)
			{
				// Seats that have not joined are set back first. Active seats then return to state
				// -1 after the PVP GUI slots are shown again in PVP mode.
				if(!player_active[i])
				{
					GC_gui.changeState(i, 3);
				}
			}
			//-set other player HUDs, force PVP HUDs if necessary
			for(int i=0; i<player_active.Length; i++)
			{
				if(modePVP)
				{
					ShowForceIngamePVP(i);
				}
				if(player_active[i])
				{
					GC_gui.changeState(i, -1);
				}
			}
			GC_audio.UnpauseMusic();
			setShowGUI(false);
		}
	}
	
	/// <summary>
	/// Handles one inventory action for seat i. Actions other than 0 and 2 change nothing.
	/// </summary>
	public void InventoryAction(int i, int itemType, int itemChoice, int itemAction)
	{
		//- itemActions: -1 = noAction, 0 = Equip from inventory, 1 = equip from shop (could differ on multiplayer), 2 = Sell, 3 = next/prev/close?
		if(!UI_pause)
		{
			// Inventory actions are accepted only while a menu is open, and negative arguments end
			// the call.
			return;
		}
		if(itemType < 0 || itemChoice < 0 || itemAction < 0)
		{
			return;
		}
		// The hero is fetched before any checks, so seat i must have a hero.
		obj_player playerScript = player_heroes[i].GetComponent<obj_player>();
		//
		if(itemAction == 3)
		{
			return;
		}
		//
		List<List<Item>> myInventory = playerScript.inventory;
		// itemType picks the inventory list and itemChoice the entry. Out-of-range indices show an
		// error to that seat and change nothing.
		if(itemType >= myInventory.Count || itemChoice >= myInventory[itemType].Count)
		{
			GC_gui.ShowError(i, "Inventory empty!");
			return;//<-- player tries to use nonexisting item
		}
		//
		Item checkItem = myInventory[itemType][itemChoice];
		//
		if(itemAction == 0)
		{
			// Equipping from the inventory removes the item from it and saves the hero at once.
			playerScript.PlayerEquipItem(checkItem);
			playerScript.PlayerInventoryRemoveItem(checkItem);
			SavePlayer(i);
		}
		else if(itemAction == 1)
		{
			//-- No Shop
		}
		else if(itemAction == 2)
		{
			// Selling pays items.GoldValueSell of the item's quality, removes it and saves.
			int gAdd = items.GoldValueSell(checkItem.quality); 
			playerScript.PlayerInventoryRemoveItem(checkItem);
			playerScript.player_add_gold(gAdd);
			SavePlayer(i);
		}
	}

	/// <summary>
	/// The only place UI_pause changes. Showing a menu moves the camera to cam_at_start; hiding it
	/// snaps the camera onto cam_next_pos instead of lerping.
	/// </summary>
	private void setShowGUI(bool show)
	{
		if(show)
		{
			UI_pause = true;
			transform.position = cam_at_start;
		}
		else
		{
			UI_pause = false;
			transform.position = cam_next_pos;
		}
	}

	///
	///	Process Player keyboard inputs, but wait a little, using pause timers
	///
	
	public void CallInputPause(int i)
	{
		//- 0.1 seconds
		playerInputPause[i] = 0.1f;
	}

	///
	///	Sound/Music
	///
	
	public void PlayMusic(int index)
	{
		// These methods pass straight through to the Audio component, so other scripts can use
		// sound through this class.
		GC_audio.PlayMusic(index);
	}
	public void PlaySound(int index)
	{
		GC_audio.PlaySound(index);
	}
	public void StopSound(int index)
	{
		GC_audio.StopSound(index);
	}
	public void PauseMusic()
	{
		GC_audio.PauseMusic();
	}

	/// 
	/// //////////////////////////////// OBJECT ACTIVITIES		OBJECT ACTIVITIES		OBJECT ACTIVITIES 
	/// 
	
	public void add_player(GameObject obj)
	{
		// Objects without obj_player are ignored. A PLAYER_number outside 0 to 3 still adds the
		// object to players but assigns no seat.
		obj_player script = obj.GetComponent<obj_player> ();
		if(!script)
		{
			return;
		}

		// A hero in range takes over its seat and is marked alive, replacing any hero that seat
		// held.
		if(script.PLAYER_number >= 0 && script.PLAYER_number < player_heroes.Length)
		{
			int i = script.PLAYER_number;
			player_heroes[i] = obj;
			playerAlive[i] = true;
		}
		players.Add (obj);
	}
	
	/// <summary>
	/// Applies a collected powerup to a hero; objects lacking powerup, obj_unit or obj_player
	/// components end the call before any effect.
	/// </summary>
	public void player_collects_powerup(GameObject this_powerup, GameObject player_unit)
	{
		powerup pwrup = this_powerup.GetComponent<powerup> ();
		if(!pwrup)
		{
			return;
		}
		obj_unit player = player_unit.GetComponent<obj_unit> ();
		if (!player) 
		{
			return;
		}
		obj_player playerPlayer = player_unit.GetComponent<obj_player> ();
		if (!playerPlayer) 
		{
			return;
		}
		// Healing and gold are applied before any special effect, so a portal or blessing powerup
		// can also heal or pay.
		if (pwrup.heal_perc > 0) 
		{
			player.unit_heal_perc (pwrup.heal_perc);
		}
		if (pwrup.add_money > 0) 
		{
			playerPlayer.player_add_gold (pwrup.add_money);
		}
		//--- get sound of e.g. new item or new skill
		GC_audio.PlaySound(pwrup.soundCollect);
		//--- look for powerup specialtype
		if(pwrup.specialType == 1)
		{
			//new room
			enter_portal();
		}
		else if(pwrup.specialType >= 2 && pwrup.specialType <= 3)
		{
			//new blessing
			PowerupBlessing(pwrup.specialType);
		}
		//--- always destroy powerup
		kill(this_powerup);
	}
	
	/// <summary>
	/// Heals every object in players to full, including inactive ones.
	/// </summary>
	private void heal_all_players()
	{
		foreach(GameObject player_unit in players)
		{
			player_unit.GetComponent<obj_unit>().unit_heal_perc(100);
		}
	}

	/// <summary>
	/// Refreshes toughness for every object in players, so all of them need obj_player.
	/// </summary>
	private void allPlayersUpdateIngame()
	{
		foreach(GameObject player_unit in players)
		{
			player_unit.GetComponent<obj_player>().playerUpdateIngameToughness();
		}
	}
	
	private void allPlayersOnKillEffects()
	{
		allPlayersGetEnemyExp();
	}
	
	/// <summary>
	/// Each enemy kill gives 1 experience to every hero in players, dead or alive.
	/// </summary>
	private void allPlayersGetEnemyExp()
	{
		foreach(GameObject player_unit in players)
		{
			player_unit.GetComponent<obj_player>().playerAddExp(1);
		}
	}
	
	private void player_add_bot()
	{
		//- check for empty slot
		for(int i = 0; i < player_active.Length; i++)
		{
			// Seats are tried in the order 2, 3, 0, 1. The first free seat gets a bot with class
			// choice 2 for seats 0 and 1, 1 for seat 2 and 0 for seat 3. For example, with seat 2
			// free the call is createHero(2, 1).
			int slot = (i+2)%player_active.Length;
			if(!player_active[slot])
			{
			    if(slot <= 1)
				{
					createHero(slot, 2);
				}
				else if(slot == 2)
				{
					 createHero(slot, 1);
				}
				else
				{
					 createHero(slot, 0);
				}
				// The seat is marked active after the hero exists, and its AI is switched on at
				// once so PlayerInput ignores that seat.
				player_active[slot] = true;
				player_heroes[slot].GetComponent<AI_unit>().AI_activated = true;
				GC_gui.botJoinsIngame(slot);
				return;
			}
		}
	}
	
	/// <summary>
	/// Spawns the class prefab for seat i and registers it. The class name comes from
	/// GC_version.GetClassPrefab, so any choice value it accepts works.
	/// </summary>
	public GameObject createHero(int i, int choice)
	{
		// Heroes spawn at (-10,-10), outside every room, until a map places them.
		string className = GC_version.GetClassPrefab(choice);
		GameObject new_player = GSF.createObj(parent_players, className, -10f, -10f);
		// PLAYER_number must be set before add_player, which reads it to pick the seat.
		new_player.GetComponent<obj_player>().PLAYER_number = i;
		ApplyPlayerColor(new_player, player_colors[i], i);
		add_player(new_player);
		return new_player;
	}

	/// <summary>
	/// Tints the hero's sprites and GUI slot. guiSlot is also stored as guiSlotPVP, which PVP death
	/// messages and the in-game PVP GUI read later.
	/// </summary>
	private void ApplyPlayerColor(GameObject obj, Color color, int guiSlot)
	{
		foreach(Transform child in obj.transform)
		{
			//- check for body part
			if(child.tag != "sprite")
			{
				continue;
			}

			// Only direct children tagged "sprite" are tinted; deeper children keep their colours.
			SpriteRenderer spriteRen = child.GetComponent<SpriteRenderer>();
			if(spriteRen)
			{
				spriteRen.color = color;
			}
		}
		//- assign death color to unit script
		obj_unit unitScript = obj.GetComponent<obj_unit>();
		// The colour also becomes the unit's death colour, which EffectsColor applies to its death
		// effect.
		obj_player playerScript = obj.GetComponent<obj_player>();
		//
		if(unitScript)
		{
			unitScript.death_color = color;
		}
		if(playerScript)
		{
			// The class icon is copied to the GUI slot only when the prefab defines one.
			playerScript.guiSlotPVP = guiSlot;
			//
			if(playerScript.classIcon != null)
			{
				GC_gui.ingameSetClassIcon(guiSlot, playerScript.classIcon);
			}
		}
		//--- Apply Color to GUI
		GC_gui.ApplyPlayerColor(guiSlot, color);
	}
	
	public GameObject LoadHero(int i, string heroName)
	{
		//- create new class for playerChoice
		HeroData data = Save.load(heroName);
		// If the save cannot be loaded, a default hero of class 0 is created instead.
		if(data == null)
		{
			return createHero(i, 0);
		}
		// The hero is created from the saved class and then overwritten field by field. Null lists
		// in the save keep the prefab's defaults.
		GameObject new_player = createHero(i, data.classID);
		obj_player playerScript = new_player.GetComponent<obj_player>();
		playerScript.isLoaded = true;
		// Gold is added, not assigned, so the prefab's starting gold is added to the saved amount.
		playerScript.player_add_gold(data.gold);
		playerScript.invSlots = data.invSlots;
		playerScript.eq_items = data.eq_items;
		// These lists are assigned by reference from the loaded HeroData rather than rebuilt.
		if(data.levelUpgrades != null)
		{
			playerScript.levelUpgrades = data.levelUpgrades;
		}
		if(data.blessingAngel != null)
		{
			playerScript.blessingAngel = data.blessingAngel;
		}
		if(data.blessingDevil != null)
		{
			playerScript.blessingDevil = data.blessingDevil;
		}
		// CheckInventory runs right after the inventory is assigned, before level and experience
		// are applied.
		playerScript.inventory = data.inventory;
		playerScript.CheckInventory();
		// The level is set before experience is added, so the saved experience counts towards the
		// saved level.
		playerScript.playerSetLevel(data.unit_level);
		playerScript.playerAddExp(data.curEXP);
		//-- dungeon progress
		if(data.lastAdventureDungeon >= 0)
		{
			playerScript.lastAdventureDungeon = data.lastAdventureDungeon;
		}
		//-- hardcore
		playerScript.isHardcore = data.isHardcore;
		//-- dungeon death
		if(data.numDeaths >= 0)
		{
			playerScript.numDeaths = data.numDeaths;
		}
		//-- dungeon times
		if(data.bestDungeonTime != null && data.bestDungeonTime.Count > 0)
		{
			playerScript.bestDungeonTime = data.bestDungeonTime;
		}
		if(data.bestDungeonHit != null && data.bestDungeonHit.Count > 0)
		{
			playerScript.bestDungeonHit = data.bestDungeonHit;
		}
		//--
		if(data.heroName == null || data.heroName.Length <= 0)
		{
			// Saves without a stored name use the file name as the hero name.
			playerScript.heroName = heroName;
		}
		else
		{
			playerScript.heroName = data.heroName;
		}
		return new_player;
	}

	public void SavePlayer(int i)
	{
		Save.save (player_heroes[i], heroNames[i]);
		// Marks the save list stale so the next UpdateSaveFiles reloads it.
		savaDataChanged = true;
	}

	/// <summary>
	/// Counts seats that are in game and whose hero GSF.isActive accepts; enemy counts and player
	/// placement depend on it.
	/// </summary>
	public int CountPlayers()
	{
		int playerCount = 0;
		for(int i = 0; i < player_active.Length; i++)
		{
			if(IsPlayerIngame(i) && GSF.isActive(player_heroes[i]))
			{
				playerCount++;
			}
		}
		return playerCount;
	}

	/// Dungeon statistics
	public void AddHitCounter(int i)
	{
		// Invalid seats are ignored, and the counter stops at 100 hits.
		if(i < 0 || i >= dungeonHits.Length)
		{
			return;
		}
		if(dungeonHits[i] >= 100)
		{
			return;
		}
		dungeonHits[i]++;
	}

	public void AddDamageDealt(int i, double dmg)
	{
		if(i < 0 || i >= dungeonDamage.Length)
		{
			return;
		}
		// Adding stops once the total reaches double.MaxValue.
		if(dungeonDamage[i] >= double.MaxValue)
		{
			return;
		}
		dungeonDamage[i] += dmg;
	}
	
	/// Skills
	public void addSkill4(string skName)
	{
		// These three methods keep their skill lists free of duplicates; adding the same name
		// twice leaves one entry.
		if(skills4.Contains(skName))
		{
			return;
		}
		skills4.Add(skName);
	}
	
	public void addSkill3(string skName)
	{
		if(skills3.Contains(skName))
		{
			return;
		}
		skills3.Add(skName);
	}
	
	public void addSkillO(string skName)
	{
		if(skillsO.Contains(skName))
		{
			return;
		}
		skillsO.Add(skName);
	}

	/// Player reactions
	private void heroicDeath(GameObject obj)
	{
		// The overlay flashes to the full death colour and fades to transparent, with at least
		// 0.75 seconds of freeze.
		heroDeathBG_SpriteRen.color = heroDeathColor;
		obj_player script = obj.GetComponent<obj_player> ();
		int i = script.PLAYER_number;
		// The seat is marked dead before GUI updates and CheckPlayerDeath run.
		if(i >= 0 && i < playerAlive.Length)
		{
			playerAlive[i] = false;
		}
		//-- dungeon handling!
		if(!modePVP)
		{
			// Only in the dungeon does death reset experience, remove demon blessings and count
			// towards numDeaths; PVP deaths cost nothing.
			script.playerResetExp();
			script.RemoveDemonBlessings();
			script.numDeaths++;
		}
		//-
		if(modePVP)
		{
			GC_gui.PlayerDies(script.guiSlotPVP);
		}
		else
		{
			GC_gui.PlayerDies(i);
		}
		// The hero is saved right after the death penalties, so they reach the save even if the
		// game ends next.
		createUnitDeathEffect(obj);
		SavePlayer(i);
		//- freeze frame on player deaths
		if (pause_timer < 0.75f) 
		{
			pause_timer = 0.75f;
		}
		heroDeathColorNext = new Color(heroDeathColor.r, heroDeathColor.g, heroDeathColor.b, 0f);
	}

	//- needs to be dungeonspecific
	private void bossRoomClear(bool isEndboss)
	{
		//- cool down effects
		heroDeathBG_SpriteRen.color =  bossDeathColor;

		//- clear bossroom from abysses/destrs/enemies, add powerups
		List<GameObject> clearList = new List<GameObject>();
		// Destructibles and abysses are collected first and removed in a second pass, so the
		// room's children are not changed while they are listed.
		foreach(Transform child in room_obj.transform)
		{
			GameObject new_obj_in_room = child.gameObject;
			
			if (new_obj_in_room.tag == "destr" || new_obj_in_room.tag == "abyss") 
			{	
				clearList.Add(new_obj_in_room);
			}
		}
		// Destructibles go through kill, so their drops, sounds and tile updates run. Abysses are
		// removed directly.
		if(clearList.Count > 0)
		{
			for(int l = (clearList.Count - 1); l >= 0; l--)
			{
				if(clearList[l].tag == "destr")
				{
					kill(clearList[l]);
				}
				else
				{
					abysses.Remove(clearList[l]);
					Remove(clearList[l]);
				}
			}
		}
		//- create powerups
		Vector2 rvector = get_bottom_left_corner();
		//
		string pu_dropStr = "Powerup/pu_money_1";
		// Coins come in three prefabs: the 1 coin fills the grid, the 5 coin goes on outer marks,
		// and the 10 coin on the two side marks.
		string pu_dropStrMid = "Powerup/pu_money_5";
		string pu_dropStrMidMid = "Powerup/pu_money_10";
		//- create
		for(int i = 0; i < tiles_height; i++)
		{
			// Coins use a checkerboard over the 17×7 tiles, where (i + j) is even, skipping a
			// plus-shaped centre: row 3 columns 6 to 10 and rows 2 to 4 columns 7 to 9. For
			// example tile (0,0) gets a 1 coin and (0,8) a 5 coin.
			for(int j = 0; j < tiles_width; j++)
			{
				//- skip room middle
				if (i == 3 && j >= 6 && j <= 10)
				{
					continue;
				}
				else if (i >= 2 && i <= 4 && j >= 7 && j <= 9)
				{
					continue;
				}
				//- checkerboard pattern
				if((i + j) % 2 != 0)
				{
					continue;
				}
				//- if bossdeath outside the middle (chest for endboss)
				if(i == 3)
				{
					// Row 3, columns 3 and 13 hold a giant chest for the end boss and a 10 coin
					// for other bosses.
					if(j == 3 || j == 13)
					{
						if(isEndboss)
						{
							GameObject endbossItemObj = GSF.createObj(room_obj, "Destrs/"+(System.Convert.ToInt32(0)).ToString ()+"_giant", rvector.x + j, rvector.y + i);
							destrs.Add(endbossItemObj);
						}
						else
						{
							GameObject pow_up = GSF.createObj(room_obj, pu_dropStrMidMid, rvector.x + j, rvector.y + i);
							powerups.Add (pow_up);
						}
						continue;
					}
				}
				//-- outer middles/corners (5$)
				if(((i == 0 || i == 6) && j == 8) || ((i == 1 || i == 5) && (j == 1 || j == 15)))
				{
					// 5 coins go on rows 0 and 6 at column 8 and on rows 1 and 5 at columns 1 and
					// 15.
					GameObject pow_up = GSF.createObj(room_obj, pu_dropStrMid, rvector.x + j, rvector.y + i);
					powerups.Add (pow_up);
					continue;
				}
				//-- regular coin dropping (1$)
				GameObject pow_up2 = GSF.createObj(room_obj, pu_dropStr, rvector.x + j, rvector.y + i);
				powerups.Add (pow_up2);
			}
		}
		//-- freeze frames
		if (pause_timer < 0.75f) 
		{
			pause_timer = 0.75f;
		}
		// Boss music is replaced by the dungeon theme, and the boss flash fades to transparent
		// during the freeze.
		GC_audio.PlayDungeon();
		heroDeathColorNext = new Color(bossDeathColor.r, bossDeathColor.g, bossDeathColor.b, 0f);
	}

	/// <summary>
	/// Counts seats whose hero is still active and checks whether they all share one force value.
	/// In PVP that decides the round, and in the dungeon only zero survivors ends the game.
	/// </summary>
	private void CheckPlayerDeath()
	{
		//- count players
		int playersLeft = 0;
		int force = -1;
		bool sameForce = true;
		// The first surviving hero's force becomes the reference. Any different force clears
		// sameForce, and the count covers all survivors.
		for(int i=0; i<player_active.Length; i++)
		{
			if(IsPlayerIngame(i) && player_heroes[i] != null && player_heroes[i].activeSelf)
			{
				if(force < 0)
				{
					force = player_heroes[i].GetComponent<obj>().force;
				}
				else if(force != player_heroes[i].GetComponent<obj>().force)
				{
					sameForce = false;
				}
				playersLeft++;
			}
		}
		//
		if(modePVP)
		{
			// A PVP round ends when nobody is left or all survivors share a force. The reference
			// force is passed on, and it stays -1 when nobody survived.
			if(playersLeft <= 0 || sameForce)
			{
				GC_pvp.RoundOver(playersLeft, force);
			}
		}
		else
		{
			// In the dungeon the game ends only when no active hero is left.
			if(playersLeft <= 0)
			{
				GameOver();
			}
		}
	}

	/// <summary>
	/// True only for a valid seat that has joined, is alive and has a hero object. Most per-seat
	/// loops use this test.
	/// </summary>
	public bool IsPlayerIngame(int i)
	{
		if(i < 0 || i >= player_active.Length || i >= playerAlive.Length)
		{
			return false;
		}
		if(!player_active[i] || !playerAlive[i])
		{
			return false;
		}
		if(player_heroes[i] == null)
		{
			return false;
		}
		return true;
	}

	/// Player input
	private void PlayerInput(int i)
	{
		//- menu navigation
		if(UI_pause)
		{
			// In menus, input becomes one step per axis and one button. Right beats left, down
			// beats up, and X beats O beats START.
			int moveX = 0;
			int moveY = 0;
			int button = 0;
			if(GC_input.RIGHT_digi(i))
			{
				moveX = 1;
			}
			else if(GC_input.LEFT_digi(i))
			{
				moveX = -1;
			}
			if(GC_input.DOWN_digi(i))
			{
				moveY = 1;
			}
			else if(GC_input.UP_digi(i))
			{
				moveY = -1;
			}
			if(GC_input.X(i))
			{
				button = 1;
			}
			else if(GC_input.O(i))
			{
				button = 2;
			}
			else if(GC_input.START(i))
			{
				button = 3;
			}
			// GC_gui receives the seat number, so each seat can drive its own menu.
			GC_gui.EvaluateInput(i, moveX, moveY, button);
		}
		//- ingame controls
		else
		{
			// Only seat GC_gui.babo can pause, and not during a freeze frame.
			if(i == GC_gui.babo && GC_input.START(i))
			{
				if(pause_timer > 0f)
				{
					return;
				}
				SetPause(true);
				return;
			}
			// Seats whose hero is controlled by an active AI ignore human input.
			if(IsPlayerIngame(i) && GSF.isActive(player_heroes[i]))
			{
				AI_unit aiScript = player_heroes[i].GetComponent<AI_unit>();
				if(aiScript && aiScript.AI_activated)
				{
					return;
				}
				obj_unit unitScript = player_heroes[i].GetComponent<obj_unit>();
				obj_player playerScript = player_heroes[i].GetComponent<obj_player>();
				if(!unitScript || !playerScript)
				{
					return;
				}
				// Movement keys are passed every frame. Only one action button is handled per
				// frame, in the order X, SQUARE, O, TRIANGLE, BLOCK.
				unitScript.SetDirectionalKeys(GC_input.RIGHT(i), GC_input.DOWN(i), GC_input.LEFT(i), GC_input.UP(i));
				if(GC_input.X(i))
				{
					playerScript.player_press_X();
				}
				else if(GC_input.SQUARE(i))
				{
					playerScript.player_press_SQUARE();
				}
				else if(GC_input.O(i))
				{
					playerScript.player_press_O();
				}
				else if(GC_input.TRIANGLE(i))
				{
					playerScript.player_press_TRIANGLE();
				}
				else if(GC_input.BLOCK(i))
				{
					playerScript.player_press_BLOCK();
				}
			}
		}
	}

	/// AI
	public void AI_set_enemy_list(GameObject unit, List<GameObject> _enemies)
	{
		// Appends to _enemies without clearing it: active units of a different force from the
		// current room, then active heroes. If the asking unit has no obj component nothing is
		// added.
		obj unitObj = unit.GetComponent<obj>();
		//- units in the current room
		foreach(Transform child in room_obj.transform)
		{
			GameObject checkObj = child.gameObject;
			if(!checkObj.activeSelf)
			{
				continue;
			}
			if(!unitObj)
			{
				continue;
			}
			obj checkScript = checkObj.GetComponent<obj>();
			// A target must have both obj_unit and obj; destructibles and other objects without
			// obj_unit are skipped.
			if(checkObj.GetComponent<obj_unit>() && checkScript && unitObj.force != checkScript.force)
			{
				_enemies.Add(checkObj);
			}
		}
		//- players
		foreach(Transform child in parent_players.transform)
		{
			// Heroes are scanned through parent_players, so bots and humans of other forces are
			// included.
			GameObject checkObj = child.gameObject;
			if(!checkObj.activeSelf)
			{
				continue;
			}
			if(!unitObj)
			{
				continue;
			}
			obj checkScript = checkObj.GetComponent<obj>();
			if(checkObj.GetComponent<obj_unit>() && checkScript && unitObj.force != checkScript.force)
			{
				_enemies.Add(checkObj);
			}
		}
	}

	/// <summary>
	/// Tells every AI in the new room and every hero with an AI_unit that the room changed;
	/// change_room calls it last, after everyone is placed.
	/// </summary>
	private void AI_ini_room()
	{
		foreach(Transform child in room_obj.transform)
		{
			AI_unit aiScript = child.gameObject.GetComponent<AI_unit>();
			if(aiScript)
			{
				aiScript.change_room();
			}
		}
		foreach(Transform child in parent_players.transform)
		{
			AI_unit aiScript = child.gameObject.GetComponent<AI_unit>();
			if(aiScript)
			{
				aiScript.change_room();
			}
		}
	}

	/// get_enemy_level needed for enemyscripts

	public int get_enemy_level()
	{
		// Enemies use the stage level, which advances by dungeon_level_step after each portal.
		return dungeon_level;
	}	
	
	/// everything that is needed to kill anything
	
	public void change_OBJ_parent(GameObject this_obj, GameObject parent_obj)
	{
		// Reparents this_obj under parent_obj.
		this_obj.transform.parent = parent_obj.transform;
	}

	/// <summary>
	/// Central removal for any game object. Death spawns run first, then handling by type: enemy
	/// tag, shot, destructible, hero, effect. Everything except heroes then goes through Remove.
	/// </summary>
	public void kill(GameObject obj)
	{
		//-- go to class and check if killable object
		obj_unit unitScript = obj.GetComponent<obj_unit> ();
		// Components are fetched up front. The enemy tag is tested before the shot, destructible,
		// hero and effect components, so an enemy is handled only as an enemy.
		obj_player playerscript = obj.GetComponent<obj_player> ();
		obj_shot shotscript = obj.GetComponent<obj_shot> ();
		obj_destr destrscript = obj.GetComponent<obj_destr> ();
		effects effectscript = obj.GetComponent<effects> ();
		//

		DeathSpawn deathspawnscript = obj.GetComponent<DeathSpawn>();
		//- spawn additional projectiles or subunits on death!
		if(deathspawnscript)
		{
			// Death spawns start before the object is removed, so they can still read its
			// position.
			deathspawnscript.StartSpawn();
		}

		if(unitScript)
		{
			unitScript.RemoveAllBuffs();
			GC_audio.PlaySound(4);
		}
		if (obj.tag == "enemy") 
		{
			// Only a flag is set here. The room-clear count runs in LateUpdate after all kills of
			// the frame.
			an_enemy_died = true;//- bool for LateUpdate for room_clear()
			createUnitDeathEffect(obj);
			allPlayersOnKillEffects();
			enemies.Remove(obj);
		}
		else if(shotscript)
		{
			// Objects with obj_shot are dropped from both the shots and powerups lists.
			shots.Remove(obj);
			powerups.Remove(obj);
		}
		else if (destrscript) 
		{
			destr_drop check_destr_drop = obj.GetComponent<destr_drop>();
			if(check_destr_drop)
			{
				destr_drop (obj);
			}
			GC_audio.PlaySound(3);
			// Destructibles free their tile so tile_walkable treats it as open again.
			destrDeadChangeTileData (obj);
			// The effect name is the digit 0 plus "_destr_death". An object named "Destrs/0_giant"
			// gets the opening-chest effect instead.
			string destrName = System.Convert.ToInt32(0).ToString() + "_destr_death";
			//--- if second giant
			if(obj.name == "Destrs/" + System.Convert.ToInt32(0).ToString () + "_giant")
			{
				//-- open up chest
				destrName = System.Convert.ToInt32(0).ToString() + "_giant_open";
			}
			GameObject eff = GSF.createEffect (destrName, obj.transform.position.x, obj.transform.position.y);
			//-- color adjustment
			eff.transform.localScale = obj.transform.localScale;
			// The effect copies the destructible's scale and sprite colour while keeping its own
			// alpha.
			GSF.ChangeColorKeepAlpha(eff.GetComponent<SpriteRenderer>(), obj.GetComponent<SpriteRenderer>().color);
			destrs.Remove(obj);
		}
		else if (playerscript) 
		{
			// Heroes are never destroyed: they are deactivated and flagged for CheckPlayerDeath,
			// so they can be revived later.
			heroicDeath(obj);
			obj.SetActive (false);
			a_player_died = true; //<- later turn on in latecheck
			return;//<-- dont destroy playerobj at all
		}
		else if(effectscript)
		{
			this.effects.Remove (obj);
		}
		Remove (obj);
	}
	
	//- remove new pooling instead on destroy
	//- DESTROY used so far
	public void Remove(GameObject obj)
	{
		// Pooled objects are returned to the pool; anything the pool does not take, or everything
		// if there is no pool, is destroyed.
		if(GC_pool && GC_pool.Remove(obj))
		{
			return;
		}
		Destroy(obj);
	}
	
	private void destr_drop(GameObject obj)
	{
		//- no item dropping at all in PVP
		if(modePVP)
		{
			// PVP never drops anything.
			return;
		}
		else
		{
			destr_drop drop_chances = obj.GetComponent<destr_drop>();
			
			// A destructible whose first drop is "new_item" always opens item selection and spawns
			// no powerup.
			if(drop_chances.pu_A == "new_item")
			{
				find_new_item();
			}
			else
			{
				// One roll from 1 to 100 is compared with chance_A to chance_E in order, so the
				// chances act as rising thresholds. For example with A = 10 and B = 30, a roll of
				// 7 drops A, 25 drops B, and 50 drops nothing unless C to E reach 50.
				int drop_result = UnityEngine.Random.Range(1, 101);
				if(drop_result <= drop_chances.chance_A && drop_chances.chance_A > 0)
				{
					GameObject pow_up = GSF.createObj(room_obj, "Powerup/" + drop_chances.pu_A, obj.transform.position.x, obj.transform.position.y);
					powerups.Add (pow_up);
				}
				else if(drop_result <= drop_chances.chance_B && drop_chances.chance_B > 0)
				{
					GameObject pow_up = GSF.createObj(room_obj, "Powerup/" + drop_chances.pu_B, obj.transform.position.x, obj.transform.position.y);
					powerups.Add (pow_up);
				}
				else if(drop_result <= drop_chances.chance_C && drop_chances.chance_C > 0)
				{
					GameObject pow_up = GSF.createObj(room_obj, "Powerup/" + drop_chances.pu_C, obj.transform.position.x, obj.transform.position.y);
					powerups.Add (pow_up);
				}
				else if(drop_result <= drop_chances.chance_D && drop_chances.chance_D > 0)
				{
					GameObject pow_up = GSF.createObj(room_obj, "Powerup/" + drop_chances.pu_D, obj.transform.position.x, obj.transform.position.y);
					powerups.Add (pow_up);
				}
				else if(drop_result <= drop_chances.chance_E && drop_chances.chance_E > 0)
				{
					GameObject pow_up = GSF.createObj(room_obj, "Powerup/" + drop_chances.pu_E, obj.transform.position.x, obj.transform.position.y);
					powerups.Add (pow_up);
				}
			
			}
		
		}
	}
	
	//- shots
	public void addShot (GameObject e)
	{
		// Shots registered here are killed on every room change and removed by stage_reset_all.
		shots.Add (e);
	}
	
	///
	///	100% Effects!
	///	
	
	//--------
	private void createUnitDeathEffect(GameObject obj)
	{
		//- Effect related to unit class
		GameObject eff = null;
		// Heroes get the hero death effect and all other units the generic one; both then take the
		// unit's scale and death colour.
		if(obj.GetComponent<obj_player>())
		{
			eff = GSF.createEffect ("hero_death", obj.transform.position.x, obj.transform.position.y);
		}
		else
		{
			eff = GSF.createEffect ("unit_death", obj.transform.position.x, obj.transform.position.y);
		}
		EffectScaleAndColor (obj, eff);
	}

	private void EffectScaleAndColor(GameObject obj, GameObject this_effect)
	{
		if(obj == null || this_effect == null)
		{
			return;
		}
		Vector3 objScale = obj.transform.localScale;
		AnimationController animContr = obj.GetComponent<AnimationController>();
		// The effect's scale is the unit's scale times its sprite child's scale. For example a
		// unit of 2 with a sprite of 0.5 gives 1.
		if(animContr && animContr.mySprite != null)
		{
			Vector3 spriteMultiplier = animContr.mySprite.transform.localScale;
			objScale = new Vector3(objScale.x * spriteMultiplier.x, objScale.y * spriteMultiplier.y, objScale.z * spriteMultiplier.z);
		}
		this_effect.transform.localScale = objScale;
		EffectsColor(obj, this_effect);
	}
	
	/// <summary>
	/// Only units with obj_unit tint the effect, using their death_color while keeping the effect's
	/// alpha.
	/// </summary>
	private void EffectsColor(GameObject obj, GameObject this_effect)
	{
		obj_unit unitScript = obj.GetComponent<obj_unit>();
		if(unitScript)
		{
			//-- color adjustment
			GSF.ChangeColorKeepAlpha(this_effect.GetComponent<SpriteRenderer>(), unitScript.death_color);
		}
	}

	/// <summary>
	/// Plays the level-up sound and spawns the effect at the object, tinted like a death effect.
	/// </summary>
	public void CreateLevelUpEffect(GameObject obj)
	{
		GC_audio.PlaySound(22);
		GameObject eff = GSF.createEffect ("level_up", obj.transform.position.x, obj.transform.position.y);
		EffectsColor(obj, eff);
	}
	
	//--- change tile data
	private void destrDeadChangeTileData(GameObject obj)
	{
		//- destr access
		Point temp = get_tile_pos (new Vector2(obj.transform.position.x, obj.transform.position.y));
		// The tile comes from the destructible's world position in the current room; without a
		// valid current room nothing changes.
		int tempArr = get_current_arr_pos ();
		if(tempArr < 0)
		{
			return;
		}
		if(temp.y < 0 || temp.y >= tiles_height)
		{
			return;
		}
		if(temp.x < 0 || temp.x >= tiles_width)
		{
			return;
		}
		// Tile index is row * 17 + column. For example tile (5,3) is index 56.
		int tempPos = tiles_width * temp.y + temp.x;
		if(tempPos < 0 || tempPos >= map_tiles[tempArr].Length)
		{
			return;
		}
		//-> tile = 0 (walkable) | 1 (abyss) | 2 (destr) | 3 (enemy)
		//		-- if else necessary because of enemies on destrs - save old tile data!
		if(map_tiles[tempArr][tempPos] >= 20 && map_tiles[tempArr][tempPos] < 30)
		{
			// Only the destructible layer is removed, restoring whatever lay under it. For example
			// 21 becomes 1 and 20 becomes 0.
			map_tiles[tempArr][tempPos] -= 20;
		}
	}
	
	///
	/// shots und effects
	///
	
	public void addEffect (GameObject e)
	{
		this.effects.Add (e);
	}
	
	/// <summary>
	/// Picks each abyss sprite variant from its vertical neighbours in the same room and recolours
	/// it; horizontal neighbours play no part.
	/// </summary>
	private void abysses_set_sprite_for_room_parent(GameObject this_parent, int arr_pos) //for one room
	{
		if(abysses.Count <= 0)
		{
			return;
		}
		//-------- for each abyss in this room
		foreach(Transform child in this_parent.transform)
		{
			// The inner loop compares every abyss with every other in the room, so the cost grows
			// with the square of the abyss count.
			GameObject new_obj_in_room = child.gameObject;
			if(!abysses.Contains(new_obj_in_room))
			{
				continue;
			}
			bool top_nb = false;
			bool bot_nb = false;
			//---- is on top or on bottom
			foreach(Transform child_a in this_parent.transform)
			{
				GameObject new_2nd_obj_in_room = child_a.gameObject;
				if(!abysses.Contains(new_2nd_obj_in_room))
				{
					continue;
				}

				// Neighbours must share x within 0.1 and lie one unit above or below. The search
				// stops once both are found.
				if(!float_eq(new_obj_in_room.transform.position.x, new_2nd_obj_in_room.transform.position.x))
				{
					continue;
				}
				if(float_eq(new_obj_in_room.transform.position.y-1, new_2nd_obj_in_room.transform.position.y))
				{
					bot_nb = true;
				}
				else if(float_eq(new_obj_in_room.transform.position.y+1, new_2nd_obj_in_room.transform.position.y))
				{
					top_nb = true;
				}

				if(top_nb && bot_nb)
				{
					//- both nbs found, skip current loop
					break;
				}
			}

			// Variant 3 has neighbours above and below, 2 only above, 1 only below and 0 none.
			if (top_nb && bot_nb) 
			{	
				//nbs above and below
				new_obj_in_room.GetComponent<tiles_abyss>().abyss_set_tile(3);
			}
			else if (top_nb) 
			{	
				//nb above
				new_obj_in_room.GetComponent<tiles_abyss>().abyss_set_tile(2);
			}
			else if (bot_nb) 
			{	//nb below
				new_obj_in_room.GetComponent<tiles_abyss>().abyss_set_tile(1);
			}
			else 
			{	//no nb
				new_obj_in_room.GetComponent<tiles_abyss>().abyss_set_tile(0);
			}
			//-- custom color for bossrooms
			if(map[arr_pos] == 3 || map[arr_pos] == 13)
			{
				// This runs before room_ini_this adds 10, so a boss room is still 3 here and its
				// abysses get the boss floor colour.
				new_obj_in_room.GetComponent<SpriteRenderer>().color = color_bossroom_floor;
			}
			else
			{
				new_obj_in_room.GetComponent<SpriteRenderer>().color = bg_color;
			}
		}
	}
	
	///
	///	color stuff -> color sets
	///
	
	public Color get_color(string color_name, int v_white_fac = 0)
	{
		// Returns a named colour at shade 0 to 3; out-of-range shades are clamped. The HP colours
		// ignore the shade, and unknown names give grey.
		int white_fac = v_white_fac;
		if(white_fac < 0)
		{
			white_fac = 0;
		}
		else if(white_fac > 3)
		{
			white_fac = 3;
		}
		// Matching is exact and case-sensitive, so "Ocean" falls through to grey.
		if(color_name == "ocean")
		{
			return ocean[white_fac];
		}
		else if(color_name == "blue")
		{
			return blue[white_fac];
		}
		else if(color_name == "lilac")
		{
			return lilac[white_fac];
		}
		else if(color_name == "pink")
		{
			return pink[white_fac];
		}
		else if(color_name == "wine")
		{
			return wine[white_fac];
		}
		else if(color_name == "orange")
		{
			return orange[white_fac];
		}
		else if(color_name == "brown")
		{
			return brown[white_fac];
		}
		else if(color_name == "yellow")
		{
			return yellow[white_fac];
		}
		else if(color_name == "grass")
		{
			return grass[white_fac];
		}
		else if(color_name == "forest")
		{
			return forest[white_fac];
		}
		else if(color_name == "poison")
		{
			return poison[white_fac];
		}
		else if(color_name == "cyan")
		{
			return cyan[white_fac];
		}
		else if(color_name == "ally_HP")
		{
			return ally_HP;
		}
		else if(color_name == "enemy_HP")
		{
			return enemy_HP;
		}
		return grey[white_fac];
	}
	
	/// <summary>
	/// Advances the colour seed by one and recolours the stage.
	/// </summary>
	private void next_color()
	{
		colorset++;
		ColorsRandom(colorset);
	}
	
	private void ColorsRandom(float num)
	{
		//--- choose hue/hue indikator
		float hue_offset = (120 + (num*81.5f) ) % 360; // choose hue
		// Wall hue is (120 + num * 81.5) mod 360, at saturation 0.6 and brightness 1. For example
		// num 5 gives 167.5 degrees.
		float sat;
		float bri;
		//--- choose saturation
		sat = 0.6f; //start
		//-- choose brightness
		bri = 1f; //start
		
		// HSBColor takes hue as a fraction, so degrees are divided by 360.
		HSBColor hsb = new HSBColor(hue_offset/360, sat, bri, 1);
		wall_color = HSBColor.ToColor(hsb);

		// The whole part of num modulo 12 picks one of six background styles. Values 6 to 11
		// repeat 0 to 5 with an extra change below.
		int switcher = ((int) num) % 12;
		//-- background color
		if(switcher == 0 || switcher == 6) 
		{
			// Each style shifts the wall hue and sets a low saturation and brightness. For example
			// with num 5 (switcher 5), 167.5 + 40 gives 207.5 degrees at 0.24 and 0.6.
			hue_offset = (hue_offset + 260) % 360;	
			sat = 0.42f;	
			bri = 1f;
		}
		else if(switcher == 1 || switcher == 7) 
		{
			hue_offset = (hue_offset + 20) % 360;
			sat = 0.3f;
			bri = 0.8f;
		}
		else if(switcher == 2 || switcher == 8) 
		{
			hue_offset = (hue_offset + 180) % 360;
			sat = 0.3f;
			bri = 1f;
		}
		else if(switcher == 3 || switcher == 9) 
		{
			hue_offset = (hue_offset + 340) % 360;	
			sat = 0.18f;	
			bri = 0.7f;
		}
		else if(switcher == 4 || switcher == 10) 
		{
			hue_offset = (hue_offset + 90) % 360;
			sat = 0.36f;
			bri = 1f;
		}
		//switcher == 5 || switcher == 11 
		else
		{
			hue_offset = (hue_offset + 40) % 360;
			sat = 0.24f;
			bri = 0.6f;
		}
		//--- set bg_color accordingly
		if(switcher >= 6) 
		{
			// The second half of the cycle moves hue by 7 degrees more and scales saturation and
			// brightness by 0.8, so switcher 6 differs from switcher 0.
			hue_offset = (hue_offset + 7) % 360;
			sat *= 0.8f;
			bri *= 0.8f;
		}
		hsb = new HSBColor(hue_offset/360, sat, bri, 1);
		bg_color = HSBColor.ToColor(hsb);
		//
		light_color = new Color (1f, 1f, 1f, 1f);
		// Random colour sets always use a white directional light at range 50 and intensity 0.3.
		lightRange = 50f;
		lightIntensity = 0.3f;
		lightType = LightType.Directional;
		ColorsApply();
	}
	
	/// <summary>
	/// Uses the current dungeon's colour set and light settings; it is the dungeon counterpart of
	/// ColorsRandom.
	/// </summary>
	private void ColorsDungeon()
	{
		Color[] colorSet = GC_version.GetColorset();
		// With fewer than three colours nothing changes, not even the light, and the previous
		// colours stay.
		if(colorSet.Length < 3)
		{
			return;
		}
		// Index 0 is the background, 1 the walls and 2 the light.
		bg_color = colorSet[0];
		wall_color = colorSet[1];
		light_color = colorSet[2];
		lightRange = GC_version.d[atDungeon].lightRange;
		lightIntensity = GC_version.d[atDungeon].lightIntensity;
		lightType = LightType.Point;
		ColorsApply();
	}

	/// <summary>
	/// Pushes the current colours and tileset to every wall, both floors, every abyss and the
	/// light. It ends with custom_room_colors so boss and treasure tints override the general wall
	/// colour.
	/// </summary>
	private void ColorsApply()
	{
		//-- apply tileset to everything
		GetComponent<Tileset>().UpdateTileset();
		//-- colorize walls
		foreach(GameObject wall in walls)
		{
			// Wall sprites are replaced first and then tinted, so every wall in every room
			// matches.
			TilesetApplyWall(wall);
			wall.GetComponent<SpriteRenderer>().color = wall_color;
		}
		// Floors get the tileset floor sprite and then the background colour.
		TilesetApplyFloors();
		//-- set floor colors
		floor_last.GetComponent<SpriteRenderer>().color = bg_color;
		floor_current.GetComponent<SpriteRenderer>().color = bg_color;
		//-- set abyss colors
		foreach(GameObject abyss in abysses)
		{
			abyss.GetComponent<SpriteRenderer>().color = bg_color;
		}
		//-- set player light colors
		lightCompo.type = lightType;
		// Loop later modulates the light's range around lightRange. This sets the starting value
		// until the next tick.
		lightCompo.range = lightRange;
		lightCompo.color = light_color;
		lightCompo.intensity = lightIntensity;
		//
		custom_room_colors();
	}

	//-- put a tileset on the walls
	private void TilesetApplyWall(GameObject obj)
	{
		// Without at least four sprites the walls keep their current sprites.
		if(tilesetSprites == null)
		{
			return;
		}
		if(tilesetSprites.Length < 4)
		{
			return;
		}

		// Sprites are chosen by object name: plain top and bottom walls, top and bottom door
		// walls, and side walls. Any other name, including side door walls, gets sprite 3.
		if(obj.name == "walls_bottom" || obj.name == "walls_top")
		{
			obj.GetComponent<SpriteRenderer>().sprite = tilesetSprites[0];
		}
		else if(obj.name == "walls_bottom_door" || obj.name == "walls_top_door")
		{
			obj.GetComponent<SpriteRenderer>().sprite = tilesetSprites[1];
		}
		else if(obj.name == "walls_left" || obj.name == "walls_right")
		{
			obj.GetComponent<SpriteRenderer>().sprite = tilesetSprites[2];
		}
		else
		{
			obj.GetComponent<SpriteRenderer>().sprite = tilesetSprites[3];
		}
	}
	//-- apply floor tilesets (the others show up with abyss generation and use their own only shifting bg)
	private void TilesetApplyFloors()
	{
		// Both floor objects share sprite 4. Abyss floors take their sprite from tiles_abyss
		// instead.
		if(tilesetSprites == null)
		{
			return;
		}
		if(tilesetSprites.Length < 5)
		{
			return;
		}
		floor_last.GetComponent<SpriteRenderer>().sprite = tilesetSprites[4];
		floor_current.GetComponent<SpriteRenderer>().sprite = tilesetSprites[4];
	}

	//-- custom colors on rooms, so far just for boss and treasure rooms
	private void custom_room_colors()
	{
		//-- bossroom walls & floor
		for(int y = map_height-1; y >= 0; y--)
		{
			// Scans every cell and recolours the walls of treasure rooms yellow and of boss rooms
			// dark red. Boss abysses also take the boss floor colour. Both built (+10) and unbuilt
			// codes match.
			for(int x = 0; x < map_width; x++)
			{
				int position = map_xy_to_arr(x, y);
				if(position < 0 || position >= map.Length)
				{
					continue;
				}
				//- get roomtype and colorize
				if(map[position] == 4 || map[position] == 14)
				{
					// Treasure rooms only recolour walls; their abysses keep the background
					// colour.
					Color treasureColor = new Color(1f, 1f, 0f, 1f);
					GameObject checkRoom = room_parents[position];
					foreach(Transform child in checkRoom.transform)
					{
						GameObject checkObj = child.gameObject;
						if(checkObj.tag == "wall")
						{
							checkObj.GetComponent<SpriteRenderer>().color = treasureColor;
						}
					}
				}
				if(map[position] == 3 || map[position] == 13)
				{
					Color checkColor = new Color(0.5f, 0f, 0f, 1f);
					GameObject checkRoom = room_parents[position];
					foreach(Transform child in checkRoom.transform)
					{
						GameObject checkObj = child.gameObject;
						if(checkObj.tag == "wall")
						{
							checkObj.GetComponent<SpriteRenderer>().color = checkColor;
						}
						if(checkObj.tag == "abyss")
						{
							//- bossroom floor color
							checkObj.GetComponent<SpriteRenderer>().color = color_bossroom_floor;
						}
					}
				}
			}
		}
	}
	
	////
	//// create level maps
	////
	//--- clear room
	private void room_clear()
	{
		// Opening doors comes first, so players can leave even when the boss flow starts next.
		room_open_here();
		bool bossroomClear = false;
		// The current room's minimap cell turns fully bright. A boss room also starts the boss
		// reward and the delayed portal.
		int arr_pos = map_xy_to_arr ((int) at_room.x, (int)at_room.y);
		if (arr_pos >= 0 && arr_pos < map.Length) 
		{
			minimap_room[arr_pos].GetComponent<SpriteRenderer>().color = minimap_color_clear;

			if(map[arr_pos] == 3 || map[arr_pos] == 13)
			{
				bossroomClear = true;
				// On the last stage the boss reward is the giant chest and the portal is the end
				// portal.
				bool isEndboss = GC_version.IsLastStage();
				bossRoomClear(isEndboss);
				//-- gamechange: continue with next in freeze frame
				StartCoroutine("OpenPortal");
			}
		}
		//-- heal player after clear
		foreach(GameObject player_unit in players)
		{
			// Every object in players with obj_player earns experience, boss experience after a
			// boss room and room experience otherwise.
			obj_player script = player_unit.GetComponent<obj_player> ();
			if (!script) 
			{
				continue;
			}
			if(bossroomClear)
			{
				script.playerAddBossExp();
			}
			else
			{
				script.playerAddRoomExp();
			}
			//- check lifeback
			obj_unit unit_script = player_unit.GetComponent<obj_unit>();
			if(script.statLAK > 0f && unit_script)
			{
				// Life back is statLAK raised by statLAK_perc percent. For example 20 with 50 %
				// gives 30.
				float thisLak = script.statLAK * (100f + script.statLAK_perc) / 100f;
				//-- LAK cap at maxHP share
				if(thisLak > unit_script.max_HP * GSF.maxHealPerRoomPerc)
				{
					// The heal is capped at a share of max HP. With max HP 200 and a share of 0.1,
					// the cap is 20.
					thisLak = unit_script.max_HP * GSF.maxHealPerRoomPerc;
				}
				unit_script.unit_heal(thisLak);
			}
		}
		//-- safe after room change
		for(int i = 0; i < player_active.Length; i++)
		{
			// Seats in game are saved after every cleared room.
			if(IsPlayerIngame(i))
			{
				SavePlayer(i);
			}
		}
	}
	
	/// <summary>
	/// Spawns the portal three seconds after a boss clear, at the boss room's centre tile (8,3).
	/// </summary>
	private IEnumerator OpenPortal()
	{
		// Position, prefab and room are read before the wait, so the portal lands in the boss room
		// even if the current room changes meanwhile.
		Vector2 bottom_left_corner = get_bottom_left_corner();
		string portalPrefab = "Powerup/pu_portal";
		bool isEndboss = GC_version.IsLastStage();
		if(isEndboss)
		{
			portalPrefab = "Powerup/pu_portal_end";
		}
		GameObject thisRoom_obj = room_obj;//keep old data for freeze frame
		yield return new WaitForSeconds(3f);
		// The portal is tracked as a powerup, so stage_reset_all removes it with the stage.
		GameObject pow_up = GSF.createObj(thisRoom_obj, portalPrefab, bottom_left_corner.x + 8f, bottom_left_corner.y + 3f);
		powerups.Add (pow_up);
	}

	//--- open all doors in a room
	private void room_open_doors(float x, float y)
	{
		// Grid coordinates are truncated to ints; positions outside the map do nothing.
		int arr_pos = map_xy_to_arr ((int) x, (int) y);
		if(arr_pos < 0 || arr_pos >= map.Length)
		{
			return;
		}
		// Only the room's direct children tagged "room_changer" count as doors, and each one is
		// told to open.
		GameObject all_walls = room_parents[arr_pos];
		
		foreach(Transform child in all_walls.transform)
		{
			GameObject door = child.gameObject;
			if(door.tag != "room_changer")
			{
				continue;
			}
			door.GetComponent<door>().open_door();
		}
		
		// Start and treasure rooms (2, 4, 12, 14) also turn their minimap cell bright, since they
		// have nothing to clear.
		if(map[arr_pos] == 2 || map[arr_pos] == 12 || map[arr_pos] == 4 || map[arr_pos] == 14)
		{
			minimap_room[arr_pos].GetComponent<SpriteRenderer>().color = minimap_color_clear;
		}
	}
	
	/// <summary>
	/// Opens the doors of the room at at_room, the current room.
	/// </summary>
	public void room_open_here()
	{
		room_open_doors (at_room.x, at_room.y);
	}

	//--- change rooms
	public void room_player_enters_changer(GameObject changer)
	{
		// Only door objects with a door component cause a change, and only one at a time.
		if(!room_change_allowed)
		{
			return;
		}
		if(changer.GetComponent<door>() == null)
		{
			return;
		}
		room_change_allowed = false;
		
		// move_to 0 goes right and 2 left. 1 goes to y - 1 and any other value to y + 1. The entry
		// tile is across the new room from the door used.
		int move_to = changer.GetComponent<door>().move_to;
		float target_x = at_room.x;
		float target_y = at_room.y;
		Vector2 target_player_pos;
		
		// Entry positions are local to the room origin. (1,4) is the first interior column on the
		// centre row, (9,7) the top interior row and (9,1) the bottom row.
		if(move_to == 0)
		{
			target_x++;
			target_player_pos = new Vector2(1, 4);
		}
		else if(move_to == 2)
		{
			target_x--;
			target_player_pos = new Vector2(17, 4);
		}
		else if(move_to == 1)
		{
			target_y--;
			target_player_pos = new Vector2(9, 7);
		}
		else
		{
			target_y++;
			target_player_pos = new Vector2(9, 1);
		}
		
		// change_room runs synchronously, so the guard is released as soon as it returns.
		change_room(target_x, target_y, target_player_pos);
		
		room_change_allowed = true;
	}
	
	/// <summary>
	/// Moves the current room to (x, y). A negative player_pos marks the first placement of a
	/// stage: no freeze frame or old room, the camera snaps into place, and players are not moved.
	/// </summary>
	private void change_room(float x, float y, Vector2 player_pos)
	{
		//-- get old room for deactivation
		if(player_pos.x >= 0 && player_pos.y >= 0)
		{
			// The old room stays active during the freeze frame and is switched off by Update once
			// old_room_deac_timer runs out.
			int arr_pos = map_xy_to_arr ((int) at_room.x, (int) at_room.y);
			if (arr_pos >= 0 && arr_pos < map.Length) 
			{	
				old_room = room_parents[arr_pos];
				//-- freeze frame
				pause_timer = pause_max;
				old_room_deac_timer = old_room_deac_max;
			}
			// The second floor moves under the old room's centre, so both rooms show a floor while
			// the camera pans.
			Vector2 new_last_floor_pos = new Vector2(Mathf.Floor((at_room.x + 0.5f)*room_width), Mathf.Floor((at_room.y + 0.5f)*room_height));
			floor_last.transform.position = new Vector3(new_last_floor_pos.x, new_last_floor_pos.y, floor_last.transform.position.z);
		}
		//-- set new room for activation
		at_room = new Vector2 (x,y);
		// Camera targets are cam_at_start shifted by whole rooms. For example room (4,3) is 76
		// right and 27 up of the start view.
		cam_next_pos = new Vector3 (cam_at_start.x + x * room_width, cam_at_start.y + y * room_height, transform.position.z);
		// The minimap marker adds the same room offset as the camera so it keeps its place on
		// screen, plus the cell offset for the new room.
		minimap_next_pos = new Vector3 (-0.231f + x * 0.3791f + x * room_width, 8.7f + y * 0.2167f + y * room_height, Minimap_at_room.transform.position.z);
		// First placement snaps both instead of lerping.
		if(player_pos.x<0)
		{
			transform.position = cam_next_pos;
			Minimap_at_room.transform.position = minimap_next_pos;
		}
		// The current floor is centred on the new room. For example room (4,3) puts it at (85,
		// 31).
		Vector2 new_current_floor_pos = new Vector2(Mathf.Floor((x + 0.5f)*room_width), Mathf.Floor((y + 0.5f)*room_height));
		floor_current.transform.position = new Vector3(new_current_floor_pos.x, new_current_floor_pos.y, floor_current.transform.position.z);
		//--- Set the neighbours to visible minimap
		room_ini_nbs((int) x, (int) y);
		//--- activate new room
		int new_arr_pos = map_xy_to_arr ((int) x, (int) y);
		// Neighbours are built before this check, so their minimap cells and contents exist before
		// the player can reach them.
		if(new_arr_pos < 0 || new_arr_pos >= map.Length)
		{
			return;
		}
		//- change to battle music for bossroom
		if (map[new_arr_pos] == 3 || map[new_arr_pos] == 13) 
		{
			// Entering a boss room switches to the boss music.
			GC_audio.PlayBoss();
		}
		//--
		room_obj = room_parents[new_arr_pos];
		// The room may already be active from its own build; it is now the room whose children
		// count as enemies and targets.
		room_obj.SetActive(true);
		// Start and treasure rooms open at once and show as cleared, since they hold no enemies to
		// defeat.
		if(map[new_arr_pos] == 2 || map[new_arr_pos] == 12 || map[new_arr_pos] == 4 || map[new_arr_pos] == 14)
		{
			room_open_here();
			minimap_room[new_arr_pos].GetComponent<SpriteRenderer>().color = minimap_color_clear;
		}		
		//-- clear out shots from last location
		if(shots.Count > 0)
		{
			// Shots are killed from the end of the list because kill removes them from it.
			for(int l = (shots.Count - 1); l >= 0; l--)
			{
				kill(shots[l]);
			}
		}
		//-- update all players position outside active room
		if(player_pos.x >= 0 && player_pos.y >= 0)
		{
			// Players go to the entry tile. With one counted player every object in players is
			// placed exactly there; otherwise each seat in game is moved 0.25 diagonally by seat
			// number so heroes do not overlap.
			Vector3 new_player_pos = new Vector3(player_pos.x + at_room.x * room_width, player_pos.y + at_room.y * room_height, -1f);
			// CountPlayers counts only active heroes in game, so two joined seats with one dead
			// hero still place that hero exactly on the tile.
			int playerCounter = CountPlayers();
			//-- 1 player - exact on center
			if(playerCounter == 1)
			{
				foreach(GameObject player_unit in players)
				{
					player_unit.transform.position = new_player_pos;
				}
			}
			//-- more than 1 player
			else
			{
				//-- offset around center
				float offset = 0.25f;
				foreach(GameObject player_unit in players)
				{
					// Seats outside 0 to 3 or not in game are skipped, so dead heroes stay where
					// they are.
					int player_id = player_unit.GetComponent<obj_player>().PLAYER_number;
					if(player_id < 0 || player_id >= player_active.Length)
					{
						continue;
					}
					if(!IsPlayerIngame(player_id))
					{
						continue;
					}
					// Seat 0 goes up-right, 1 down-right, 2 up-left and seat 3 down-left of the
					// entry tile.
					Vector3 coopStart = new Vector3(new_player_pos.x, new_player_pos.y, -1f);
					if(player_id == 0)
					{
						coopStart.x += offset;
						coopStart.y += offset;
					}
					else if(player_id == 1)
					{
						coopStart.x += offset;
						coopStart.y -= offset;
					}
					else if(player_id == 2)
					{
						coopStart.x -= offset;
						coopStart.y += offset;
					}
					else
					{
						coopStart.x -= offset;
						coopStart.y -= offset;
					}
					player_unit.transform.position = coopStart;
				}
			}
		}
		//--- tell AI new positions
		AI_ini_room();
	}
	
	/// <summary>
	/// Builds every existing neighbour of room (x, y) in the order right, down, left, up;
	/// room_ini_this skips rooms already built.
	/// </summary>
	private void room_ini_nbs(int x, int y)
	{
		// Index 1 means y - 1 and index 3 means y + 1, matching map_nbs_of_room.
		bool [] bool_rooms = map_nbs_of_room(x, y);//true for each nb
		for(int i = 0; i <= 3; i++)
		{
			if(!bool_rooms[i])//no nb
			{
				continue;
			}
			int n_x = x;
			int n_y = y;
			if(i == 0)
			{
				n_x++;
			}
			else if(i == 1)
			{
				n_y--;
			}
			else if(i == 2)
			{
				n_x--;
			}
			else
			{
				n_y++;
			}
			room_ini_this(n_x, n_y);
		}
	}
	
	/// <summary>
	/// Lays out one room's tile array and spawns its objects, then adds 10 to its map code so it is
	/// never built twice.
	/// </summary>
	private void room_ini_this(int x, int y)
	{
		// Cells off the grid, empty cells and cells already built (code 10 or more) are skipped.
		if(x < 0 || y < 0 || x >= map_width || y >= map_height)
		{
			return;
		}
		int arr_pos = map_xy_to_arr(x, y);
		if(arr_pos < 0 || arr_pos >= map.Length)
		{
			return;
		}
		//- no room available
		if(map[arr_pos] == 0) 
		{	
			return;
		}
		//- already initilialized
		if (map[arr_pos] >= 10) 
		{	
			return;
		}
		//- ini of minimap
		minimap_room[arr_pos].SetActive(true);
		// Building a room also reveals its minimap cell in the not-cleared grey.
		minimap_room[arr_pos].GetComponent<SpriteRenderer>().color = minimap_color_ini;
		//- place room
		int [] tiles = map_tiles [arr_pos];
		//- set walls/places where player can't walk
		if(modePVP)
		{
			//- 50% chance to set 2 rows of walls/obstacles
			int pvpRand = UnityEngine.Random.Range(1, 101);
			// PVP rooms either reserve lanes on the bottom and top rows (half of the draws) or on
			// one random row from 2 to 4.
			if(pvpRand <= 50)
			{
				int row = 0;
				for(int i=0; i<tiles_width; i++)
				{
					tiles[(row * tiles_width) + i] = 1;
				}
				row = 6;
				for(int i=0; i<tiles_width; i++)
				{
					tiles[(row * tiles_width) + i] = 1;
				}
			}
			//- else only one row, randomized in the middle
			else
			{
				// The int Range excludes its maximum, so the row is 2, 3 or 4.
				int row = UnityEngine.Random.Range (2, 5);
				for(int i=0; i<tiles_width; i++)
				{
					tiles[(row * tiles_width) + i] = 1;
				}
			}
			//- each from left and right
			int column = 0;
			// Both outer columns are always lanes in PVP.
			for(int i=0; i<tiles_height; i++)
			{
				tiles[(i * tiles_width) + column] = 1;
			}
			column = 16;
			for(int i=0; i<tiles_height; i++)
			{
				tiles[(i * tiles_width) + column] = 1;
			}
			//- abysses left and right & center
			for(int y_loop = 0; y_loop <= 6; y_loop ++)
			{
				// PVP reserves the four corner blocks (rows 0–1 and 5–6, columns 0–1 and 15–16) as
				// value 2. 16 tiles stay free of any object.
				if(y_loop >= 2 && y_loop <= 4)
				{
					continue;
				}
				for(int x_loop = 0; x_loop <= 16; x_loop ++)
				{
					if(x_loop >= 2 && x_loop <= 14)
					{
						continue;
					}
					tiles [y_loop * tiles_width + x_loop] = 2;
				}
			}
		}
		else
		{
			//--- set walls/obstacles
			//- left or right
			int row = UnityEngine.Random.Range (1, 6);
			// One random row from 1 to 5 and one column from 6 to 10 become lanes, so abysses
			// cannot cover a cross through the room.
			for(int i = 0; i < tiles_width; i++)
			{
				tiles[(row * tiles_width) + i] = 1;
			}
			//- up or down
			int column = UnityEngine.Random.Range (6, 11);
			// Lane tiles hold 1, so abysses skip them but destructibles and enemies can still use
			// them.
			for(int i = 0; i < tiles_height; i++)
			{
				tiles[(i * tiles_width) + column] = 1;
			}
			//- nbs-only-walls: bossroom & treasureroom & arena
			bool [] nbs = map_nbs_of_room(x, y);
			// Start, boss and treasure rooms keep a free 5×3 centre block: columns 6 to 10, rows 2
			// to 4.
			if(map[arr_pos] == 2 || map[arr_pos] == 3 || map[arr_pos] == 4)
			{
				for(int y_loop = 2; y_loop <= 4; y_loop ++)
				{
					for(int x_loop = 6; x_loop <= 10; x_loop ++)
					{
						tiles [y_loop * tiles_width + x_loop] = 2;
					}
				}
			}
			// Each neighbour reserves the tiles in front of its door: top rows 5–6 and bottom rows
			// 0–1 at columns 7–9, right and left columns 15–16 and 0–1 at rows 2–4.
			if(nbs[3])//room above
			{
				for(int y_loop = 5; y_loop <= 6; y_loop ++)
				{
					for(int x_loop = 7; x_loop <= 9; x_loop ++)
					{
						tiles [y_loop * tiles_width + x_loop] = 2;
					}
				}
			}
			if(nbs[1])//room below
			{
				for(int y_loop = 0; y_loop <= 1; y_loop ++)
				{
					for(int x_loop = 7; x_loop <= 9; x_loop ++)
					{
						tiles [y_loop * tiles_width + x_loop] = 2;
					}
				}
			}
			if(nbs[0])// room right
			{
				for(int y_loop = 2; y_loop <= 4; y_loop ++)
				{
					for(int x_loop = 15; x_loop <= 16; x_loop ++)
					{
						tiles [y_loop * tiles_width + x_loop] = 2;
					}
				}
			}
			if(nbs[2])//room on left
			{
				for(int y_loop = 2; y_loop <= 4; y_loop ++)
				{
					for(int x_loop = 0; x_loop <= 1; x_loop ++)
					{
						tiles [y_loop * tiles_width + x_loop] = 2;
					}
				}
			}
		}

		//- abysses
		int dead_abyss = 0;
		// Abysses appear only in normal, boss, PVP and statue rooms. Pockets walled off by abysses
		// are filled in by tiles_check_dead_abyss, and three more passes run when more than one
		// pocket was found.
		if(map[arr_pos] == 1 || map[arr_pos] == 3 || map[arr_pos] == 5 || map[arr_pos] == 6)
		{
			tiles_set_abyss(ref tiles, map[arr_pos]);
			tiles_check_dead_abyss(ref tiles, map[arr_pos], ref dead_abyss);
			//- repeat for dead remaining ones
			if(dead_abyss > 1)
			{
				// Filling pockets can create new enclosed tiles, which is why the check repeats;
				// each pass adds its count to dead_abyss.
				tiles_check_dead_abyss(ref tiles, map[arr_pos], ref dead_abyss);
				tiles_check_dead_abyss(ref tiles, map[arr_pos], ref dead_abyss);
				tiles_check_dead_abyss(ref tiles, map[arr_pos], ref dead_abyss);
			}
		}
		//- destrs
		tiles_set_destr(ref tiles, map[arr_pos], dead_abyss);
		//- enemies
		if(map[arr_pos] == 1 || map[arr_pos] == 6)
		{
			// Enemies are placed only in normal and statue rooms, after destructibles, on tiles
			// that are still free.
			tiles_set_enemy(ref tiles, map[arr_pos]);
		}
		//- create destrs/abysses/enemies and parent objects
		tiles_create_objects(ref tiles, x, y, arr_pos, map [arr_pos]);

		//- inactivate current room 
		map[arr_pos] += 10;
	}
	
	/// <summary>
	/// Turns a room's tile array into objects under its room parent, walking the tiles in random
	/// order. It adds the treasure or boss extras and then picks abyss sprites.
	/// </summary>
	private void tiles_create_objects(ref int[] tiles, int x, int y, int arr_pos, int room_type)
	{
		//- parent
		GameObject this_parent = room_parents[arr_pos];
		//-- to bottom left corner
		Vector2 bottom_left_corner = new Vector2(x * room_width + 1, y * room_height + 1);
		//- enemy types
		string[] enemyTypes = GC_version.GetEnemyList(0);
		//- player count for enemy counts
		int playerCount = CountPlayers();
		//--- pre-initializise for compatibility with abysses and such
		int position = 0;
		//
		int[] torchesMax = new int[1] {UnityEngine.Random.Range(0, 4)};
		// Normal rooms allow 0 to 3 torches; boss rooms always allow 5. The one-element array lets
		// tiles_create_destr decrease the shared count.
		if(room_type == 3 || room_type == 13)//bossroom
		{
			//bossroom always has all torches
			torchesMax = new int[1] {5};
		}
		// Statue rooms mark that one statue is still due; tiles_create_destr clears the mark after
		// placing it.
		bool[] setStatue = new bool[1] {false};
		if(room_type == 6 || room_type == 16)
		{
			setStatue = new bool[1] {true};
		}
		//- create temp array for item randomization 
		Point [] randomizeArea = new Point[(tiles_width)*(tiles_height)];
		// A list of all 119 tile coordinates is shuffled, so torches and the statue, used up by
		// the first destructibles created, land on random tiles.
		for(int height = 0; height < tiles_height; height++)
		{
			for(int width = 0; width < tiles_width; width++)
			{
				randomizeArea[width + (height * tiles_width)] = new Point (width, height);
			}
		}
			
		//- randomize
		GSF.ShuffleArray(randomizeArea);
		//- create
		foreach(Point loc in randomizeArea)
		{
			// Tile coordinates are added to the room's bottom-left interior corner to get world
			// positions.
			float y_pos = loc.y;
			float x_pos = loc.x;
			
			// Only the tens digit decides what spawns. For example 21 is a destructible on a lane
			// and 30 an enemy on a free tile.
			position = loc.x + loc.y * tiles_width; // position in the current room
			if(position >= tiles.Length)
			{
				continue;
			}

			//- abysses
			if(tiles[position] / 10 == 1) 
			{
				// Abyss objects are tracked so colour and tileset changes and the sprite pass can
				// reach them.
				GameObject new_abyss = GSF.createObj(this_parent, "Room/abyss", bottom_left_corner.x + x_pos, bottom_left_corner.y + y_pos);
				abysses.Add(new_abyss);
			}
			
			//- destrs
			if(tiles[position] / 10 == 2) 
			{
				tiles_create_destr(this_parent, bottom_left_corner.x + x_pos, bottom_left_corner.y + y_pos, room_type, torchesMax, setStatue);
			}
			
			//- enemies
			if(tiles[position] / 10 == 3) 
			{
				// Enemy choice and stats come from enemy_data, which receives the player count and
				// the enemy list from GC_version.
				enemy_data.spawn_enemy(enemies, this_parent, bottom_left_corner, x_pos, y_pos, playerCount, enemyTypes);
			}
		}//enemy objects, destr objects and abysses are created
		//- create bossobjects (extra like statues et cetera)
		if(room_type == 4)
		{
			//--- create special endboss item
			GameObject endbossItemObj = GSF.createObj(this_parent, "Destrs/"+(System.Convert.ToInt32(0)).ToString ()+"_giant", bottom_left_corner.x + tiles_width/2, bottom_left_corner.y + tiles_height/2);
			// Treasure rooms get the giant chest at centre tile (8,3), with torches at columns 6
			// and 10 of row 3.
			destrs.Add(endbossItemObj);
			//--- 2x torches
			GameObject endbossItemTorch1 = GSF.createObj(this_parent, "Destrs/"+(System.Convert.ToInt32(0)).ToString ()+"_torch_0", bottom_left_corner.x + 6, bottom_left_corner.y + tiles_height/2);
			destrs.Add(endbossItemTorch1);
			GameObject endbossItemTorch2 = GSF.createObj(this_parent, "Destrs/"+(System.Convert.ToInt32(0)).ToString ()+"_torch_0", bottom_left_corner.x + 10, bottom_left_corner.y + tiles_height/2);
			destrs.Add(endbossItemTorch2);
			//- special floor
			GameObject specialFloor = GSF.createObj(fix_objs, "floor_treasure", bottom_left_corner.x + tiles_width/2, bottom_left_corner.y + tiles_height/2);
			// The special floor is parented under fix_objs, not the room, but is tracked in walls
			// so stage_reset_all removes it.
			walls.Add (specialFloor);
		}
		// Boss rooms spawn the boss at the centre tile and lay the boss floor under it.
		if(room_type == 3)
		{
			//-- boss always spawns in the middle!
			enemy_data.spawn_boss(enemies, this_parent, bottom_left_corner, tiles_width/2, tiles_height/2, playerCount);
			//--- create special boss floor
			GameObject specialFloor = GSF.createObj(fix_objs, "floor_boss", bottom_left_corner.x + tiles_width/2, bottom_left_corner.y + tiles_height/2);
			walls.Add(specialFloor);
		}
		// Abyss sprites are set only after every abyss in the room exists, since each depends on
		// its neighbours.
		abysses_set_sprite_for_room_parent (this_parent, arr_pos);
	}
	
	private void tiles_create_destr(GameObject this_parent, float x, float y, int room_type, int[] torchesMax, bool[] setStatue)
	{
		// Picks a destructible prefab for one tile. The name is "Destrs/0_", the type and the
		// number, for example "Destrs/0_low_3".
		int dChoice = UnityEngine.Random.Range(1,101);
		string dType;
		int dNum;
		//-- dungeon specific styles
		//- treasure room
		if(room_type == 4 || room_type == 14)//treasure high
		{
			// Treasure rooms use high destructible number 1.
			dType = "high";
			dNum = 1;//jewel bag always 1
		}
		//- boss room
		else if(room_type == 3 || room_type == 13)//boss high/ boss torch
		{
			// Boss rooms use up their torch count first, then high destructible number 0.
			dType = "high";
			dNum = 0;//stone slab always 0
			if(torchesMax[0] > 0)
			{
				dType = "torch";
				dNum = 0;
				torchesMax[0] = torchesMax[0] - 1;
			}
		}
		//- normal rooms with a set statue!
		else if(setStatue[0])
		{
			// A statue room's first destructible is always the statue.
			dType = "statue";
			dNum = 0;
			setStatue[0] = false;
		}
		else if(dChoice <= 7)//high; 7 percent
		{
			// Elsewhere a roll of 1 to 7 out of 100 gives a high destructible 0 or 1.
			dType = "high";
			dNum = UnityEngine.Random.Range(0, 2);
		}
		else //low or torch; 93 percent
		{
			// The remaining 93 % give a low destructible 0 to 5, unless torches are still due, in
			// which case a torch is placed.
			dType = "low";
			dNum = UnityEngine.Random.Range(0, 6);
			if(torchesMax[0] > 0)
			{
				dType = "torch";
				dNum = 0;
				torchesMax[0] = torchesMax[0] - 1;
			}
		}
		// Every destructible is tracked so kill and stage_reset_all can find it.
		GameObject new_destr = GSF.createObj(this_parent, "Destrs/"+(System.Convert.ToInt32(0)).ToString ()+"_"+dType + "_" + dNum, x, y);
		destrs.Add(new_destr);
	}
	
	private void tiles_set_enemy(ref int[] tiles, int room_type)
	{
		//- set amount of enemies
		int enemies_max;//normal
		// Enemy totals rise with the number of counted players.
		int playerCount = CountPlayers();
		// The int Range excludes its maximum: 1 player gives 2–3 enemies, 2 give 4–5, 3 give 5–6
		// and 4 give 6–7.
		if(playerCount <= 1)
		{
			enemies_max = UnityEngine.Random.Range(2, 4);//normal
		}
		else if(playerCount == 2)
		{
			enemies_max = UnityEngine.Random.Range(4, 6);
		}
		else if(playerCount == 3)
		{
			enemies_max = UnityEngine.Random.Range(5, 7);
		}
		else
		{
			enemies_max = UnityEngine.Random.Range(6, 8);
		}
		//---- set enemies all around
		int iMax = 1000; //safeguard
		// Random tiles are tried up to 1000 times, so a crowded room can end up with fewer enemies
		// than planned.
		for(int i=0; i<iMax; i++)
		{
			//- 0 = empty, 1x = abyss, 2x = destr, 3x = enemy
			//- if there is already an object continue or room is full?
			int pos = UnityEngine.Random.Range (0, tiles.Length-1 + 1);
			// Only free tiles (0) or lanes (1) take an enemy; abysses, destructibles, other
			// enemies and door areas are skipped.
			if(tiles[pos] > 1)
			{
				continue;
			}
			if(enemies_max <= 0)
			{
				break;
			}
			enemies_max--;
			// Adding 30 keeps the ones digit, so a lane tile with an enemy reads 31.
			tiles[pos] += 30;
			//-- end of procedure if max amount of enemies is reached..
			if(enemies_max <= 0)
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Decides how many destructibles a room gets from GC_version's array, or PVP's in PVP mode,
	/// and scatters them on free tiles. Pockets filled by tiles_check_dead_abyss lower the total.
	/// </summary>
	private void tiles_set_destr(ref int[] tiles, int room_type, int dead_abyss)
	{
		// The array must hold at least a base amount and three cumulative percentages; a shorter
		// array places nothing.
		int[] destrArray = GC_version.GetDestrArray();
		//- PVP destr array
		if(modePVP)
		{
			destrArray = PVP.GetDestrArray();
		}
		if(destrArray.Length < 4)
		{
			return;
		}
		int baseAmount = destrArray[0];
		int chance1Perc = destrArray[1];
		int chance2Perc = destrArray[2];
		int chance3Perc = destrArray[3];
		//dead-abyss conversion
		int convertAb = dead_abyss;//can be higher than 8
		// Up to 8 filled pockets lower the size ranges; every pocket past 8 is subtracted from the
		// final total.
		int minusAb = 0;//can be higher than zero and takes from baseamount
		if(convertAb < 0)
		{
			convertAb = 0;
		}
		if(convertAb > 8)
		{
			minusAb = convertAb - 8;
			convertAb = 8;
		}
		//- chance of # versions
		int randomizer = UnityEngine.Random.Range(1, 101);
		// The roll picks a size band by cumulative chance: 6–14, 15–23, 24–32 or 33–43, each upper
		// end lowered by convertAb. Start rooms always use the smallest band.
		int destr_amount;
		// Range is exclusive of its maximum, hence the + 1 on each upper end.
		if(randomizer <= chance1Perc || room_type == 2)
		{
			destr_amount = UnityEngine.Random.Range(6, 14-convertAb+1);
		}
		else if(randomizer <= chance2Perc)
		{
			destr_amount = UnityEngine.Random.Range(15, 23-convertAb+1);
		}
		else if(randomizer <= chance3Perc)
		{
			destr_amount = UnityEngine.Random.Range(24, 32-convertAb+1);
		}
		else
		{
			destr_amount = UnityEngine.Random.Range(33, 43-convertAb+1);
		}
		//-- increase/decrease chances dungeon based
		destr_amount += baseAmount;
		// The base amount is added and the total is capped at 43 - convertAb.
		if(destr_amount > 43-convertAb)
		{
			destr_amount = 43-convertAb;
		}
		//- special --> more
		if(room_type == 4)//treasure
		{
			// Treasure rooms ignore the bands and take 4 to 8.
			destr_amount = UnityEngine.Random.Range(4, 9);
		}
		//- special --> less
		if(room_type == 3)//boss
		{
			// Boss rooms take 6 or 7.
			destr_amount = UnityEngine.Random.Range(1, 3) + 5;
		}
		//--
		destr_amount -= minusAb;
		//--
		if(destr_amount <= 0)
		{
			// Example: dead_abyss 10 gives convertAb 8 and minusAb 2. The smallest band is then
			// Range(6, 7), so 6; with base 0 the final total is 4.
			return;
		}
		//---- set destrs all around
		int iMax = 1000; //safeguard
		// Like enemies, up to 1000 random tiles are tried, so crowded rooms may get fewer
		// destructibles.
		for(int i=0; i<iMax; i++)
		{
			//- 0 = empty, 1x = abyss, 2x = destr, 3x = enemy
			//- if there is already an object continue or room is full?
			int pos = UnityEngine.Random.Range (0, tiles.Length-1 + 1);
			if(tiles[pos] > 1)
			{
				continue;
			}
			destr_amount--;
			// Adding 20 keeps the ones digit, so a lane tile with a destructible reads 21.
			tiles[pos] += 20;
			//-- end of procedure if max amount of destrs is reached..
			if(destr_amount <= 0)
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Grows abyss clusters from random seeds: each seed takes one free tile, then spreads across
	/// neighbouring free tiles until its size is used up.
	/// </summary>
	private void tiles_set_abyss(ref int[] tiles, int room_type)
	{
		// The array holds the cluster count and the minimum and maximum cluster size; PVP uses
		// PVP's own array.
		int[] abyssArray = GC_version.GetAbyssArray();
		//- PVP abyss array
		if(modePVP)
		{
			abyssArray = PVP.GetAbyssArray();
		}
		if(abyssArray.Length < 3)
		{
			return;
		}
		int abyss_cluster = abyssArray[0];
		int abyss_size_min = abyssArray[1];
		int abyss_size_max = abyssArray[2];
		//- 1 or two clusters of abyss
		if(room_type == 3)//bossroom
		{
			// Boss rooms always get 2 or 3 clusters.
			abyss_cluster = UnityEngine.Random.Range(2, 4); //arena always 2 to 3 clusters
		}
		// Zero clusters means a room without abysses.
		if(abyss_cluster <= 0)
		{
			return;//no abyss room
		}
		//--
		int[] abyss_sizes = new int[abyss_cluster];
		// Sizes are inclusive. For example min 3 and max 5 gives clusters of 3 to 5 tiles, seed
		// included.
		for(int i=0; i<abyss_cluster; i++)
		{
			abyss_sizes[i] = UnityEngine.Random.Range (abyss_size_min, abyss_size_max + 1); // e.g. min = 3, max = 5
		}
		int[] startPositions = new int[abyss_cluster];
		//--
		int iMax = 1000; //safeguard
		// Seeds land only on tiles that are exactly 0, never on lanes or door areas. Each seed
		// uses one tile of its cluster's size.
		int cluster = 0;
		for(int i=0; i<iMax; i++)
		{
			//- 0 = empty, 1x = abyss, 2x = destr, 3x = enemy
			int pos = UnityEngine.Random.Range (0, tiles.Length-1 + 1);
			if(tiles[pos] > 0)
			{
				continue;
			}
			startPositions[cluster] = pos;
			abyss_sizes[cluster]--;
			tiles[pos] += 10;
			//
			cluster++;
			if(cluster >= abyss_cluster)
			{
				break;
			}
		}
		//---- iterate Q
		for(int i=0; i<abyss_cluster; i++)
		{
			// Each cluster gets its own queue starting with the seed's four neighbours. The column
			// test stops the left and right steps from wrapping into the next row.
			Queue<int> Q = new Queue<int>();
			//- not right row to go right
			if(startPositions[i] % tiles_width != (tiles_width-1))
			{
				Q.Enqueue (startPositions[i] + 1);
			}
			// Vertical steps may leave the array at the top or bottom row; tiles_abyss_iterate_Q
			// drops such indices.
			Q.Enqueue (startPositions[i] + tiles_width);
			//- not left row to go left
			if(startPositions[i]  % tiles_width != 0)
			{
				Q.Enqueue (startPositions[i] - 1);
			}
			Q.Enqueue (startPositions[i] - tiles_width);
			tiles_abyss_iterate_Q(ref Q, ref tiles, ref abyss_sizes[i]);
		}
	}
	
	/// <summary>
	/// Finds free tiles that abysses have cut off from the room's lanes and door areas and turns
	/// them into abyss, counting each in dead_abyss.
	/// </summary>
	private void tiles_check_dead_abyss(ref int[] tiles, int room_type, ref int dead_abyss)
	{
		//- Search a walkable position with an adjacent abyss and check the way via iterate_Q
		List<Point> fromPos = new List<Point>();
		// Only free tiles (0) that touch an abyss are tested, since only they can border a pocket.
		for(int i=0; i<tiles.Length; i++)
		{
			//- only walkable tiles are interesting
			if(tiles[i] != 0)
			{
				continue;
			}
			bool abyssFound = false;
			//- not right row to the right + in bounds
			if(i % tiles_width != (tiles_width-1) && (i+1) < tiles.Length  && tiles[i+1] >= 10)
			{
				abyssFound = true;
			}
			//- up + in bounds
			if((i+tiles_width) < tiles.Length  && tiles[(i+tiles_width)] >= 10)
			{
				abyssFound = true;
			}
			//- not left row to go left + in bounds
			if(i  % tiles_width != 0 && (i-1) >= 0  && tiles[(i-1)] >= 10)
			{
				abyssFound = true;
			}
			//- down + in bounds
			if((i-tiles_width) >= 0  && tiles[(i-tiles_width)] >= 10)
			{
				abyssFound = true;
			}
			if(abyssFound)
			{
				// The Point stores the tile index in x and the result in y: 1 untested or
				// undecided, 0 enclosed, 2 connected.
				fromPos.Add (new Point(i, 1));
			}
		}
		//- iterate via Q if there is a way to a door or free area
		for(int i=0; i<fromPos.Count; i++)
		{
			int result = 1;
			//copy tiles array!
			int [] tileTest = new int [tiles.Length];
			// Each test floods a copy, so marking visited tiles does not change the real array.
			for(int j = 0; j < tiles.Length; j++)
			{
				tileTest[j] = tiles[j];
			}
			Queue<int> Q = new Queue<int>();
			Q.Enqueue (fromPos[i].x);
			//--
			int iMax = 1000; //safeguard
			// Breadth-first flood. An empty queue means the area is enclosed. The loop is limited
			// to 1000 steps, and a tile still undecided then is left as it is.
			for(int n=0; n<iMax; n++)
			{
				if(Q.Count <= 0)
				{
					result = 0;
					break;//dead abyss
				}
				int pos = Q.Dequeue();
				// Reaching a tile whose original value is 1 or 2 (a lane or door area) proves a
				// way out.
				if(tiles[pos] == 1 || tiles[pos] == 2)//reached a door/side
				{
					result = 2;
					break;//safe way
				}
				// Abyss tiles, and visited tiles marked with +10, are walls for the flood.
				if(tileTest[pos] >= 10)//already/still abyss
				{
					continue;
				}
				// Each free tile is marked once, and only unmarked neighbours in range are queued.
				tileTest[pos] += 10;
				//- not right row to go right + in bounds + not already used
				if(pos % tiles_width != (tiles_width-1) && (pos+1) < tileTest.Length  && tileTest[(pos+1)] < 10)
				{
					Q.Enqueue (pos + 1);
				}
				
				//- up + in bounds + not already used
				if((pos+tiles_width) < tileTest.Length  && tileTest[(pos+tiles_width)] < 10)
				{
					Q.Enqueue (pos + tiles_width);
				}
				
				//- not left row to go left + in bounds + not already used
				if(pos % tiles_width != 0 && (pos-1) >= 0  && tileTest[(pos-1)] < 10)
				{
					Q.Enqueue (pos - 1);
				}

				//- down + in bounds + not already used
				if((pos-tiles_width) >= 0  && tileTest[(pos-tiles_width)] < 10)
				{
					Q.Enqueue (pos - tiles_width);
				}
			}
			//-- create new dead abyss position to convert walkable tiles
			fromPos[i] = new Point(fromPos[i].x, result);
		}
		//- convert
		for(int i=0; i<fromPos.Count; i++)
		{
			//- path came to a dead end
			if(fromPos[i].y != 0)
			{
				// Conversions happen after all tests, so tiles found enclosed in this pass all
				// become abyss together.
				continue;
			}
			tiles[fromPos[i].x] += 10;
			dead_abyss = dead_abyss + 1;
		}
	}
	
	/// <summary>
	/// Processes one queue entry per call and recurses until the queue is empty or the cluster's
	/// size is used up.
	/// </summary>
	private void tiles_abyss_iterate_Q(ref Queue<int> Q, ref int[] tiles, ref int size_of_abyss)
	{
		if(Q.Count <= 0)
		{
			return;
		}
		if(size_of_abyss <= 0)
		{
			return;
		}
		//-- set current spot abyss and return next spots
		int pos = Q.Dequeue();
		//- check not outside of bounds
		if(pos >= 0 && pos < tiles.Length)
		{
			//- check tile open
			if(tiles[pos] == 0)//empty-0, abyss-1, destr-2, enemy-3
			{
				// Only free tiles (0) grow the abyss, so lanes, door areas and other clusters stop
				// it. Each new tile queues its four neighbours.
				size_of_abyss = size_of_abyss - 1;
				tiles[pos] += 10;
				//-- neighbours
				//- not right row to go right
				if(pos % tiles_width != (tiles_width-1))
				{
					Q.Enqueue (pos + 1);
				}
				Q.Enqueue (pos + tiles_width);
				//- not left row to go left
				if(pos  % tiles_width != 0)
				{
					Q.Enqueue (pos - 1);
				}
				Q.Enqueue (pos - tiles_width);
			}
		}
		//--- next step in recursion
		tiles_abyss_iterate_Q(ref Q, ref tiles, ref size_of_abyss);
	}
	
	/// <summary>
	/// Writes a room's tile array to the log with the top row first: "_" for abyss, "5" for
	/// destructibles, "4" for enemies, otherwise the raw value.
	/// </summary>
	private void tiles_print(ref int[] tiles)
	{
		//--------------------DEBUG
		string test = string.Empty;
		for(int i=(tiles_height-1); i>=0; i--)
		{
			for(int j=0; j<tiles_width; j++)
			{
				if(tiles[i * tiles_width + j] >= 10 && tiles[i * tiles_width + j] < 20) //abyss
				{ 
					test += "_";
				}
				else if(tiles[i * tiles_width + j] >= 20 && tiles[i * tiles_width + j] < 30) //destr
				{ 
					test += "5"; 
				}
				else if(tiles[i * tiles_width + j] >= 30) //enemy
				{ 
					test += "4"; 
				}
				else //0 /1 /2
				{
					test += tiles[i * tiles_width + j];
				}
			}
			test += "\n";
		}
		print (test);
	}

	/// <summary>
	/// Checks tile (tile_x, tile_y) of room arr_pos. Only abysses and destructibles block, each
	/// unless its ignore flag is set; enemies and lanes never block.
	/// </summary>
	public bool tile_walkable(int arr_pos, int tile_x, int tile_y, bool ignoreAbyss, bool ignoreDestr)
	{
		if(tile_y < 0 || tile_y >= tiles_height)
		{
			return false;
		}
		if(tile_x < 0 || tile_x >= tiles_width)
		{
			return false;
		}
		
		// For example tile (5,3) is index 56. If it holds 21, it blocks unless ignoreDestr is
		// true.
		int tempPos = tiles_width * tile_y + tile_x;
		if(tempPos < 0 || tempPos >= map_tiles[arr_pos].Length)
		{
			return false;
		}
		//-> tile = 0 (walkable) | 1 (abyss) | 2 (destr) | 3 (enemy)
		if(!ignoreAbyss && map_tiles[arr_pos][tempPos] >= 10 && map_tiles[arr_pos][tempPos] < 20)
		{
			return false;
		}
		if(!ignoreDestr && map_tiles[arr_pos][tempPos] >= 20 && map_tiles[arr_pos][tempPos] < 30)
		{
			return false;
		}
		return true;
	}

	public Point get_tile_pos(Vector2 real_pos)
	{
		// Converts a world position to a tile of the current room. The room origin, wall and 0.2
		// vertical offset are removed, the result is rounded and clamped into 0–16 and 0–6. For
		// example in room (1,0), (25.4, 4.3) becomes tile (5,3).
		int x_pos = (int)Mathf.Round(real_pos.x - at_room.x*room_width) - 1;
		int y_pos = (int)Mathf.Round(real_pos.y - 0.2f - at_room.y*room_height) - 1;
		Point p = new Point (x_pos, y_pos);
		
		if(p.x > tiles_width-1) p.x = tiles_width-1;
		else if(p.x < 0) p.x = 0;
		if(p.y > tiles_height-1) p.y = tiles_height-1;
		else if(p.y < 0) p.y = 0;
			
		return p;
	}
	
	/// <summary>
	/// Inverse of get_tile_pos for the current room. For example tile (5,3) in room (1,0) gives
	/// (25, 4.2).
	/// </summary>
	public Vector2 get_real_pos(Point tile_pos)
	{
		float x_pos = tile_pos.x + 1 + at_room.x*room_width;
		float y_pos = tile_pos.y + 1 + 0.2f + at_room.y*room_height;
		return new Vector2(x_pos, y_pos);
	}

	///
	///	create whole dungeon
	///
	
	private void map_new_random(bool isPVP)
	{
		// The mode is set first because room_ini_this, tiles_set_destr and tiles_set_abyss read
		// modePVP during this build.
		modePVP = isPVP;
		//- arrays for stage
		for(int i = 0; i < map.Length; i++)
		{
			// Every cell is reset to empty, distance 99 and branch 0 before stage_reset_all
			// removes the old stage's objects.
			map[i] = 0;
			map_dist[i] = 99;
			map_branch[i] = 0;
		}
		//- clean up/de-/activate
		stage_reset_all();
		//- start_pos
		int randomStart = UnityEngine.Random.Range(0, 5);
		// The start is one of five cells near the centre. Even two rooms out, the start's
		// neighbours stay inside the 9×7 grid.
		if(randomStart == 0)
		{
			start_loc = new Point (4,4);
		}
		else if(randomStart == 1)
		{
			start_loc = new Point (5,3);
		}
		else if(randomStart == 2)
		{
			start_loc = new Point (3,3);
		}
		else if(randomStart == 3)
		{
			start_loc = new Point (4,2);
		}
		else
		{
			start_loc = new Point (4,3);
		}
		//--
		int room_count = GC_version.GetRoomCount();
		// Maps of 18 rooms or more get a third statue room.
		int event_rooms = room_count >= 18 ? 3 : 2;
		
		//created queue for room iterations
		Queue<Point> Q_map = new Queue<Point> ();
		// prepare Q	
		if(modePVP)
		{
			// PVP always uses one room of code 5 at cell (4,3), with no doors since it has no
			// neighbours.
			start_loc = new Point (4,3);//always 5th room
			room_count = 1;
			//- create 4 cross formation + low probability walls to walk around
			map_add_room(start_loc, 5, ref room_count, 0, 0);
			stage_prepare_rooms();

			// The room centre is the floor of (cell + 0.5) * room size. For example (4,3) gives
			// (85, 31).
			Vector2 rvector = new Vector2(Mathf.Floor((start_loc.x + 0.5f)*room_width), Mathf.Floor((start_loc.y + 0.5f)*room_height));
			// Start points sit 7.7 left or right and 2.7 up or down from the centre: 0 top-left, 1
			// bottom-left, 2 top-right, 3 bottom-right.
			Vector3 [] forceStartPos = new Vector3[4] {new Vector3 (rvector.x - 7.7f, rvector.y + 2.7f, -1f), new Vector3 (rvector.x - 7.7f, rvector.y - 2.7f, -1f), new Vector3 (rvector.x + 7.7f, rvector.y + 2.7f, -1f), new Vector3 (rvector.x + 7.7f, rvector.y - 2.7f, -1f)};
			//- prepare PVP characters
			int[] forceControl = GC_pvp.forceControl;
			// forceControl maps each force to a seat. Forces held by an active seat are placed,
			// and the rest are collected as unassigned.
			bool[] alreadySet = new bool[4];
			List<int> unassigned = new List<int>();
			for(int i=0; i<forceControl.Length; i++)
			{
				int pNum = forceControl[i];
				int force = i;
				//-- player?
				if(pNum >= 0 && pNum < player_active.Length && player_heroes[pNum] != null && player_active[pNum])
				{
					//- set player on spawnpositions
					PrepareCharForPVP(force, pNum, forceStartPos);
					alreadySet[pNum] = true;
				}
				else
				{
					unassigned.Add(force);
				}
			}
			// Only on the first round, unassigned forces get a bot champion in the lowest seats
			// not yet used, with AI switched on.
			if(unassigned.Count > 0 && noBotsYetPVP)
			{
				//- put system playerObjs in empty place if necessary before any player has been set
				for(int i=0; i<player_active.Length; i++)
				{
					if(alreadySet[i])
					{
						continue;
					}
					if(unassigned.Count <= 0)
					{
						break;
					}
					int force = unassigned[0];
					int pNum = i;
					//-- asign systemPlayerobj to right slot & activate it
					GC_pvp.forceControl[force] = pNum;
					// The force is both recorded in GC_pvp.forceControl and removed from the
					// pending list, so each force gets one seat.
					unassigned.Remove(force);
					player_active[pNum] = true;
					PlayerCreateChampion(pNum, GC_pvp.forceBotChamp[force]);
					player_heroes[pNum].GetComponent<AI_unit>().AI_activated = true;
					//-- prepare system playerobj for match
					PrepareCharForPVP(force, pNum, forceStartPos);
				}
				// From here on, later rounds keep the same bots through forceControl.
				noBotsYetPVP = false;
			}
		}
		else
		{
			// Dungeon maps grow from the start room into a tree of rooms, then get walls and
			// doors.
			map_prepare_Q(ref Q_map, ref room_count);
			//iterate Q
			map_iterate_Q(ref Q_map, ref room_count);
			stage_prepare_rooms();
			//- respawn
			Vector2 rvector = new Vector2(Mathf.Floor((start_loc.x + 0.5f)*room_width), Mathf.Floor((start_loc.y + 0.5f)*room_height));
			// Every object in players goes to the start room centre, shifted 0.25 diagonally by
			// seat, and is unpaused. This covers inactive heroes too.
			float offset = 0.25f;
			//-> center object
			foreach(GameObject player_unit in players)
			{
				//-- reposition center objects
				Vector3 coopStart = new Vector3(rvector.x, rvector.y, -1f);//z = -1 makes it appearing above
				int playerID = player_unit.GetComponent<obj_player>().PLAYER_number;
				//-- ... and respawn them at a slightly (by quadrants) adjusted position
				if(playerID == 0)
				{
					// Seat 0 goes up-right, 1 down-right, 2 up-left and any other number
					// down-left.
					coopStart.x += offset;
					coopStart.y += offset;
				}
				else if(playerID == 1)
				{
					coopStart.x += offset;
					coopStart.y -= offset;
				}
				else if(playerID == 2)
				{
					coopStart.x -= offset;
					coopStart.y += offset;
				}
				else
				{
					coopStart.x -= offset;
					coopStart.y -= offset;
				}
				//- offset
				player_unit.transform.position = new Vector3 (coopStart.x, coopStart.y, player_unit.transform.position.z);
				player_unit.GetComponent<obj>().is_pause = false;
			}
			//- set special rooms
			map_set_event_rooms(event_rooms);
			// Event rooms are assigned after walls and doors exist. Those depend only on which
			// cells are used, not on room type.
			map_print();
		}
		//- player force layers
		SetPlayerForceLayers();
		// The start room is built before change_room so it has contents when the camera snaps to
		// it; (-10,-10) marks this as the first placement.
		room_ini_this (start_loc.x, start_loc.y); //start room => for close camera enter etc.
		change_room (start_loc.x, start_loc.y, new Vector2 (-10, -10)); //start space
	}

	/// <summary>
	/// Places one force's hero at its start point, sets its team and colours, and shows its GUI
	/// slot. Forces hidden in last-man-standing mode return early.
	/// </summary>
	private void PrepareCharForPVP(int force, int pNum, Vector3[] forceStartPos)
	{
		// By default the team and the start point are the force itself.
		int finalForce = force;//0 red, 1 blue
		int startPosIdx = force;
		// In mode 1 only forces 0 and 1 play, with force 1 moved to the opposite corner (start
		// point 3); forces 2 and 3 stay hidden.
		if(GC_pvp.pvpMode == 1)//lastman standing
		{
			if(force == 1)
			{
				//- second player in the opposite corner
				startPosIdx = 3;
			}
			if(force >= 2)
			{
				//- only two players in lastman standing
				player_heroes[pNum].SetActive(false);
				return;
			}
		}
		else if(GC_pvp.pvpMode == 2)//2 vs 2
		{
			// In mode 2 the left start points (forces 0 and 1) form team 0 and the right ones (2
			// and 3) team 1.
			if(force < 2)
			{
				//- left to team 1 0/2
				finalForce = 0;//team 1
			}
			else
			{
				//- right/right bottom to team 2 1/3
				finalForce = 1;//team 2
			}
		}
		player_heroes[pNum].SetActive(true);
		//set position above the matching room parent
		player_heroes[pNum].transform.position = new Vector3 (forceStartPos[startPosIdx].x, forceStartPos[startPosIdx].y, player_heroes[pNum].transform.position.z);
		// The hero was paused by stage_reset_all and is unpaused here. Its force is set to team +
		// 1, so teams are 1 and 2.
		player_heroes[pNum].GetComponent<obj>().is_pause = false;
		//- set the forces
		player_heroes[pNum].GetComponent<obj>().force = finalForce + 1;
		//- set forcecolors
		//-> character (first/second team color)
		if(GC_pvp.pvpMode == 2)
		{
			// 2v2 colours come per force from PVP.forceColors2v2; other modes colour by team from
			// PVP.forceColors. The force also becomes the GUI slot.
			ApplyPlayerColor(player_heroes[pNum], PVP.forceColors2v2[force], force);
		}
		else
		{
			ApplyPlayerColor(player_heroes[pNum], PVP.forceColors[finalForce], force);
		}
		//-> avatar pic (original color PC champions)
		ShowForceIngamePVP(pNum);
	}

	/// <summary>
	/// Shows a PVP hero's GUI slot with the champion name and the force score. In mode 1 slots 2
	/// and up stay hidden.
	/// </summary>
	private void ShowForceIngamePVP(int pNum)
	{
		if(player_heroes[pNum] == null || !player_active[pNum])
		{
			return;
		}
		//-- turn on corresponding guiSlot
		int guiSlot = player_heroes[pNum].GetComponent<obj_player>().guiSlotPVP;
		if(GC_pvp.pvpMode == 1 && guiSlot >= 2)
		{
			//- don't show second pair in Lastman Standing
			return;
		}
		GC_gui.setActiveIngame(guiSlot, true);
		//-- update avatar, name, score
		string nameStr = GC_gui.GetChampName(player_heroes[pNum].GetComponent<obj_player>().champID);
		//--
		GC_pvp.forceChampName[guiSlot] = nameStr;
		// The champion name is also stored in GC_pvp.forceChampName by slot.
		GC_gui.ingUpdatePVP(guiSlot, nameStr, GC_pvp.forceScore[guiSlot]);
	}

	/// <summary>
	/// Every active seat's hero updates its force layer. This runs after forces are set in PVP and
	/// on every new map.
	/// </summary>
	private void SetPlayerForceLayers()
	{
		for(int i=0; i<player_active.Length; i++)
		{
			if(!player_active[i])
			{
				continue;
			}
			player_heroes[i].GetComponent<obj_player>().SetForceLayer();
		}
	}

	//-- process q until dead end or event room found
	private void map_prepare_Q(ref Queue<Point> Q, ref int room_count)
	{
		// The start room (code 2) is placed first, then a fixed pattern of four rooms around it.
		// This gives each map three branches before random growth begins.
		map_add_room (start_loc, 2, ref room_count, 0, 0); // ini room with player's whom are activated and set

		Point nb;
		Point nb_2; //prepare 2nd room to make things more interesting
		Point nb_dead_end;
		Point nb_2nd_dead_end;

		// The pattern picks the axis: nb_2 on one side, nb opposite it, nb_dead_end two steps past
		// nb_2, and nb_2nd_dead_end on the other axis.
		int start_pattern = UnityEngine.Random.Range(0, 4); //make it more interesting...

		int nb_pattern = UnityEngine.Random.Range(0, 2);
		// nb_2_factor picks which side of the other axis the fourth room goes. nb_pattern is then
		// redrawn to set the queue order.
		int nb_2_factor = nb_pattern == 0 ? 1 : -1;
		nb_pattern = UnityEngine.Random.Range(0, 2);

		// Example: start (4,3), pattern 0, factor 1 gives nb_2 (5,3), nb (3,3), dead end (6,3) and
		// the fourth room at (4,4).
		if (start_pattern == 0) 
		{
			nb_2 = new Point (start_loc.x + 1, start_loc.y);
			nb = new Point (start_loc.x - 1, start_loc.y);
			nb_dead_end = new Point (start_loc.x + 2, start_loc.y);
			nb_2nd_dead_end = new Point (start_loc.x, start_loc.y + nb_2_factor); 
		}
		else if (start_pattern == 1) 
		{	
			nb_2 = new Point (start_loc.x, start_loc.y - 1);
			nb = new Point (start_loc.x, start_loc.y + 1);
			nb_dead_end = new Point (start_loc.x, start_loc.y - 2);
			nb_2nd_dead_end = new Point (start_loc.x + nb_2_factor, start_loc.y);
		}
		else if (start_pattern == 2) 
		{
			nb_2 = new Point (start_loc.x - 1, start_loc.y);
			nb = new Point (start_loc.x + 1, start_loc.y);
			nb_dead_end = new Point (start_loc.x - 2, start_loc.y);
			nb_2nd_dead_end = new Point (start_loc.x, start_loc.y + nb_2_factor); 
		}
		else 
		{
			nb_2 = new Point (start_loc.x, start_loc.y + 1);
			nb = new Point (start_loc.x, start_loc.y - 1);
			nb_dead_end = new Point (start_loc.x, start_loc.y + 2);
			nb_2nd_dead_end = new Point (start_loc.x + nb_2_factor, start_loc.y);
		}
		// nb_2 and nb_dead_end form branch 1, nb branch 2 and the fourth room branch 3. Distances
		// are 1 except the dead end at 2. Each placement lowers room_count.
		map_add_room (nb_2, 1, ref room_count, 1, 1);
		map_add_room (nb, 1, ref room_count, 1, 2);
		map_add_room (nb_2nd_dead_end, 1, ref room_count, 1, 3);
		map_add_room (nb_dead_end, 1, ref room_count, 2, 1);
		// nb_2 is never queued, so branch 1 grows only past nb_dead_end.
		if (nb_pattern == 0) 
		{
			Q.Enqueue (nb);
			Q.Enqueue (nb_2nd_dead_end);
		} 
		else 
		{
			Q.Enqueue (nb_2nd_dead_end);
			Q.Enqueue (nb);
		}
		// The dead end always comes after the other two, so branches 2 and 3 grow first.
		Q.Enqueue (nb_dead_end);
	}
	
	/// <summary>
	/// Breadth-first growth: each dequeued room tries to add one or two neighbours and queues them.
	/// It recurses until room_count reaches zero or the queue runs dry; a dry queue gives a smaller
	/// map.
	/// </summary>
	private void map_iterate_Q(ref Queue<Point> Q, ref int room_count)
	{
		if (room_count <= 0) 
		{	//fill rooms up
			return;
		}
		if(Q.Count <= 0)
		{
			return;
		}
		Point this_room = Q.Dequeue ();
		// New rooms are one step farther from the start than their parent and keep the parent's
		// branch.
		int this_dist = map_get_dist (this_room) + 1;//dist to first room
		int this_branch = map_get_branch (this_room);
		Point nb;
		int maxBranchCount = 2;

		int index = UnityEngine.Random.Range(0, 4);
		int branches = UnityEngine.Random.Range(1, 101);
		// A roll of 30 or less allows one new neighbour and anything higher allows two, so about
		// 30 % of rooms grow a single child.
		maxBranchCount = branches <= 30 ? 1 : 2;

		//- right = 0, down = 1, left = 2, up = 3
		for(int c = 0; c <= 3; c ++)
		{
			// Directions are tried starting from a random one: 0 right, 1 y - 1, 2 left, 3 y + 1.
			if(maxBranchCount <= 0)
			{
				break;
			}
			//-- random next room, checking right, below, left, above
			int check = (index + c) % 4;
			if(check == 0)
			{
				nb = new Point (this_room.x + 1, this_room.y);
				if(map_room_not_placeable (nb))
				{
					continue;
				}
			}
			else if(check == 1)
			{
				nb = new Point (this_room.x, this_room.y - 1);
				if(map_room_not_placeable (nb))
				{
					continue;
				}
			}
			else if(check == 2)
			{
				nb = new Point (this_room.x - 1, this_room.y);
				if(map_room_not_placeable (nb))
				{
					continue;
				}
			}
			else //check == 3
			{
				nb = new Point (this_room.x, this_room.y + 1);
				if(map_room_not_placeable (nb))
				{
					continue;
				}
			}
			// After a placement the start direction is redrawn and c reset to 0. The loop's
			// increment makes the next check (index + 1) % 4.
			maxBranchCount--;
			map_add_room(nb, 1, ref room_count, this_dist, this_branch);
			Q.Enqueue (nb);
			index = UnityEngine.Random.Range(0, 4);
			c = 0;
		}
		
		// One recursion per queued room, so the map size limits the call depth.
		map_iterate_Q (ref Q, ref room_count);
	}
	
	/// <summary>
	/// Marks an empty in-grid cell with this_value, distance and branch, and lowers room_count.
	/// Cells off the grid or already used return false without changes.
	/// </summary>
	private bool map_add_room(Point pos, int this_value, ref int room_count, int this_dist, int this_branch)
	{
		if(pos.x < 0 || pos.y < 0 || pos.x >= map_width || pos.y >= map_height)
		{
			return false;// out of bounds
		}
		int arr_pos = map_xy_to_arr(pos.x, pos.y);
		if(arr_pos < 0 || arr_pos >= map.Length)
		{
			return false;// out of bounds
		}
		if(map[arr_pos] != 0) // room already used
		{
			return false;
		}
		//- add new room
		map[arr_pos] = this_value;
		map_dist[arr_pos] = this_dist; 
		map_branch[arr_pos] = this_branch;
		room_count--;
		return true;
	}
	
	/// <summary>
	/// Cells off the grid report 98, so a child of such a cell would get 99, the same as an unused
	/// cell.
	/// </summary>
	private int map_get_dist(Point pos)
	{
		if(pos.x < 0 || pos.y < 0 || pos.x >= map_width || pos.y >= map_height)
		{
			return 98;// out of bounds
		}
		int arr_pos = map_xy_to_arr(pos.x, pos.y);
		if(arr_pos < 0 || arr_pos >= map_dist.Length)
		{
			return 98;// out of bounds
		}
		return map_dist[arr_pos];
	}
	
	/// <summary>
	/// Cells off the grid report branch 0, the start room's branch.
	/// </summary>
	private int map_get_branch(Point pos)
	{
		if(pos.x < 0 || pos.y < 0 || pos.x >= map_width || pos.y >= map_height)
		{
			return 0;// out of bounds
		}
		int arr_pos = map_xy_to_arr(pos.x, pos.y);
		if(arr_pos < 0 || arr_pos >= map_branch.Length)
		{
			return 0;// out of bounds
		}
		return map_branch[arr_pos];
	}
	
	/// <summary>
	/// A cell is rejected when it is off the grid, already used, or touches two or more rooms. Each
	/// new room therefore touches exactly one existing room, and the layout has no loops.
	/// </summary>
	private bool map_room_not_placeable(Point pos)
	{
		if(pos.x < 0 || pos.y < 0 || pos.x >= map_width || pos.y >= map_height)
		{
			return true;// out of bounds
		}
		int arr_pos = map_xy_to_arr(pos.x, pos.y);
		if(arr_pos < 0 || arr_pos >= map.Length)
		{
			return true;// out of bounds
		}
		if(map[arr_pos] != 0) // room already used
		{
			return true;
		}
		int x = pos.x;
		int y = pos.y;
		int nbs = map_nbs_count(x, y);
		if(nbs >= 2)//- cant be placed, because it would close
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Row-major index: for example (3,2) gives 2 * 9 + 3 = 21. Callers check the result against
	/// the array length.
	/// </summary>
	private int map_xy_to_arr(int x, int y)
	{
		return y * map_width + x;
	}

	/// <summary>
	/// Index of the current room, or -1 if at_room lies outside the map.
	/// </summary>
	public int get_current_arr_pos()
	{
		int curPos = map_xy_to_arr((int)at_room.x, (int)at_room.y);
		if(curPos >= 0 && curPos < map.Length)
		{
			return curPos;
		}
		return -1;
	}

	public GameObject get_current_room_obj()
	{
		return room_obj;
	}
	
	//--	OUTPUTS
	
	private void map_print()
	{
		// Logs the room layout with the top row first: "=" empty, "S" start, "B" boss, "w"
		// treasure, "A" statue, "#" anything else.
		string out_text = string.Empty;
		for(int y = map_height-1; y >= 0; y--)
		{
			for(int x = 0; x < map_width; x++)
			{
				int position = map_xy_to_arr(x, y);
				if(position < 0 || position >= map.Length)
				{
					continue;
				}
				if(map[position] == 0)
				{
					out_text += "=";
				}
				else if(map[position] == 2)
				{
					out_text += "S";
				}
				else if(map[position] == 3)
				{
					out_text += "B";
				}
				else if(map[position] == 4)
				{
					out_text += "w";
				}
				else if(map[position] == 6)
				{
					out_text += "A";
				}
				else 
				{
					out_text += "#";
				}
			}
			out_text += "\n";
		}
		print (out_text);
	}
	
	/// <summary>
	/// Logs each cell's distance as two characters with the top row first; distance 0 (the start)
	/// prints as "__".
	/// </summary>
	private void map_dist_print()
	{
		string out_text = string.Empty;
		for(int y = map_height-1; y >= 0; y--)
		{
			for(int x = 0; x < map_width; x++)
			{
				int position = map_xy_to_arr(x, y);
				if(position < 0 || position >= map.Length)
				{
					continue;
				}
				if(map_dist[position] == 0)
				{
					out_text += "__";
				}
				else
				{
					out_text += map_dist[position] < 10 ? "0" + map_dist[position] : string.Empty + map_dist[position];
				}	
			}
			out_text += "\n";
		}
		print(out_text);
	}
	
	
	///
	///	DRAW MAP
	///
	
	private bool[] map_nbs_of_room(int x, int y)
	{
		// Returns which neighbours of (x, y) are used, in the order right, y - 1, left, y + 1;
		// cells off the grid count as absent.
		bool[] bool_rooms = new bool[4]{false, false, false, false}; //right, down, left, up
		for(int i = 0; i <= 3; i ++)
		{
			int n_x = x;
			int n_y = y;
			if(i == 0) 
			{
				n_x++;
			}
			else if(i == 1) 
			{
				n_y--;
			}
			else if(i == 2) 
			{
				n_x--;
			}
			else 
			{
				n_y++;
			}
			if(n_x < 0 || n_y < 0 || n_x >= map_width || n_y >= map_height)
			{
				continue;
			}
			int position = map_xy_to_arr(n_x, n_y);
			if(position < 0 || position >= map.Length)
			{
				continue;
			}
			if(map[position] == 0)
			{
				continue;
			}
			bool_rooms[i] = true;
		}
		return bool_rooms;
	}
	
	/// <summary>
	/// Counts the used cells among the four around (x, y). Unlike map_nbs_of_room, it checks only
	/// the array index range, not the grid edges.
	/// </summary>
	private int map_nbs_count(int x, int y)
	{
		int nbs = 0;
		for(int i = 0; i <= 3; i ++)
		{
			int n_x = x;
			int n_y = y;
			if(i == 0) 
			{
				n_x++;
			}
			else if(i == 1) 
			{
				n_y--;
			}
			else if(i == 2) 
			{
				n_x--;
			}
			else 
			{
				n_y++;
			}
			int position = map_xy_to_arr(n_x, n_y);
			if(position < 0 || position >= map.Length)
			{
				continue;
			}
			if(map [position] != 0)
			{	
				nbs++;
			}
		}
		return nbs;
	}
	
	/// <summary>
	/// Turns dead-end rooms into treasure, boss and statue rooms. Treasure and boss need different
	/// branches, and statueCount (2 or 3) sets how many statue rooms are possible.
	/// </summary>
	private void map_set_event_rooms(int statueCount) //treasure = 4/boss = 3
	{
		//- put every enclosed room of rang 1 into a list
		List<Point3> nbs_1 = new List<Point3>();
		// Collects every used room with exactly one neighbour, storing its distance first and its
		// coordinates after. The start always has three neighbours, so it is never a candidate.
		for(int y = map_height - 1; y >= 0; y --)
		{
			for(int x = 0; x < map_width; x++)
			{
				int position = map_xy_to_arr(x, y);
				if(position < 0 || position >= map.Length)
				{
					continue;
				}
				if(map[position] <= 0) // empty or already set
				{
					continue;
				}
				int nbs = map_nbs_count(x, y);
				if(nbs == 1)
				{
					nbs_1.Add(new Point3(map_dist[position], x, y));
				}
			}
		}
		//- Treasure always far from center, then boss, then statue rooms
		//- use first
		nbs_1.Sort(Point3.RevCompare);
		// Rooms are taken in the order Point3.RevCompare gives the candidates. A branch value of 0
		// means that role is not assigned yet.
		int tr_branch = 0;
		int boss_branch = 0;
		int ex_branch = 0;
		int ar2_branch = 0;
		int ar_branch = 0;
		//- set rooms
		foreach(Point3 loc in nbs_1)
		{
			// The Point3 holds the distance first, so its y and z fields carry the cell's x and y.
			int this_x = loc.y;
			int this_y = loc.z;
			int position = map_xy_to_arr(this_x, this_y);
			if(position < 0 || position >= map.Length)
			{
				continue;
			}
			// 0 empty, 1 normal, 2 start 3 boss, 4 treasure, 5 libary, 6 statue
			bool map_set = false;
			// The first candidate always becomes the treasure room.
			if(tr_branch == 0 && !map_set)
			{
				int currentBranch = map_get_branch(new Point(this_x, this_y));
				map[position] = 4;
				tr_branch = currentBranch;
				map_set = true;
			}
			// The boss room is the next candidate on a branch other than the treasure's.
			if(boss_branch == 0 && !map_set)
			{
				int currentBranch = map_get_branch(new Point(this_x, this_y));
				if(currentBranch != tr_branch) // not the same room as tr
				{
					map[position] = 3;
					boss_branch = currentBranch;
					map_set = true;
				}
			}
			// The first statue room needs a third branch, different from both treasure and boss.
			if(ex_branch == 0 && !map_set && tr_branch != 0 && boss_branch != 0)
			{
				int currentBranch = map_get_branch(new Point(this_x, this_y));
				if(currentBranch != tr_branch && currentBranch != boss_branch) //not the same room as tr or boss
				{
					map[position] = 6;
					ex_branch = currentBranch;
					map_set = true;	
				}
			}
			//-- additional statue room
			if(ar2_branch == 0 && !map_set && tr_branch != 0 && boss_branch != 0)
			{
				// The second statue room must share a branch with the treasure or the boss.
				int currentBranch = map_get_branch(new Point(this_x, this_y));
				if(currentBranch == tr_branch || currentBranch == boss_branch) //same branch as boss or tr
				{
					map[position] = 6;
					ar2_branch = currentBranch;
					map_set = true;	
				}
			}
			//-- last statue room
			if(ar_branch == 0 && !map_set && tr_branch != 0 && boss_branch != 0 && ex_branch != 0 && ar2_branch != 0)
			{
				// Once all four are set, the next candidate becomes a third statue room if
				// statueCount is 3 or more. The loop ends there either way.
				int currentBranch = map_get_branch(new Point(this_x, this_y));
				if(statueCount >= 3)
				{
					map[position] = 6;
					ar_branch = currentBranch;
					map_set = true;
				}
				break;//statues always at end, therfore no more than five rooms are set!
			}
		}//end set event rooms 
	}
	
	//- mind deprecated in second stages! tedious check!
	private void stage_reset_all()
	{
		//- Player shouldn't see anything of the stage transition
		for(int i=0; i<player_active.Length; i++)
		{
			// Heroes are moved off-map to (-10,-10) and paused while the stage is rebuilt, so none
			// of the old stage is seen.
			if(i >= player_heroes.Length || player_heroes[i] == null)
			{
				continue;
			}
			player_heroes[i].transform.position = new Vector3 (-10, -10, player_heroes[i].transform.position.z);
			player_heroes[i].GetComponent<obj>().is_pause = true;
		}
		//- Clear walls
		if(walls.Count > 0)
		{
			// Each tracked list is emptied from the end, removing every object through Remove so
			// pooled objects return to their pool.
			for(int i = walls.Count - 1; i >= 0; i--)
			{
				GameObject checkObj = walls[i];
				walls.Remove(checkObj);
				Remove(checkObj);
			}
		}
		//- Clear doors
		if(doors.Count > 0)
		{
			for(int i = doors.Count - 1; i >= 0; i--)
			{
				GameObject checkObj = doors[i];
				doors.Remove(checkObj);
				Remove(checkObj);
			}
		}
		//- Clear abysses
		if(abysses.Count > 0)
		{
			for(int i = abysses.Count - 1; i >= 0; i--)
			{
				GameObject checkObj = abysses[i];
				abysses.Remove(checkObj);
				Remove(checkObj);
			}
		}
		//- Clear destrs
		if(destrs.Count > 0)
		{
			for(int i = destrs.Count - 1; i >= 0; i--)
			{
				GameObject checkObj = destrs[i];
				destrs.Remove(checkObj);
				Remove(checkObj);
			}
		}
		//- Clear enemies
		if(enemies.Count > 0)
		{
			for(int i = enemies.Count - 1; i >= 0; i--)
			{
				GameObject checkObj = enemies[i];
				enemies.Remove(checkObj);
				Remove(checkObj);
			}
		}
		//- Clear effects
		if(effects.Count > 0)
		{
			for(int i = effects.Count - 1; i >= 0; i--)
			{
				GameObject checkObj = effects[i];
				effects.Remove(checkObj);
				Remove(checkObj);
			}
		}
		//- Clear shots
		if(shots.Count > 0)
		{
			for(int i = shots.Count - 1; i >= 0; i--)
			{
				GameObject checkObj = shots[i];
				shots.Remove(checkObj);
				Remove(checkObj);
			}
		}
		//- Clear powerups
		if(powerups.Count > 0)
		{
			for(int i = powerups.Count - 1; i >= 0; i--)
			{
				GameObject checkObj = powerups[i];
				powerups.Remove(checkObj);
				Remove(checkObj);
			}
		}
		//- reset minimap
		if(minimap_room.Count > 0)
		{
			// Minimap cells are greyed and hidden, not destroyed; room_ini_this reveals them
			// again.
			for(int i = (minimap_room.Count - 1); i >= 0; i--)
			{
				minimap_room[i].GetComponent<SpriteRenderer>().color = minimap_color_ini;
				minimap_room[i].SetActive(false);
			}
		}
		//- reset Rooms
		if(room_parents.Count > 0)
		{
			// Room parents are only deactivated and reused for the next stage.
			for(int i = room_parents.Count - 1; i >= 0; i--)
			{
				room_parents[i].SetActive(false);
			}
		}
		//- reset Tilearrays
		for(int i = 0; i < map_tiles.Length; i++)
		{
			// Every tile of every room returns to 0 before the next layout.
			for(int j = 0; j < map_tiles[i].Length; j++)
			{
				map_tiles[i][j] = 0; //0 => walkable tiles, 1 => abysses, 2 => destrs, 3 => enemies
			}
		}
	}
	
	private void stage_prepare_rooms()
	{
		//-- create new walls and doors for rooms
		for(int y = map_height-1; y >= 0; y--)
		{
			// For every used cell, builds the four walls: a door wall plus a door object on sides
			// with a neighbour, a plain wall elsewhere.
			for(int x = 0; x < map_width; x++)
			{
				int position = map_xy_to_arr(x, y);
				if(position < 0 || position >= map.Length)
				{
					continue;
				}
				if(map[position] == 0)
				{
					continue; //ungebrauchter raum
				}
				// Doors follow map_nbs_of_room: index 3 (y + 1) is the top, 1 the bottom, 0 the
				// right and 2 the left.
				bool [] bool_rooms = map_nbs_of_room(x, y);
				// This local room_obj is the cell's parent and hides the current-room field for
				// the rest of the loop.
				GameObject room_obj = room_parents[position];
				
				// The floor of (cell + 0.5) * size gives the centre. For example cell (4,3) gives
				// (85, 31), so its top wall sits at (85, 35) and its right wall at (94, 31).
				Vector2 room_center = new Vector2(Mathf.Floor((x + 0.5f)*room_width), Mathf.Floor((y + 0.5f)*room_height));
				float pos_x = room_center.x;
				float pos_y = room_center.y + room_offset_y; //top, bottom stay the same
				string side = "top";
				// A door wall and a door object are created together, so room_open_doors has a
				// door for every passage.
				if(bool_rooms[3])
				{
					//-- top+door
					GameObject walls_top_door = GSF.createObj(room_obj, "walls_" + side + "_door", pos_x, pos_y);
					walls.Add(walls_top_door);
					//- top+door
					GameObject door_top = GSF.createObj(room_obj, "door_" + side, pos_x, pos_y);
					doors.Add(door_top);
				}
				else
				{
					//--- top
					GameObject walls_top = GSF.createObj(room_obj, "walls_" + side, pos_x, pos_y);
					walls.Add(walls_top);
				}
				
				pos_x = room_center.x;
				pos_y = room_center.y - room_offset_y;//top, bottom stay the same
				side = "bottom";
				
				if(bool_rooms[1])
				{
					//-- bottom+door
					GameObject walls_bottom_door = GSF.createObj(room_obj, "walls_" + side + "_door", pos_x, pos_y);
					walls.Add(walls_bottom_door);
					//- bottom+door
					GameObject door_bottom = GSF.createObj(room_obj, "door_" + side, pos_x, pos_y);
					doors.Add(door_bottom);
				}
				else
				{
					//--- bottom
					GameObject walls_bottom = GSF.createObj(room_obj, "walls_" + side, pos_x, pos_y);
					walls.Add(walls_bottom);
				}
				
				// Side walls are offset 9 units horizontally; top and bottom walls were offset 4
				// units vertically.
				pos_x = room_center.x + room_offset_x;//right,left stay the same
				pos_y = room_center.y;
				side = "right";
				
				if(bool_rooms[0]) //if right there
				{
					//-- right+door
					GameObject walls_right_door = GSF.createObj(room_obj, "walls_" + side + "_door", pos_x, pos_y);
					walls.Add(walls_right_door);
					//- right+door
					GameObject door_right = GSF.createObj(room_obj, "door_" + side, pos_x, pos_y);
					doors.Add(door_right);
				}
				else
				{
					//--- right
					GameObject walls_right = GSF.createObj(room_obj, "walls_" + side, pos_x, pos_y);
					walls.Add(walls_right);
				}
				
				pos_x = room_center.x - room_offset_x;//right,left stay the same
				pos_y = room_center.y;
				side = "left";
				
				if(bool_rooms[2]) //if left there
				{
					//-- left+door
					GameObject walls_left_door = GSF.createObj(room_obj, "walls_" + side + "_door", pos_x, pos_y);
					walls.Add(walls_left_door);
					//- left+door
					GameObject door_left = GSF.createObj(room_obj, "door_" + side, pos_x, pos_y);
					doors.Add(door_left);
				}
				else
				{
					//--- left
					GameObject walls_left = GSF.createObj(room_obj, "walls_" + side, pos_x, pos_y);
					walls.Add(walls_left);
				}
			}
		}
	}
}
