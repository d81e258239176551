/*
 * Animates a unit's sprite frame by frame and links the animation to skills. PlaySkill copies one
 * skill's settings from the AllSkills.s table into this component's flags, then starts that
 * skill's animation through PlayAni. Update counts down frameTimer and calls NextFrame, which
 * shows the next sprite, swaps between "move" and the default animation outside skills, and at the
 * last frame hands over to NextAni to repeat, chain or return to PlaySkillDefault. Each frame
 * shown runs checkFrameEvents, which applies auto-movement and fires sound, magnet, shot and buff
 * events. LateUpdate handles height in the air, and landing plays the "grounded" skill.
 */
using UnityEngine;
using System;

public class AnimationController : MonoBehaviour {
	[HideInInspector]
	public int atFrame = 0;
	[HideInInspector]
	public string atAni = string.Empty;
	float frameTimer;
	float frameDuration;
	Ani activeAni;
	Ani candidateAni;
	string nextAni = string.Empty;
	/// <summary>
	/// Animation names whose frame duration shrinks with the player's attack speed stat in
	/// calcHeroSpeedMultiplier; the next array does the same for move speed.
	/// </summary>
	string[] aniFasterWithAS = new string[] { "a", "ad", "au", "whirlwind", "throwAxe", "spell", "throw" };
	string[] aniFasterWithMS = new string[] { "move" };

	string nextSkill = string.Empty;
	[HideInInspector]
	public bool isEndu = false;
	[HideInInspector]
	public bool isInvi = false;
	[HideInInspector]
	public bool isFlinch = false;
	[HideInInspector]
	public bool isAir = false;
	[HideInInspector]
	public bool isGrounded = false;
	[HideInInspector]
	public bool atSkill = false;
	[HideInInspector]
	public bool allowMove = true;
	[HideInInspector]
	public float moveMulti = 1.0f;
	/// <summary>
	/// Per-skill movement that setUnitAutoMove passes to obj_unit, but only inside the skill's
	/// startFrame..endFrame window.
	/// </summary>
	float auto_move_x = 0.0f;
	float auto_move_y = 0.0f;
	[HideInInspector]
	public string atSkillName = string.Empty;
	float speedMulti = 1.0f;
	[HideInInspector]
	public bool allowSkills = true;
	[HideInInspector]
	public GameObject mySprite;
	Vector3 mySpriteScale;
	Vector3 objScale;
	bool isMoving;
	bool lastMoving;
	bool aniScript;
	/// <summary>
	/// Height above the ground; vec_z below is its vertical velocity, and both are advanced in
	/// applyGravity.
	/// </summary>
	[HideInInspector]
	public float air_z = 0;
	float vec_z = 0;
	string defaultAni;
	string defaultAtt;
	bool ini_done = false;

	Animations GC_Anis;
	s2df_main_cam GC_main;
	input GC_input;
	AI_unit GC_AI_unit;
	obj_unit GC_unit;
	obj_player GC_player;
	Rigidbody2D r2D;
	Transform tform;
	SpriteRenderer GC_spriteRen;

	/// <summary>
	/// Frame events of the current skill; emptied by PlaySkillDefault and whenever NextAni chains
	/// to another animation.
	/// </summary>
	Events[] events = new Events[0];

	[HideInInspector]
	public Combo[] combos = new Combo[0];
	AutoMove autoMove = new AutoMove();

	/// <summary>
	/// Number of plays left for the current animation; NextAni decrements it at each end.
	/// </summary>
	int playTimesX = 1;

	void Awake() {
		GC_AI_unit = GetComponent<AI_unit>();
		GC_unit = GetComponent<obj_unit>();
		GC_player = GetComponent<obj_player>();
		GC_Anis = GetComponent<Animations>();
		// Camera.main must carry both s2df_main_cam and input.
		GC_main = Camera.main.GetComponent<s2df_main_cam>();
		GC_input = Camera.main.GetComponent<input>();
		r2D = rigidbody2D;
		tform = transform;
	} // Awake()

	void Start() {
		if (GetComponent<SpriteRenderer>()) {
			mySprite = gameObject;
		} else {
			// The last child tagged "sprite" wins; if none is tagged, mySprite stays null and the
			// animation stays inactive.
			foreach(Transform child in tform) {
				if (child.tag != "sprite") continue;
				mySprite = child.gameObject;
			} // for each child
		} // else no SpriteRenderer on this gameObject
		// The controller is only active with both an Animations component and a sprite; otherwise
		// aniScript stays false and the guarded methods return early.
		if (GC_Anis && mySprite != null) {
			GC_spriteRen = mySprite.GetComponent<SpriteRenderer>();
			aniScript = true;
			defaultAni = GC_Anis.defaultAni;
			defaultAtt = GC_Anis.defaultAtt;
			mySpriteScale = mySprite.transform.localScale;
			PlayAni(defaultAni, string.Empty);
		} else {
			mySpriteScale = new Vector3(1, 1, 1);
		}
		objScale = tform.localScale;
		ini_done = true;
	} // Start()

