/*
 * Keeps one audio object alive across scenes that plays looping background music and short sound
 * effects. The Instance getter creates it on first use and loads the music clip at once. The
 * effect clips and pool caps load a frame later in a coroutine, so effects can be played only
 * after it has run. Each effect type reuses a capped pool of child AudioSources. Music keeps one
 * looping child AudioSource per track, and SwitchMusic, the stop fades and the fade-ins share
 * _currentMusic and _pausedMusicTime. The allow flags gate playback, and music requested while the
 * object is inactive waits in a queue until OnEnable.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class SoundEffectsController : MonoBehaviour
{
	/// <summary>
	/// Playback position that StopMusicFade saves and both EnableMusicFadeIn overloads restore;
	/// SwitchMusic resets it to 0 so a new track starts from its beginning.
	/// </summary>
	private float _pausedMusicTime = 0;
	/// <summary>
	/// Single instance created lazily by Instance; Awake keeps its GameObject across scene loads.
	/// </summary>
	private static SoundEffectsController _instance;
	/// <summary>
	/// Second gate beside _musicAllowed: EnableMusic, OnEnable and SwitchMusic start music only
	/// while it is true.
	/// </summary>
	public bool isMusic = true;
	private Dictionary<SoundEffectsTypes, AudioClip> soundEffects = new Dictionary<SoundEffectsTypes, AudioClip> (); 
	private Dictionary<MusicTypes, AudioClip> audioClips = new Dictionary<MusicTypes, AudioClip> (); 
	private MusicTypes _currentMusic;
	/// <summary>
	/// Pool cap per effect type, filled by LoadSoundsCoroutine; PlayEffect and
	/// CreateNewAudioSourceEffect index it directly, so every effect that is played needs an entry
	/// here.
	/// </summary>
	private Dictionary<SoundEffectsTypes, int> _effectsMaxCount = new Dictionary<SoundEffectsTypes, int> ();
	private Dictionary<SoundEffectsTypes, float> _effectsVolume = new Dictionary<SoundEffectsTypes, float> ();
	/// <summary>
	/// Pooled AudioSources created so far for each effect type; StopEffect, PauseEffect and the
	/// pause-all methods act only on entry [0].
	/// </summary>
	private Dictionary<SoundEffectsTypes, ArrayList> _effectsInstantiated = new Dictionary<SoundEffectsTypes, ArrayList> ();
	/// <summary>
	/// One source per track, created by the first SwitchMusic to that track and reused on later
	/// switches back to it.
	/// </summary>
	private Dictionary<MusicTypes, AudioSource> _musicInstantiated = new Dictionary<MusicTypes, AudioSource> ();
	/// <summary>
	/// Tracks requested while the GameObject was inactive, started in order by OnEnable.
	/// </summary>
	private Queue<MusicTypes> _toStartMusic = new Queue<MusicTypes> ();
	private bool _effectsAllowed = true;
	private bool _musicAllowed = true;
	/// <summary>
	/// Number of 0.1 volume steps in each fade, so full music volume is 5 × 0.1 = 0.5.
	/// </summary>
	private const int MUSIC_VOLUME = 5;

	private SoundEffectsController ()
	{
	}

	//возвращаем инстанс контроллера
	public static SoundEffectsController Instance
	{
		get 
		{
			// AddComponent runs Awake at once, so DontDestroyOnLoad already applies before
			// LoadSounds starts its coroutine.
			if (_instance == null) {
				GameObject container = new GameObject ();
				_instance = container.AddComponent<SoundEffectsController> ();
				container.name = "SoundEffectsContainer";
				_instance.LoadSounds ();
			}
			return _instance;
		}
	}

	private List<SoundEffectsTypes> _pausedEffects;

	void Awake ()
	{
		DontDestroyOnLoad (gameObject);
	}

	private void LoadSounds(){
		audioClips.Add (MusicTypes.Main, Resources.Load ("Sounds/main_music") as AudioClip);
		StartCoroutine (LoadSoundsCoroutine ());
	}

	public IEnumerator LoadSoundsCoroutine(){
		// Effect tables stay empty until the end of this frame. ButtonClick and StonePress load
		// the same clip but keep separate pools.
		yield return new WaitForEndOfFrame ();
		soundEffects.Add (SoundEffectsTypes.ButtonClick, Resources.Load ("Sounds/stone_press") as AudioClip);
		soundEffects.Add (SoundEffectsTypes.GameOver, Resources.Load ("Sounds/game_over") as AudioClip);
		soundEffects.Add (SoundEffectsTypes.StonePress, Resources.Load ("Sounds/stone_press") as AudioClip);
		// A cap of 0 means playing None never creates a source.
		_instance._effectsMaxCount [SoundEffectsTypes.None] = 0;
		_instance._effectsMaxCount [SoundEffectsTypes.ButtonClick] = 3;
		_instance._effectsMaxCount [SoundEffectsTypes.GameOver] = 3;
		_instance._effectsMaxCount [SoundEffectsTypes.StonePress] = 5;
	}

	private void OnEnable ()
	{
		// Coroutines cannot start on an inactive object, so queued tracks are started here; each
		// one dequeued gets its own SwitchMusic and the queue ends empty.
		if (isMusic && _toStartMusic.Count > 0) {
			do {
				MusicTypes music = _toStartMusic.Dequeue ();
				Debug.Log ("Start music from queue [" + name + "]");
				StartCoroutine (SwitchMusic (music));
			} while (_toStartMusic.Count > 0);
		}
	}

	// включаем музыку
	public void EnableMusic ()
	{
		// The flag is set before the fade starts, so a StopMusicFade still running ends at its
		// next step.
		_musicAllowed = true;
		if (isMusic) {
			StartCoroutine (EnableMusicFadeIn ());
		}
	}

	public void EnableMusic (AudioSource source)
	{
		_musicAllowed = true;
		if (isMusic) {
			StartCoroutine (EnableMusicFadeIn (source));
		}
	}

	// включаем эффекты
	public void EnableEffects ()
	{
		_effectsAllowed = true;
	}

	IEnumerator EnableMusicFadeIn ()
	{
		// Resumes the current track from the saved position, raising volume through 0.1, 0.2 … 0.5
		// with 0.1 s between steps. Nothing happens if no source exists yet for _currentMusic.
		if (_musicInstantiated.ContainsKey (_currentMusic)) {
			_musicInstantiated [_currentMusic].time = _pausedMusicTime;
			_musicInstantiated [_currentMusic].Play ();
			_musicInstantiated [_currentMusic].mute = false;
			for (int i = 1; i <= MUSIC_VOLUME; i ++) {
				_musicInstantiated [_currentMusic].volume = i * 0.1f;
				yield return new WaitForSeconds (0.1f);
			}
			if (!_musicAllowed) yield break;
		} 
	}

	IEnumerator EnableMusicFadeIn (AudioSource source)
	{
		// Same fade-in on a caller's source, ending early if _musicAllowed is cleared between
		// steps; the source then keeps the volume it had reached.
		source.time = _pausedMusicTime;
		source.Play ();
		source.mute = false;
		for (int i = 1; i <= MUSIC_VOLUME; i ++) {
			source.volume = i * 0.1f;
			yield return new WaitForSeconds (0.1f);
			if (!_musicAllowed) yield break;
		}
	}

	// отключаем эффекты
	public void DisableEffects ()
	{
		_effectsAllowed = false;
	}

	// отключаем музыку
	public void DisableMusic ()
	{
		// Clearing the flag first makes a running fade-in stop and lets the fade-out below run to
		// its end.
		_musicAllowed = false;
		StopMusic ();
	}

	public void ChangeMusicVolume (float volumeLevel)
	{
		StartCoroutine (SmoothlyChangeVolume (volumeLevel));
	}

	IEnumerator SmoothlyChangeVolume (float volumLevel)
	{
		// Adjusts the music sources one after another, moving each by 0.1 every 0.2 s until it
		// reaches or crosses the target. Example: from 0.5 toward 0.25 it sets 0.4, 0.3 and 0.2,
		// then stops below the target.
		foreach (KeyValuePair<MusicTypes, AudioSource> entry in _musicInstantiated) {
			if (entry.Value.volume >= volumLevel) {
				while (entry.Value.volume > volumLevel) {
					entry.Value.volume -= 0.1f;
					yield return new WaitForSeconds (0.2f);
				}
			} else {
				while (entry.Value.volume < volumLevel) {
					entry.Value.volume += 0.1f;
					yield return new WaitForSeconds (0.2f);
				}
			}
		}
	}

	public void StopMusic ()
	{
		StartCoroutine (StopMusicFade ());
	}

	public void StopMusic (AudioSource source)
	{
		StartCoroutine (StopMusicFade (source));
	}

	IEnumerator StopMusicFade ()
	{
		// Saves the current track's position first so EnableMusic can resume from it. Each source
		// with volume above 0 then fades through 0.4 … 0.1 before being stopped and muted. If
		// _musicAllowed turns true mid-fade, the coroutine ends and the remaining sources keep
		// playing.
		if (_musicInstantiated.ContainsKey (_currentMusic)) {
			_pausedMusicTime = _musicInstantiated [_currentMusic].time;
		}
		foreach (KeyValuePair<MusicTypes, AudioSource> entry in _musicInstantiated) {
			if (entry.Value.volume > 0) {
				for (int i = MUSIC_VOLUME - 1; i > 0; i --) {
					entry.Value.volume = i * 0.1f;
					yield return new WaitForSeconds (0.1f);
					if (_musicAllowed) yield break;
				}
			}
			entry.Value.Stop ();
			entry.Value.volume = 0;
			entry.Value.mute = true;
		}
	}

	IEnumerator StopMusicFade (AudioSource source)
	{
		// Fades through 0.4 … 0.1, stops the source and leaves its volume at 1 for its next play.
		if (source.volume > 0) {
			for (int i = MUSIC_VOLUME - 1; i > 0; i --) {
					source.volume = i * 0.1f;
					yield return new WaitForSeconds (0.1f);
			}
		}
		source.Stop ();
		source.volume = 1;
	}

	public void PlayMusic (MusicTypes music)
	{
		// Unknown tracks are only logged. An inactive object queues the track for OnEnable instead
		// of starting a coroutine.
		if (audioClips.ContainsKey (music)) {
			if (gameObject.activeInHierarchy) {
				StartCoroutine (SwitchMusic (music));
			} else {
				Debug.Log ("Add to queue [" + music + "]");
				_toStartMusic.Enqueue (music);
			}
		} else {
			Debug.LogWarning ("Audio clip [" + music + "] not found");
		}
	}
	public void PlayEffectDelay (SoundEffectsTypes effect, float time){
		StartCoroutine (WaitForEffect(effect, time));
	}

	private IEnumerator WaitForEffect(SoundEffectsTypes effect, float time){
		yield return new WaitForSeconds (time);
		PlayEffect (effect);
	}

	public void PlayEffect (SoundEffectsTypes effect)
	{
		PlayEffect (effect, false, 0, 1);
	}

	public AudioClip GetAudioClip(SoundEffectsTypes effect){
		// Valid only after LoadSoundsCoroutine has added the clip for this effect.
		return soundEffects[effect];
	}

	public void PlayEffect (SoundEffectsTypes effect, bool loop, float time = 0, float volume = 1)
	{
		if (!_effectsInstantiated.ContainsKey (effect)) {
			_effectsInstantiated [effect] = new ArrayList ();
		}
		int index = -1;

		// Takes the first idle pooled source; null entries are skipped.
		for (int i = 0; i < _effectsInstantiated[effect].Count; i ++) {
			if (_effectsInstantiated [effect] [i] != null) {
				AudioSource source = (AudioSource)_effectsInstantiated [effect] [i];
				if (!source.isPlaying) {
					index = i;
					break;
				}
			}
		}

		// If every pooled source is busy, a new one is added up to the cap. Example: with a cap of
		// 3 and three ButtonClick sources playing, index stays -1 and the click is dropped.
		if (index == -1 && _effectsInstantiated[effect].Count < _effectsMaxCount[effect]) {
			index = CreateNewAudioSourceEffect (effect);
		}

		// если все условия соблюдены - проигрываем эффект
		if (index != -1) {
			AudioSource source = (AudioSource)_effectsInstantiated [effect] [index];
			// With effects disabled, a free source is still found or created but stays silent.
			if (_effectsAllowed) {
				source.loop = loop;
				source.time = time;
				source.volume = volume;
				source.Play ();
			}
		}
	}

	public void StopEffect (SoundEffectsTypes effect)
	{
		// Only the first pooled source is stopped; other copies of the same effect keep playing.
		if (_effectsInstantiated.ContainsKey (effect) && _effectsInstantiated [effect].Count > 0 && _effectsInstantiated [effect] [0] != null) {
			AudioSource source = (AudioSource)_effectsInstantiated [effect] [0];
			if (source.isPlaying) {
				source.Stop ();
			}
		} else {
			Debug.LogWarning ("Effect [" + effect.ToString () + "] not found in Instantiated for STOPPING");
		}
	}

	public void PauseAllEffects ()
	{
		// The paused list is rebuilt on each call and records a type only if its first source was
		// playing, so UnPauseAllEffects resumes just those types.
		_pausedEffects = new List<SoundEffectsTypes> ();
		foreach (KeyValuePair<SoundEffectsTypes, ArrayList> source in _effectsInstantiated) {
			if (source.Value.Count > 0 && source.Value [0] != null) {
				AudioSource src = (AudioSource)source.Value [0];
				if (src.isPlaying) {
					src.Pause ();
					_pausedEffects.Add (source.Key);
				}
			}
		}
	}

	public void UnPauseAllEffects ()
	{
		foreach (SoundEffectsTypes effect in _pausedEffects) {
			AudioSource src = (AudioSource)_effectsInstantiated [effect] [0];
			src.Play ();
		}
	}

	public void PauseEffect (SoundEffectsTypes effect)
	{
		if (_effectsInstantiated.ContainsKey (effect) && _effectsInstantiated [effect].Count > 0 && _effectsInstantiated [effect] [0] != null) {
			AudioSource source = (AudioSource)_effectsInstantiated [effect] [0];
			if (source.isPlaying) {
				source.Pause ();
			}
		} else {
			Debug.LogWarning ("Effect [" + effect.ToString () + "] not found in Instantiated for STOPPING");
		}
	}

	IEnumerator SwitchMusic (MusicTypes music)
	{
		_pausedMusicTime = 0;
		// The current track fades from 0.4 down to 0.1 (MUSIC_VOLUME − 1 steps) before all tracks
		// are stopped and muted.
		if (_currentMusic != MusicTypes.None &&
			_musicInstantiated[_currentMusic].volume > 0 &&
			!_musicInstantiated[_currentMusic].mute) {
			for (int i = MUSIC_VOLUME - 1; i > 0; i --) {
				_musicInstantiated[_currentMusic].volume = i * 0.1f;
				yield return new WaitForSeconds (0.1f);
			}
		}
		// Every music source is stopped and muted, not only the current one, so no two tracks
		// overlap.
		foreach (KeyValuePair<MusicTypes, AudioSource> entry in _musicInstantiated) {
			entry.Value.Stop ();
			entry.Value.mute = true;
		}

		if (!_musicInstantiated.ContainsKey (music) && audioClips.ContainsKey (music)) {
			CreateNewAudioSourceMusic (music);
		}

		if (_musicInstantiated.ContainsKey(music)) {
			_musicInstantiated [music].volume = 0;
			_musicInstantiated [music].mute = false;
			_musicInstantiated [music].loop = true;
			_musicInstantiated [music].playOnAwake = false;
			// With music disabled, the track is still prepared at volume 0 and recorded as
			// current, so a later EnableMusic fades it in.
			if (_musicAllowed && isMusic) {
				_musicInstantiated [music].Play ();
				for (int i = 1; i <= MUSIC_VOLUME; i ++) {
					_musicInstantiated [music].volume = i * 0.1f;
					yield return new WaitForSeconds (0.1f);
				}
			}
			_currentMusic = music;
		}
	}

	// создаем новый объект для эффекта с нужными нам параметрами для него
	// даем базовые параметры и клип
	// клип прикрепляется через объект SoundEffects, так как хранить их будем там
	private int CreateNewAudioSourceEffect (SoundEffectsTypes effect)
	{
		// The returned value is the new source's position in the pool, or -1 when the cap is
		// already reached.
		if (_effectsInstantiated [effect].Count >= _effectsMaxCount [effect]) {
			return -1;
		}

		GameObject source = new GameObject ();
		source.name = effect.ToString ();
		// Parenting under the controller keeps the source alive with it across scene loads.
		source.transform.parent = transform;
		AudioSource tmp = source.AddComponent<AudioSource> ();
		tmp.clip = soundEffects [effect];
		if (_effectsVolume.ContainsKey (effect)) {
			tmp.volume = _effectsVolume [effect];
		}
		_effectsInstantiated [effect].Add (tmp);
		return _effectsInstantiated [effect].Count - 1;
	}

	// почти тоже самое что с эффектами
	// но дополнительно запоминаем, чей это клип - с кем его ассоциировать
	private void CreateNewAudioSourceMusic (MusicTypes music)
	{
		// Music has no cap: one source per track, stored under its key.
		GameObject source = new GameObject ();
		source.name = music.ToString ();
		source.transform.parent = transform;
		AudioSource tmp = source.AddComponent<AudioSource> ();
		tmp.clip = audioClips [music];
		_musicInstantiated [music] = tmp;
	}
}
