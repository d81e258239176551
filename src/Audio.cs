/*
 * Plays sound effects and music. PlaySound only marks a clip. The SoundLoop coroutine started in
 * Start plays every marked clip once each 0.05 s, so repeated requests within one step give a
 * single playback. Music uses the AudioSource on musicController, and each track's volume factor
 * is multiplied by volumeMusic.
 */
using UnityEngine;
using System.Collections;

public class Audio : MonoBehaviour {
	public GameObject musicController;
	public AudioClip[] sound = new AudioClip[0];
	public float[] soundVol = new float[0];
	public float volumeSound = 0.5f;
	AudioSource soundSource;
	public AudioClip[] music = new AudioClip[0];
	public float[] musicVol = new float[0];
	public float volumeMusic = 0.5f;
	float loopStep = 0.05f;
	int atMusic = -1;
	public int themeDungeon = -1;
	public int themeBoss = 2;

	bool[] playNext;
	AudioSource musicSource;
	bool musicPaused = false;

	void Awake() {
		soundSource = GetComponent<AudioSource>();
		musicSource = musicController.GetComponent<AudioSource>();
		// Sized once from sound.Length; the bounds checks ignore clips added later.
		playNext = new bool[sound.Length];
		for(int i = 0; i < playNext.Length; i++) {
			playNext[i] = false;
		}
	} // Awake()

	void Start() {
		StartCoroutine("SoundLoop");
	} // Start()

	IEnumerator SoundLoop() {
		while(true) {
			yield return new WaitForSeconds(loopStep);
			_playNextSounds();
		} // loop
	} // SoundLoop()

	public void PlaySound(int index) {
		if (index < 0 || index >= sound.Length || index >= playNext.Length) return;
		playNext[index] = true;
	} // PlaySound()

	public void StopSound(int index) {
		if (index < 0 || index >= sound.Length || index >= playNext.Length) return;
		// Only cancels a request still waiting for the loop, not a sound already playing.
		playNext[index] = false;
	} // StopSound()

	void _playNextSounds() {
		int count = Mathf.Min(sound.Length, playNext.Length);
		if (count <= 0) return;
		for(int i = 0; i < count; i++) {
			if (playNext[i]) {
				playNext[i] = false;
				float vol = volumeSound;
				if (i < soundVol.Length) {
					// volumeSound 0.5 with factor 0.8 gives 0.4; tracks without a factor play at
					// volumeSound.
					vol *= soundVol[i];
				}
				soundSource.PlayOneShot(sound[i], vol);
			} // if playNext
		} // for
	} // _playNextSounds()

	public void PlayMusic(int index) {
		if (index < 0 || index >= music.Length) return;

		float vol = volumeMusic;
		if (index >= 0 && index < musicVol.Length) {
			vol *= musicVol[index];
		}
		musicSource.volume = vol;
		// Asking for the current track only updates its volume and does not restart it.
		if (index == atMusic) return;
		atMusic = index;
		musicPaused = false;
		musicSource.clip = music[index];
		musicSource.Play();	
	} // PlayMusic()

	public void UpdateMusicVol() {
		float vol = volumeMusic;
		if (atMusic >= 0 && atMusic < musicVol.Length) {
			vol *= musicVol[atMusic];
		}
		musicSource.volume = vol;
	} // UpdateMusicVol()

	public void PlayDungeon() {
		// Clearing atMusic makes the dungeon theme restart even if it is already playing; with the
		// default -1, PlayMusic returns without starting anything.
		atMusic = -1;
		musicSource.clip = null;
		PlayMusic(themeDungeon);
	} // PlayDungeon()

	public void PlayBoss() {
		PlayMusic(themeBoss);
	} // PlayBoss()

	public void PauseMusic() {
		if (musicPaused) return;
		musicSource.Pause();
		musicPaused = true;
	} // PauseMusic()

	public void UnpauseMusic() {
		if (!musicPaused) return;
		musicPaused = false;
		musicSource.Play();
	} // UnpauseMusic()
} // Audio