	void Update() {
		if (!aniScript) return;
		if (!ini_done) return;
		if (GC_main.is_pause()) return;

		frameTimer -= Time.deltaTime;
		// At most one frame is advanced per Update, even when deltaTime spans several frame
		// durations.
		if (frameTimer <= 0 && activeAni != null)
			NextFrame();
	} // Update()

	void LateUpdate() {
		if (!aniScript) return;
		if (!ini_done) return;
		if (GC_main.is_pause()) return;

		// Runs after Update's frame change, so a skill started this frame has already set vec_z.
		applyGravity();
	} // LateUpdate()

	public void Reset() {
		if (!ini_done) return;

		isAir = false;
		vec_z = 0f;
		air_z = 0f;
		Vector3 v = new Vector3(tform.position.x, tform.position.y, tform.position.z);
		// Moving the sprite back onto the object cancels any displayed air height.
		if (mySprite != null) mySprite.transform.position = v;

		isMoving = false;
		lastMoving = false;

		PlaySkillDefault();
	} // Reset()

	//////////////////////////////////////////////////////////////////
	// Internal

	bool FindAni(string newAni) {
		if (!aniScript) return false;

		bool foundAni = false;
		// Linear search; the first match goes into candidateAni, which PlayAni reads, and a miss
		// leaves candidateAni unchanged.
		foreach (Ani ani in GC_Anis.Anis) {
			if (ani.name == newAni) {
				candidateAni = ani;
				foundAni = true;
				break;
			}
		} // for each ani in Anis
		return foundAni;
	} // FindAni()

	void PlayAni(string newAni, string newNextAni) {
		if (!aniScript) return;

		// Missing animations fall back: "ad"/"au" go to defaultAtt, "spell" and "throw" stand in
		// for each other, "ulti" may use either, anything else goes to defaultAtt. If defaultAtt
		// is missing too, nothing is played.
		if (!FindAni(newAni)) {
			// Stops the fallback recursion when defaultAtt itself has no animation.
			if (newAni == defaultAtt) {
				return;
			} else if (newAni == "ad" || newAni == "au") {
				PlayAni(defaultAtt, newNextAni);
				return;
			} else if (newAni == "spell") {
				if (!FindAni("throw")) {
					PlayAni(defaultAtt, newNextAni);
					return;
				}
			} else if (newAni == "throw") {
				if (!FindAni("spell")) {
					PlayAni(defaultAtt, newNextAni);
					return;
				}
			} else if (newAni == "ulti") {
				if (!FindAni("spell") && !FindAni("throw")) {
					PlayAni(defaultAtt, newNextAni);
					return;
				}
			} else {
				PlayAni(defaultAtt, newNextAni);
				return;
			}
		}

		activeAni = candidateAni;
		// atAni keeps the requested name even when a substitute such as "throw" for "spell" is
		// shown, so the speed lists and replays use the requested name.
		atAni = newAni;
		nextAni = newNextAni;
		atFrame = 0;
		// A skill's speedMulti divides the duration: 0.1 s with speedMulti 2 gives 0.05 s; zero or
		// negative values leave it unchanged.
		if (speedMulti > 0f) {
			frameDuration = activeAni.frameDuration / speedMulti;
		} else {
			frameDuration = activeAni.frameDuration;
		}
		if (atAni != "stand" && GC_player) {
			frameDuration *= calcHeroSpeedMultiplier();
		}
		frameTimer = frameDuration;
		// Frame 0 is shown at once and its events fire in this same call.
		GC_spriteRen.sprite = activeAni.frames[0];
		checkFrameEvents();
	} // PlayAni()

