/*
 * Plays all game audio from one instance reached through the static inst. GUI and board effects go
 * through PlaySfx, which reuses an idle source from a pool on AudioSoruceHolder or adds one. Cube
 * effects play on a source the caller supplies and are tracked in activeSfx, where each new clip
 * can lower competing cubes to SFX_DIM_VOLUME. Music runs on audioSourceBGM: PlayBGM stores the
 * wanted track in nextBGM and either switches at once or lets the FadeOut coroutine start it once
 * the volume reaches zero. Clip arrays are indexed by casting enum ids, so array order must follow
 * enum order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class AudioManager : MonoBehaviour {
	public AudioClip[] cubeSfx;
	public AudioClip[] bgm;
	public AudioClip[] guiSfx;
	public AudioClip[] boardSfx;
	public GameObject  AudioSoruceHolder;
	
	
	/// <summary>
	/// INTERNAL
	/// </summary>
	BGM			nextBGM		= BGM.NONE;
	
	// Dictionary of audio sources and their current on/off audio clip
	Dictionary<AudioSource,AudioClip>	activeSfx = new Dictionary<AudioSource, AudioClip>();
	// List of audio sources to remove from activeSfx
	List<AudioSource> removeKeys     = new List<AudioSource>();
	
	/// <summary>
	/// Pool filled by PlaySfx; nothing here removes entries, so it grows to the most effects that
	/// have overlapped at once.
	/// </summary>
	List<AudioSource>	audioList	= new List<AudioSource>();
	
	/// <summary>
	/// Dimming only lowers volume; Play resets it to 1 or 0 on the source's next start.
	/// </summary>
	float SFX_DIM_VOLUME = 0.25f;
	
	/// <summary>
	/// Happy clips not yet drawn this round; RandNextHappy removes one per random draw.
	/// </summary>
	List<AudioClip> happySfxRandList 	= new List<AudioClip>();
	AudioClip		currentHappySfx      = null;
	
	/// <summary>
	/// Appends without clearing, so it must run only on an empty list, as RandNextHappy does; it
	/// must also fill the list before the first random draw.
	/// </summary>
	public void	ResetHappySfxRandList()
	{
		happySfxRandList.Add(cubeSfx[(int)CUBE_SFX.HAPPY1]);
		happySfxRandList.Add(cubeSfx[(int)CUBE_SFX.HAPPY2]);
		happySfxRandList.Add(cubeSfx[(int)CUBE_SFX.HAPPY3]);
		happySfxRandList.Add(cubeSfx[(int)CUBE_SFX.HAPPY4]);
		happySfxRandList.Add(cubeSfx[(int)CUBE_SFX.HAPPY5]);
	}
	
	/// <summary>
	/// Draws without repeats: the first five random calls return each happy clip once, the fifth
	/// empties and refills the list, and the sixth may repeat any clip. With random false it
	/// returns the last draw, null before any.
	/// </summary>
	public AudioClip RandNextHappy(bool random)
	{	
		if(random){
			int randId = Random.Range(0,happySfxRandList.Count);
			currentHappySfx = happySfxRandList[randId];
			
			//remove used from the list
			happySfxRandList.RemoveAt(randId);
			
			if(happySfxRandList.Count==0){
				ResetHappySfxRandList();
			}
		}
		return currentHappySfx;
	}
	
	/// <summary>
	/// Keeping the object across scene loads lets the pools, activeSfx and the music source persist
	/// between scenes.
	/// </summary>
	void  Awake()
	{
		inst = this;
		DontDestroyOnLoad(gameObject);
	}
	
	#region alernative play sfx by list
	
	
	/// <summary>
	/// Muted sound is applied as volume 0 rather than by skipping playback.
	/// </summary>
	void	PlaySfx(AudioClip clip, float delay)
	{
		AudioSource audioSource = audioList.Find(m => (!m.isPlaying));
		if (audioSource == null) {
			audioSource = AudioSoruceHolder.AddComponent<AudioSource>();	
			audioList.Add(audioSource);
		}
		audioSource.clip = clip;
		audioSource.loop = false;
		audioSource.volume = GameSetting.inst.soundOn ? 1 : 0;
		if(delay>0){
			audioSource.PlayDelayed(delay);
		}else{
			audioSource.Play();
		}
	}

	public	void	PlayGUISfx(GUI_SFX clip,float delay = 0.0f)
	{
		int sfxIndex = (int)clip;
		PlaySfx(guiSfx[sfxIndex],delay);
	}
	
	public	void	PlayBoardSfx(BOARD_SFX clip,float delay = 0.0f)
	{
		int sfxIndex = (int)clip;
		PlaySfx(boardSfx[sfxIndex],delay);
	}
	#endregion
	
	
	/// <summary>
	/// A busy or disabled source ignores the call, which is why callers stop the source first.
	/// </summary>
	void	Play(AudioSource audioSource, AudioClip clip, bool loop)
	{
		if(audioSource!=null && audioSource.enabled && !audioSource.isPlaying )
		{
			audioSource.clip = clip;
			audioSource.loop = loop;
			audioSource.volume = GameSetting.inst.soundOn ? 1 : 0;
			if(audioSource.enabled){
				audioSource.Play();
			}
		}
	}
	
	public	void	PlayCubeSfx(AudioSource audioSource, CUBE_SFX id)
	{
		PlayCubeSfx( audioSource, cubeSfx[(int)id] );
	}
	
	bool	isHappySfx(AudioClip clip)
	{
		return isClipSfx(clip, CUBE_SFX.HAPPY1) || isClipSfx(clip, CUBE_SFX.HAPPY2) || isClipSfx(clip, CUBE_SFX.HAPPY3) || isClipSfx(clip, CUBE_SFX.HAPPY4) || isClipSfx(clip, CUBE_SFX.HAPPY5);
	}
	
	bool	isClipSfx(AudioClip clip, CUBE_SFX id)
	{
		return clip == cubeSfx[(int)id];
	}

	public	void	PlayCubeSfx(AudioSource audioSource, AudioClip clip)
	{
		// While EXCITED plays, the new clip is dropped entirely: nothing is recorded or dimmed.
		if(audioSource.isPlaying)
		{
			//except excited, we dont stop it or the cube may start from 1 scale to quickly
			if(! isClipSfx(audioSource.clip,CUBE_SFX.EXCITED)){
				audioSource.Stop();
			}else{
				return;
			}
		}
		
		Play(audioSource,clip, false);
		
		// Recorded even if Play ignored the source.
		activeSfx[ audioSource ] = clip;
		
		bool isHappySfx = this.isHappySfx( clip );
		// This runs after Play because Play resets volume. For new clip C and another playing
		// source K: C happy dims K unless K is happy or excited; otherwise K idle dims K; C idle
		// with K not idle dims this source; K happy with C not excited dims this source. For
		// example, happy C while K plays IDLE at 1.0 sets K to 0.25.
		foreach(var key in activeSfx.Keys){
			if(key==audioSource)
			{
				//dont reset this source
				continue;
			}
			else	if(key==null)
			{
				// Unity's overloaded equality makes a destroyed source equal null.
				removeKeys.Add(key);
				continue;
			}
			
			if(key.isPlaying){
				if(isHappySfx){
					//happy will dim all others which are !happyperp.sfx(anti parp/boing bounce)
					if(!this.isHappySfx(key.clip) && !isClipSfx(key.clip,CUBE_SFX.EXCITED)){
						if(key.volume > SFX_DIM_VOLUME){
							key.volume = SFX_DIM_VOLUME;
						}
					}
				}else{
					//if candy is not happy
					if(isClipSfx(key.clip,CUBE_SFX.IDLE)){	//idle dim all others
						if(key.volume > SFX_DIM_VOLUME){
							key.volume = SFX_DIM_VOLUME;
						}
					}else if(isClipSfx(clip,CUBE_SFX.IDLE)){	//idle dim all others
						//if this is idle, but is not the same cube as key, we dim
						if(!isClipSfx(key.clip,CUBE_SFX.IDLE) && audioSource.volume>SFX_DIM_VOLUME){
							audioSource.volume = SFX_DIM_VOLUME;
						}
					}else if(this.isHappySfx(key.clip) && !isHappySfx && audioSource.volume>SFX_DIM_VOLUME && !isClipSfx(clip,CUBE_SFX.EXCITED)){
						//keys clip is currently happy, and isHappySfx is false means not happy
						audioSource.volume = SFX_DIM_VOLUME;
					}
				}
				
				continue;		//keep it active
			}else{
				//remove it , it is not active
				removeKeys.Add(key);
			}
		}
		
		//remove keys that are no longer active
		if(removeKeys.Count>0){
			// Removal waits until here because changing a Dictionary while enumerating its Keys
			// throws InvalidOperationException.
			foreach(var key in removeKeys){
				activeSfx.Remove( key );		
			}
			removeKeys.Clear();
		}
	}
	
	public	void	PlayBGM(BGM id, bool toFade = true)
	{
		// Repeating the requested track doesn't restart it.
		if(nextBGM!=id){
			if(!toFade || !FadeOutBGM())
			{
				audioSourceBGM.Stop();
				audioSourceBGM.volume = 1;
				Play (audioSourceBGM, bgm[(int)id],true);
				// Play applied the sound setting; music follows the music setting instead.
				audioSourceBGM.volume = GameSetting.inst.musicOn ? 1 : 0;
				
			}
			// Stored after FadeOutBGM, which clears nextBGM, so the running fade starts this track
			// once silent.
			nextBGM = id;
		}
		
	}
	
	/// <summary>
	/// Fades only a source playing at exactly volume 1, so it returns false when music is muted or
	/// a fade has already lowered it. Clearing nextBGM makes a fade called directly end in silence.
	/// </summary>
	public bool  FadeOutBGM()
	{
		nextBGM = BGM.NONE;
		if (audioSourceBGM != null && audioSourceBGM.volume == 1 && audioSourceBGM.isPlaying) {
			StartCoroutine(FadeOut(audioSourceBGM));
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// t grows 0.7 per second, and each frame moves volume toward 0 by t squared. At 60 fps the
	/// first step removes about 0.014 percent; after about 1.43 seconds t reaches 1 and volume is
	/// forced to 0.
	/// </summary>
	IEnumerator FadeOut(AudioSource audioSource) {
		float t = 0.0f;
		while (audioSource.volume > 0) {
			t += Time.deltaTime * 0.7f;
			if (t < 1.0f) {
				audioSource.volume = Mathf.Lerp(audioSource.volume, 0.0f, t*t);
			}
			else {
				audioSource.volume = 0.0f;
				t = 1.0f;
			}
			yield return 0;
		}
		audioSource.Stop ();
		// Back at 1 so FadeOutBGM can fade this source again.
		audioSource.volume = 1;
		
		if(nextBGM != BGM.NONE){
			Play(audioSource,bgm[(int)nextBGM],true);
			if(audioSource == audioSourceBGM){
				audioSource.volume = GameSetting.inst.musicOn ? 1 : 0;
			}
		}
	}

	public	AudioSource	audioSourceBGM;
	
	public	static	AudioManager	inst;
}
