/*
 * Plays one Ani on a sprite for objects that have no skills. Start finds the sprite the same way
 * AnimationController does and calls Reset, which only begins playback when defAni has frames.
 * Update advances frames on a timer, and at the last frame NextAni destroys the object, stops, or
 * loops.
 */
using UnityEngine;

public class AnimationSimple : MonoBehaviour {
	public Ani defAni = new Ani("default", 0, string.Empty);

	int atFrame = 0;
	float frameTimer;
	float frameDuration;
	public bool killAfterAni = false;
	public bool stopAfterAni = false;
	public bool RandomFrameSpeed = false;

	GameObject mySprite;
	Vector3 mySpriteScale;
	Vector3 objScale;
	bool aniScript;
	bool ini_done = false;
	float frameMultiplier = 1.0f;

	s2df_main_cam GC_main;

	SpriteRenderer GC_spriteRen;

	void Awake() {
		GC_main = Camera.main.GetComponent<s2df_main_cam>();
		// Set in Awake before playback starts: 0.1 s frames become anywhere from 0.09 to 0.11 s
		// for this instance.
		if (RandomFrameSpeed)
			frameMultiplier = Random.Range(0.9f, 1.1f);
	} // Awake()

	void Start() {
		if (GetComponent<SpriteRenderer>()) {
			mySprite = gameObject;
		} else {
			foreach(Transform child in transform) {
				if (child.tag != "sprite") continue;
				mySprite = child.gameObject;
			} // for each child
		} // else no SpriteRenderer on this gameObject
		if (mySprite != null) {
			GC_spriteRen = mySprite.GetComponent<SpriteRenderer>();
			mySpriteScale = mySprite.transform.localScale;
		}

		objScale = transform.localScale;
		ini_done = true;
		// Reset returns early until ini_done is set, so only this call and later ones can start
		// playback.
		Reset();
	} // Start()

	public void Reset() {
		if (!ini_done) return;
		// Without frames or a sprite, aniScript stays false and Update does nothing.
		if (defAni.frames.Length > 0 && mySprite != null) {
			aniScript = true;
			PlayAni();
		}
	} // Reset()

	void Update() {
		if (!aniScript) return;
		frameTimer -= Time.deltaTime;
		if (frameTimer <= 0)
			NextFrame();
	} // Update()

	void PlayAni() {
		if (!aniScript) return;
		atFrame = 0;
		frameDuration = defAni.frameDuration * frameMultiplier;
		frameTimer = frameDuration;
		GC_spriteRen.sprite = defAni.frames[0];
	} // PlayAni()

	void NextFrame() {
		if (!aniScript) return;
		atFrame++;
		if (atFrame >= defAni.frames.Length) {
			NextAni();
		} else {
			frameTimer = frameDuration;
			GC_spriteRen.sprite = defAni.frames[atFrame];
		}
	} // NextFrame()

	void NextAni() {
		if (killAfterAni) {
			// Clearing aniScript stops Update before the object is removed.
			aniScript = false;
			GC_main.kill(gameObject);
		} else if (stopAfterAni) {
			// Stopping leaves the last frame on screen.
			aniScript = false;
		} else {
			PlayAni();
		}
	} // NextAni()

	public void UpdateScale() {
		mySpriteScale = mySprite.transform.localScale;
		objScale = transform.localScale;
	} // UpdateScale()

	public Vector3 GetScale() {
		if (mySprite == gameObject) {
			return new Vector3(Mathf.Abs(objScale.x), Mathf.Abs(objScale.y), Mathf.Abs(objScale.z));
		} else {
			// Absolute values keep a flipped object's scale positive.
			return  new Vector3(Mathf.Abs(mySpriteScale.x * objScale.x), Mathf.Abs(mySpriteScale.y * objScale.y), Mathf.Abs(mySpriteScale.z * objScale.z));
		}
	} // GetScale()
} // AnimationSimple