	float calcHeroSpeedMultiplier() {
		// MS affects some animations
		bool affectedAni = false;
		for(int i = 0; i < aniFasterWithMS.Length; i++) {
			if (aniFasterWithMS[i] == atAni) {
				affectedAni = true;
				break;
			}
		} // for each aniFasterWithMS
		if (affectedAni) {
			// Returns 100 / (100 + stat): statMS 25 gives 0.8, so each frame lasts 80% as long;
			// the move-speed list is checked before the attack-speed list.
			return 100f / (100f + GC_player.statMS);
		}

		// ASPD affects some animations
		affectedAni = false;
		for(int i = 0; i < aniFasterWithAS.Length; i++) {
			if (aniFasterWithAS[i] == atAni) {
				affectedAni = true;
				break;
			}
		} // for each aniFasterWithAS
		if (affectedAni) {
			return 100f / (100f + GC_player.statAS);
		}

		return 1.0f;
	} // calcHeroSpeedMultiplier

	void NextFrame() {
		if (!aniScript) return;

		atFrame++;

		// Check moving	
		if (r2D) {
			if (r2D.velocity.x != 0 || r2D.velocity.y != 0) {
				isMoving = true;
			} else {
				isMoving = false;
			}
		} else {
			isMoving = false;
		} // check moving
		// Outside a skill, starting or stopping restarts "move" or the default animation; the rest
		// of this call then works on that animation's frame 0.
		if (isMoving != lastMoving && !atSkill) {
			AniMove();
		}

		if (atFrame >= activeAni.frames.Length) {
			NextAni();
		} else {
			frameTimer = frameDuration;
			GC_spriteRen.sprite = activeAni.frames[atFrame];
			checkFrameEvents();
		} // else has more frames
		lastMoving = isMoving;
	} // NextFrame()

	void NextAni() {
		playTimesX--;
		// With PlaySkillTimesX(nsk, 3) the count goes 3→2 (replay), 2→1 (replay), 1→0 (move on),
		// so the animation plays three times.
		if (playTimesX >= 1) {
			PlayAni(atAni, nextAni);
			return;
		}

		// Chain order is the nextAni passed to PlayAni, then the animation's own nextAni, then the
		// default skill; chaining clears events but keeps the other skill flags.
		if (nextAni != string.Empty && FindAni(nextAni)) {
			events = new Events[0];
			PlayAni(nextAni, string.Empty);
		} else if (activeAni.nextAni != string.Empty && FindAni(activeAni.nextAni)) {
			events = new Events[0];
			PlayAni(activeAni.nextAni, string.Empty);
		} else {
			// Use default animation
			PlaySkillDefault();
		}
	} // NextAni()

	void AniMove() {
		if (isMoving) PlayAni("move", string.Empty);
		else PlayAni(defaultAni, string.Empty);
	} // AniMove()
	//////////////////////////////////////////////////////////////////
	// Skills usage

	public bool PlaySkill(string nsk) {
		// Unknown names print a message and return false, with all state left as it was.
		if (!AllSkills.s.ContainsKey(nsk)) {
			print("Skill '" + nsk + "' not found.");
			return false;
		}
		atSkillName = nsk;
		speedMulti = AllSkills.s[nsk].speedMulti;
		allowMove = AllSkills.s[nsk].allowMove;
		moveMulti = AllSkills.s[nsk].moveMulti;
		allowSkills = AllSkills.s[nsk].allowSkills;
		isGrounded = AllSkills.s[nsk].isGrounded;
		isEndu = AllSkills.s[nsk].isEndu;
		isInvi = AllSkills.s[nsk].isInvi;
		// isFlinch is tied to these two skill names, not to a table setting.
		if (nsk == "flinch" || nsk == "airFlinch") isFlinch = true;
		else isFlinch = false;
		events = AllSkills.s[nsk].events;
		combos = AllSkills.s[nsk].combos;
		autoMove = AllSkills.s[nsk].autoMove;
		setAutoMove();

		// PlaySkillTimesX overrides this count after the call returns.
		playTimesX = 1;

		atSkill = true;

		// Magnets from the previous skill are removed before the new animation's frame 0 events
		// can create new ones.
		removeMagnets();
		PlayAni(AllSkills.s[nsk].aniName, string.Empty);
		SkillUsedHelpAI(nsk, AllSkills.s[nsk].groupName);
		return true;
	} // PlaySkill()

	public void PlaySkillTimesX(string nsk, int x) {
		// The count must be set after PlaySkill, which resets it to 1; it is set even when the
		// skill is not found.
		PlaySkill(nsk);
		playTimesX = x;
	} // PlaySkillTimesX()

