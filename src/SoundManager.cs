/*
 * Plays looping background music and short sound effects through AudioSources that Awake adds to
 * this GameObject: five effect channels and two music sources. Music is looked up by label in a
 * dictionary built from the serialized list. PlayBGM runs a coroutine that fades the current
 * source out, switches to the other source (or to one already holding the clip), then fades the
 * new clip in toward its listed volume. _state records playing, paused or stopped for the resume,
 * pause and focus logic, apart from each source's own isPlaying. An effect takes the first idle
 * channel, or else replaces a busy one chosen by priority and start time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class SoundManager : Manager<SoundManager>
{
	#region Members

	
	private const int _sfxChannelsNumber = 5;
	private const int _bgmChannelsNumber = 2;
	
	public BackgroundMusicList _backgroundMusicList;
	
	/// <summary>
	/// Maps each BackgroundMusicLabel to its list entry; BuildDictionary fills it in Awake.
	/// </summary>
	private Dictionary<string, BGMData> _dictionary;	
		
	public bool _enableBGM = true;
	public bool _enableSFX = true;
	
	public float _sfxVolume = 1.0f;
	public float _bgmVolume = 0.5f;
	
	private AudioClip _nextBackgroundMusic;
	private AudioSource[] _bgmSources;
	/// <summary>
	/// The music source that play, pause, stop and fades act on; ChangeBGMSource swaps it between
	/// the two.
	/// </summary>
	private AudioSource _bgmSource;
	private int bgmSourceIndex;
	/// <summary>
	/// Label of the music last started; it stays empty until a PlayBGM fade starts a clip, and
	/// ResumeBGM does nothing while it is empty.
	/// </summary>
	private string _currentBGM = string.Empty;
	
	
	private AudioSource[] _sfxChannel;
	/// <summary>
	/// Time.time when each effect channel was last started; used to pick the oldest busy channel to
	/// replace.
	/// </summary>
	private float[] _sfxChannelTimeStamp;
	
	private BGMState _state;
	
	#endregion
	#region Properties
	
	public bool EnableSFX
	{
		get { return _enableSFX; }
		set { _enableSFX = value; }
	}
	
	public bool EnableBGM
	{
		get { return _enableBGM; }
		set
		{
			// Turning music off stops a playing source, and turning it on plays the clip the
			// source still holds; _state follows in both cases.
			if (_enableBGM && !value)
			{
				if (_bgmSource != null && _bgmSource.isPlaying)
				{
					_bgmSource.Stop();
					_state = BGMState.Stoped;	
				}
			}
			else if (!_enableBGM && value)
			{
				if(_bgmSource != null && _bgmSource.clip != null)
				{
					_bgmSource.Play();
					_state = BGMState.Playing;
				}
			}
			_enableBGM = value;
		}
	}
	
	#endregion
	#region Methods
	public enum BGMState
	{
		Stoped,
		Paused,
		Playing
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		_sfxChannel = new AudioSource[_sfxChannelsNumber];
		_sfxChannelTimeStamp = new float[_sfxChannelsNumber];
		for (int i = 0; i < _sfxChannelsNumber; i++)
		{
			_sfxChannel[i] = this.gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
			// This start volume is replaced by the clip's own volume whenever PlaySoundEffect uses
			// the channel.
			_sfxChannel[i].volume = _sfxVolume;
		}
		
		_bgmSources = new AudioSource[_bgmChannelsNumber];
		for (int i = 0; i < _bgmChannelsNumber; i++)
		{
			_bgmSources[i] = this.gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
			_bgmSources[i].loop = true;
			_bgmSources[i].volume = _bgmVolume;
			_bgmSources[i].playOnAwake = false;
		}
		bgmSourceIndex = 0;
		_bgmSource = _bgmSources[bgmSourceIndex];
		
		// BuildDictionary reads _backgroundMusicList, so that field must be assigned before Awake
		// runs.
		BuildDictionary();
	}
	
	public void SetBGMVolume(float volume)
	{
		// Changes only the current source; a running fade overwrites it each frame, and
		// RestoreBGMVolume puts back the listed volume of the current label.
		_bgmSource.volume = volume;
	}
	
	public void RestoreBGMVolume()
	{
		if(_bgmSource != null && _dictionary.ContainsKey(_currentBGM))
		{
			_bgmSource.volume = _dictionary[_currentBGM].Volume;
		}
	}
	
	/// <summary>
	/// Picks the music source for a new clip: a source already holding that clip (for example one
	/// loaded by PreloadBGM) is reused; otherwise the index moves to the other source, so with two
	/// sources it goes 0, 1, 0.
	/// </summary>
	private void ChangeBGMSource(AudioClip clip)
	{
		 bool found = false;
		
		for(int i = 0; i < _bgmChannelsNumber; i++)
		{
			if(_bgmSources[i].clip == clip)
			{
				bgmSourceIndex = i;
				found = true;
				break;
			}
		}
		if(!found)
		{
			bgmSourceIndex = (bgmSourceIndex + 1) % _bgmChannelsNumber;
		}
		
		_bgmSource = _bgmSources[bgmSourceIndex];
	}
	
	public void BuildDictionary()
	{
		_dictionary = new Dictionary<string, BGMData>();
		
		for(int i = 0 ; i < _backgroundMusicList.BackgroundMusics.Length; i++)
		{
			// Dictionary.Add throws on a duplicate label, so labels in the list must be unique.
			_dictionary.Add(_backgroundMusicList.BackgroundMusics[i].BackgroundMusicLabel, _backgroundMusicList.BackgroundMusics[i]);
		}
	}
	
	public bool BGMExists(string bgm)
	{
		return _dictionary.ContainsKey(bgm);
	}
	
	public bool IsPlayingBGM()
	{
		return _state == BGMState.Playing;
	}
	
	public void ResumeBGM(float fadeTime)
	{
		// Paused music continues on the same source. Any other state, including Playing, starts
		// the label again through PlayBGM. While music is disabled, paused music stays paused.
		if(!string.IsNullOrEmpty(_currentBGM))
		{
			if(_state == BGMState.Paused)
			{
				if(_enableBGM)
				{
					_bgmSource.Play();
					_state = BGMState.Playing;
				}
			}
			else
			{
				PlayBGM(_currentBGM, fadeTime);
			}
		}
	}
	
	public void PreloadBGM(string clipName)
	{
		// Throws KeyNotFoundException for an unknown label; the near-silent Play then Stop loads
		// the clip into the other source ahead of use, so the music playing now goes on.
		AudioClip clip = _dictionary[clipName].BackgroundMusic;
		// ChangeBGMSource will later find this source by its clip when PlayBGM starts the same
		// label.
		AudioSource source = _bgmSources[(bgmSourceIndex + 1) % _bgmChannelsNumber];
		
		source.clip = clip;
		source.loop = true;
		source.volume = 0.001f;
		
		source.Play();
		source.Stop();
	}
	
	public void PlayBGM(string clipName, float fadeTime, bool loop = true)
	{
		if (_enableBGM)
		{
			// Returns at once, and the fade runs as a coroutine over later frames; each call
			// starts its own coroutine.
			StartCoroutine(PlayBGMWithFade(clipName, fadeTime, loop));
		}
	}
	
	public void StopBGM()
	{
		// Stops at once, without the _enableBGM check that the fading overload makes.
		_bgmSource.Stop();
		_state = BGMState.Stoped;
	}
	
	public void PauseBGM()
	{
		_bgmSource.Pause();
		_state = BGMState.Paused;
	}
	
	public void StopBGM(float fadeTime)
	{
		if (_enableBGM)
		{
			StartCoroutine(StopBGMWithFade(fadeTime));
		}
	}
	
	/// <summary>
	/// Lowers the volume linearly from the current label's listed volume to zero, then stops the
	/// source. With fadeTime 2 and volume 0.8, the volume is 0.4 after one second. If nothing is
	/// playing, nothing changes.
	/// </summary>
	IEnumerator StopBGMWithFade(float fadeTime)
	{
		if(_bgmSource.isPlaying)
		{
			float time = fadeTime;
			// With fadeTime 0 or less the loop is skipped and the source stops at once.
			while (time > 0.0f)
			{
				_bgmSource.volume = (time / fadeTime) * _dictionary[_currentBGM].Volume;
				time -= Time.deltaTime;
				yield return null;
			}
	
			_bgmSource.Stop();
			_state = BGMState.Stoped;
		}
	}
	
	IEnumerator PlayBGMWithFade (string clipName, float fadeTime, bool loop)
	{
		// Throws KeyNotFoundException for an unknown label, so callers can check with BGMExists
		// first.
		AudioClip clip = _dictionary[clipName].BackgroundMusic;
		if(clip) //If there wasn't a problem on opening the asset
		{
			float time = 0.0f;
			
 			if(_bgmSource.isPlaying)
			{
				time = fadeTime;
				while (time > 0.0f)
				{
					_bgmSource.volume = (time / fadeTime) * _dictionary[_currentBGM].Volume;
					time -= Time.deltaTime;
					yield return null;
				}
				_bgmSource.Stop();
			}
			
			// The switch comes after the old source has stopped, so the two music sources do not
			// play together.
			ChangeBGMSource(clip);
			
			_currentBGM = clipName;
			_bgmSource.clip = clip;
			_bgmSource.loop = loop;
			// With fadeTime 0 the fade-in loop below is skipped, and this listed volume is the one
			// heard.
			_bgmSource.volume = _dictionary[clipName].Volume;
			_bgmSource.Play();
			_state = BGMState.Playing;
			
			// The fade-in starts at one frame's share. With fadeTime 1, volume 0.6 and deltaTime
			// 0.02, the first frame gets 0.012, rising linearly after that.
			time = Time.deltaTime;
			while (time < fadeTime)
			{
				_bgmSource.volume = (time / fadeTime) * _dictionary[clipName].Volume;
				time += Time.deltaTime;
				
				yield return null;
			}
			
		}
	}
	
	public void StopSFX(SFXData audioToStopData)
	{
		// Stops every channel whose clip matches, since one clip can sit on several channels at
		// once.
		AudioClip audioToStop = audioToStopData.Clip;
		
		for (int i = 0; i < _sfxChannelsNumber; i++)
		{
			if (_sfxChannel[i].clip == audioToStop)
			{
				_sfxChannel[i].Stop();
			}
		}
	}
	
	public bool IsPlaying(SFXData audioData)
	{
		AudioClip audio = audioData.Clip;
		
		// Any channel holding the clip may be the one playing it.
		for (int i = 0; i < _sfxChannelsNumber; i++)
		{
			if (_sfxChannel[i].clip == audio)
			{
				if(_sfxChannel[i].isPlaying)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public void StopAllSFX()
	{
		foreach (var channel in _sfxChannel)
		{
			channel.Stop();
		}
	}
	
	public AudioSource PlaySoundEffect(SFXData audioData, float pitch = 1.0f)
	{
		// Plays the effect once, without looping.
		return PlaySoundEffect(audioData, false, pitch);
	}

	public AudioSource PlaySoundEffect(SFXData audioData, bool loop, float pitch = 1.0f)
	{
		if (_enableSFX)
		{
			if(audioData != null && audioData.Clip != null)
			{
				AudioClip audio = audioData.Clip;
				// One scan does two jobs: the first idle channel is used and returned at once, and
				// until then min_priority_channel_index tracks the busy channel to replace if all
				// five are busy.
				int init_channel_index = 0, min_priority_channel_index = 0;
				
				for (init_channel_index = 0; init_channel_index < _sfxChannelsNumber; init_channel_index++)
				{
					if (!_sfxChannel[init_channel_index].isPlaying)
					{
						_sfxChannel[init_channel_index].pitch = pitch;
						if (loop)
						{
							_sfxChannel[init_channel_index].clip = audio;
							_sfxChannel[init_channel_index].loop = true;
							_sfxChannel[init_channel_index].volume = audioData.Volume;
							_sfxChannel[init_channel_index].Play();
						}
						else
						{
							_sfxChannel[init_channel_index].clip = audio;
							_sfxChannel[init_channel_index].loop = false;
							_sfxChannel[init_channel_index].volume = audioData.Volume;
							_sfxChannel[init_channel_index].Play();
						}
						
						_sfxChannelTimeStamp[init_channel_index] = Time.time;
						return _sfxChannel[init_channel_index];
					}
					
					// A channel becomes the candidate only if its priority value is no higher than
					// the candidate's and it started earlier. Start stamps 3, 1, 2, 5, 4 therefore
					// leave index 1, the oldest.
					if (_sfxChannel[min_priority_channel_index].priority >= _sfxChannel[init_channel_index].priority
						&& _sfxChannelTimeStamp[min_priority_channel_index] > _sfxChannelTimeStamp[init_channel_index])
					{
						min_priority_channel_index = init_channel_index;
					}
				}
				
				// The loop leaves early only by returning, so this holds whenever the code reaches
				// here.
				if (init_channel_index == _sfxChannelsNumber)
				{
					_sfxChannel[min_priority_channel_index].Stop();
					_sfxChannel[min_priority_channel_index].pitch = pitch;
					if (loop)
					{
						_sfxChannel[min_priority_channel_index].clip = audio;
						_sfxChannel[min_priority_channel_index].loop = true;
						_sfxChannel[min_priority_channel_index].volume = audioData.Volume;
						_sfxChannel[min_priority_channel_index].Play();
					}
					else
					{
						_sfxChannel[min_priority_channel_index].clip = audio;
						_sfxChannel[min_priority_channel_index].loop = false;
						_sfxChannel[min_priority_channel_index].volume = audioData.Volume;
						_sfxChannel[min_priority_channel_index].Play();
					}
					
					_sfxChannelTimeStamp[min_priority_channel_index] = Time.time;
					return _sfxChannel[min_priority_channel_index];
				}
			}
		}
		// Null means effects are disabled, or the data or its clip is null.
		return null;
	}
	
	public void OnApplicationPause(bool pause)
	{
		// On return from a pause, music that _state marks as Playing but whose source is not
		// playing is started again.
		if (!pause)
		{
			if (_enableBGM && _bgmSource != null && _state == BGMState.Playing)
			{
				if(!_bgmSource.isPlaying)
				{
					_bgmSource.Play();
				}
			}
		}
	}
		
	#endregion
}