	void PlaySkillDefault() {
		atSkillName = "[default]";
		speedMulti = 1.0f;
		allowMove = true;
		moveMulti = 1.0f;
		allowSkills = true;
		isGrounded = false;
		isEndu = false;
		isInvi = false;
		isFlinch = false;
		events = new Events[0];
		combos = new Combo[0];
		autoMove = new AutoMove();
		setAutoMove();

		playTimesX = 1;

		atSkill = false;
		// Clears movement state so NextFrame works it out again from velocity.
		isMoving = false;

		removeMagnets();
		PlayAni(defaultAni, string.Empty);
	} // PlaySkillDefault()

	void setAutoMove() {
		if (!aniScript) return;

		// x and z come from the skill; y starts at 0 and is only set from a player's up or down
		// input.
		auto_move_x = autoMove.x;
		vec_z = autoMove.z;
		auto_move_y = 0;

		bool useInput = true;
		// An activated AI steers the unit, so input is not read.
		if (GC_AI_unit && GC_AI_unit.AI_activated) {
			// Don't take user input if AI should take care of this
			useInput = false;
		}
		// if player, take care of unit movement, direction and input
		if (GC_player && GC_unit && useInput) {
			int playerNr = GC_player.PLAYER_number;
			// A held direction turns the unit that way when the skill starts.
			if (GC_input.RIGHT(playerNr) && !GC_unit.is_facing_right()) {
				GC_unit.flip();
			} else if (GC_input.LEFT(playerNr) && GC_unit.is_facing_right()) {
				GC_unit.flip();
			}
			if (GC_input.UP(playerNr)) {
				auto_move_y = autoMove.y;
			} else if (GC_input.DOWN(playerNr)) {
				auto_move_y = -autoMove.y;
			}
		}
	} // setAutoMove()

	public void setAutoMove(float x, float y, float new_vec_z) {
		auto_move_x = x;
		auto_move_y = y;
		// Vertical velocity is only ever raised here, so a weaker push during a jump does not cut
		// it short.
		if (new_vec_z > vec_z) vec_z = new_vec_z;
	} // setAutoMove()

	void SkillUsedHelpAI(string nsk, string groupName) {
		if (!GC_AI_unit) {
			return;
		}
		if (GC_AI_unit.skillName == null) {
			return;
		}
		if (GC_AI_unit.skillName.Length <= 0) {
			return;
		}
		// Only skills whose group name contains "o" warn other units.
		if (groupName.IndexOf("o") < 0) {
			return;
		}
		for (int n = 0; n < GC_AI_unit.skillName.Length; n++) {
			// The AI skill name must be a substring of nsk within 2 characters of its length:
			// "bash" matches "bash2" but not "bashing".
			if (nsk.IndexOf(GC_AI_unit.skillName[n]) < 0) continue;
			if (GC_AI_unit.skillName[n].Length > nsk.Length + 2) continue;
			if (GC_AI_unit.skillName[n].Length < nsk.Length - 2) continue;
			// zoneTargets is indexed in parallel with skillName.
			if (GC_AI_unit.zoneTargets.Count <= n) continue;
			if (GC_AI_unit.zoneTargets[n] == null) continue;
			if (GC_AI_unit.zoneTargets[n].Count <= 0) continue;
			// Null targets are removed walking backwards, so removals do not shift entries still
			// to be visited.
			for (int i = (GC_AI_unit.zoneTargets[n].Count - 1); i >= 0; i--) {
				if (GC_AI_unit.zoneTargets[n][i] == null)
					GC_AI_unit.zoneTargets[n].Remove(GC_AI_unit.zoneTargets[n][i]);
			}
			for (int i = 0; i < GC_AI_unit.zoneTargets[n].Count; i++) {
				AI_unit myAI = GC_AI_unit.zoneTargets[n][i].GetComponent<AI_unit>();
				if (!myAI) continue;
				myAI.Danger();
			} // for each target
		} // for each skillname
	} // SkillUsedHelpAI()
	//////////////////////////////////////////////////////////////////
	// Skills Frame Events

	void checkFrameEvents() {
		setUnitAutoMove();
		iterateFrameEvents();
	} // checkFrameEvents()

	void setUnitAutoMove() {
		if (!aniScript) return;
		if (GC_unit) {
			// The window is inclusive: startFrame 2 and endFrame 4 move on frames 2, 3 and 4 and
			// stop at frame 5.
			if (atFrame >= autoMove.startFrame && atFrame <= autoMove.endFrame) {
				GC_unit.unitSetAutoMove(auto_move_x, auto_move_y);
			} else {
				GC_unit.unitSetAutoMove(0, 0);
			}
		} // unit
	} // setUnitAutoMove()

	void iterateFrameEvents() {
		if (events.Length <= 0) return;
		for (int i = 0; i < events.Length; i++) {
			// Several events may share a frame; they fire in array order.
			if (events[i].frame != atFrame) continue;
			startEvent(i);
		} // for each event
	} // iterate events()

	void startEvent(int num) {
		if (events.Length <= 0) return;
		if (num < 0 || num >= events.Length) return;
		Events ev = events[num];
		// Scale without sign, so a flipped unit still passes positive sizes to what it creates.
		Vector3 scale = GetScale();
		if (ev.action == "sound") {
			GC_main.PlaySound(ev.index);
		} else if (ev.action == "magnet") {
			int skillIndex = getPlayerSkillIndex(atSkillName);
			// Duration argument is 100 × ev.duration × frameDuration: 3 frames at 0.1 s gives 30.
			GSF.createMagnet(gameObject, ev.name, tform.position.x, tform.position.y, 100f * ev.duration * frameDuration, mySpriteScale, frameDuration, skillIndex);
		} else if (ev.action == "shot") {
			int skillIndex = getPlayerSkillIndex(atSkillName);
			float xO = ev.xOff;
			// The x offset is mirrored when the object faces left through a negative x scale.
			if (tform.localScale.x < 0) xO = -xO;
			float yO = ev.yOff;
			GSF.createShot(gameObject, ev.name, tform.position.x + xO, tform.position.y + yO, ev.angle, scale, skillIndex, true);
		} else if (ev.action == "g_shot") {
			int skillIndex = getPlayerSkillIndex(atSkillName);
			// g_shot is placed relative to the camera's bottom-left corner, not the unit.
			Vector2 v = GC_main.get_bottom_left_corner();
			v.x += ev.xOff;
			v.y += ev.yOff;
			GSF.createShot(gameObject, ev.name, v.x, v.y, ev.angle, scale, skillIndex, false);
		} else if (ev.action == "buff") {
			GSF.buffUnit(gameObject, ev.name, scale);
		}
	} // startEvent()

	public void removeMagnets() {
		foreach(Transform child in tform) {
			if (child.tag != "magnet") continue;
			GC_main.kill(child.gameObject);
		} // for each child
	} // removeMagnets()

	/// <summary>
	/// GetScale reads cached scales, so call this after changing either scale.
	/// </summary>
	public void UpdateScale() {
		mySpriteScale = mySprite.transform.localScale;
		objScale = tform.localScale;
	} // UpdateScale()

	public Vector3 GetScale() {
		if (mySprite == gameObject) {
			return new Vector3(Mathf.Abs(objScale.x), Mathf.Abs(objScale.y), Mathf.Abs(objScale.z));
		} else {
			// Sprite scale 2 on an object scaled -1.5 gives 3.
			return  new Vector3(Mathf.Abs(mySpriteScale.x * objScale.x), Mathf.Abs(mySpriteScale.y * objScale.y), Mathf.Abs(mySpriteScale.z * objScale.z));
		}
	} // GetScale()

	public int getPlayerSkillIndex(string skName) {
		if (!GC_player) return -1;
		// Lists are checked in order skills4, skillsO, skills3; non-players and unlisted skills
		// give -1.
		if (GC_main.skills4.Contains(skName))
			return 0;
		if (GC_main.skillsO.Contains(skName))
			return 1;
		if (GC_main.skills3.Contains(skName))
			return 2;
		return -1;
	} // getPlayerSkillIndex()
	//////////////////////////////////////////////////////////////////
	// Gravity for air

	void applyGravity() {
		if (!aniScript) return;
		// Skips the work while resting on the ground.
		if (vec_z == 0f && air_z == 0f) return;

		vec_z = GSF.applyGravity(vec_z, Time.deltaTime);

		air_z += vec_z * Time.deltaTime;

		Vector3 v = new Vector3(tform.position.x, tform.position.y, tform.position.z);
		// Height is shown by raising the sprite on screen; the object itself stays at its ground
		// position.
		v.y += air_z * GSF.air_z_display_factor;
		mySprite.transform.position = v;

		// Reaching zero or below counts as landing.
		if (air_z > 0) {
			isAir = true;
		} else {
			gravityLand();
		} // else
	} // applyGravity()

	void gravityLand() {
		isAir = false;
		vec_z = 0f;
		air_z = 0f;
		Vector3 v = new Vector3(tform.position.x, tform.position.y, tform.position.z);
		mySprite.transform.position = v;

		// Landing always starts the "grounded" skill, replacing whatever skill was running.
		PlaySkill("grounded");
	} // gravityLand()
} // AnimationController
