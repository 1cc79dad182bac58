/*
 * Keeps one background-music player alive for the whole game and exposes static controls for
 * music, mute and volume. The singleton GameObject is found or created on demand, carries an
 * AudioListener and survives scene loads. A child "BGM" object holds the AudioSource that every
 * PlayBGM overload ends up driving. Volumes are persisted in PlayerPrefs and re-read on each
 * getter call. The static DisableBGM flag stops or replays music to follow whether the client
 * reports outside media playing, which Update polls every frame.
 */
using UnityEngine;

public class AudioSystem : MonoBehaviour
{
	private static AudioSystem _instance = null;
	/// <summary>
	/// Resolves in three steps: the cached reference, else any AudioSystem already in the scene,
	/// else a new GameObject. On first resolution it adds an AudioListener if missing, renames the
	/// object and marks it DontDestroyOnLoad.
	/// </summary>
	public static AudioSystem Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(AudioSystem)) as AudioSystem;

				if (_instance == null)
				{
					GameObject go = new GameObject();
                    _instance = go.AddComponent<AudioSystem>();
				}

				if (_instance.GetComponent<AudioListener>() == null)
				{
					_instance.gameObject.AddComponent<AudioListener>();
				}

				_instance.gameObject.name = "AudioSystem";

				DontDestroyOnLoad(_instance.gameObject);
			}

			return _instance;
		}
	}
	
	/// <summary>
	/// Resource paths for music clips; PlayBGM takes loaded AudioClip objects, so callers load
	/// these paths themselves.
	/// </summary>
	public static string Sound_BGM_Main = "Sound/bgm_main";
	public static string Sound_BGM_Battle = "Sound/bgm_combat";
	public static string Sound_BGM_BattleWin = "Sound/bgm_battle_win";
	public static string Sound_BGM_BattleLose = "Sound/bgm_battle_lose";
	public static string Sound_BGM_LegionBattle = "Sound/bgm_legionbattle";
	
	private static bool m_bDisableBGM = false;

	private AudioSource m_pobjBGM = null;
	private string m_strBGMName = null;
	
	private static float m_fBGMVolume = 0;
	private static float m_fSFXVolume = 0;

	void Awake()
	{
		// Whichever object Instance resolves to is kept; any other AudioSystem, for example one in
		// a later scene, destroys its own GameObject at once so only one listener and one BGM
		// source remain.
		if (Instance != this)
		{
			DestroyImmediate(this.gameObject);
		}
    }
	
	/// <summary>
	/// Creates the BGM child source up front (PlayBGM also creates it lazily). If outside media is
	/// already playing, it sets DisableBGM, which calls Stop on the still empty source.
	/// </summary>
	public void Init()
	{
		if (Instance.m_pobjBGM == null)
		{
			GameObject bgm = new GameObject();
			bgm.transform.parent = Instance.transform;
			Instance.m_pobjBGM = bgm.AddComponent<AudioSource>();
			bgm.name = "BGM";
			
			if (GameClient.Instance.Utils.MediaIsOutsidePlaying())
            {
                DisableBGM = true;
			}
		}
	}

    void Update()
    {
        // The setter is only invoked on a transition. Outside playback ending replays the current
        // clip, and outside playback starting stops it.
        bool isMusicPlaying = GameClient.Instance.Utils.MediaIsOutsidePlaying();
        if (DisableBGM && !isMusicPlaying)
        {
            DisableBGM = false;
        }
        else if (!DisableBGM && isMusicPlaying)
        {
            DisableBGM = true;
        }
    }
	
	/// <summary>
	/// The setter acts even when the value is unchanged, so assigning false always restarts the
	/// held clip from the beginning.
	/// </summary>
	public static bool DisableBGM
	{
		get
		{
			return m_bDisableBGM;
		}
		set
		{
			m_bDisableBGM = value;
			if (value)
			{
                AudioSystem.Stop();
            }
			else
			{
				// Replays whatever clip the source still holds, looping. A null clip, or no source
				// yet, ends in Stop instead.
				AudioSystem.PlayBGM(Instance.m_pobjBGM != null ? Instance.m_pobjBGM.clip : null);
			}
		}
	}
	
	public static float BGMVolume
	{
		get
		{
			// Default is 1 when nothing was saved. The cached field is overwritten on every read,
			// so the setter's change check compares against the last value read or written.
			m_fBGMVolume = PlayerPrefs.GetFloat("BGMVolume", 1f);
			return m_fBGMVolume;
		}
		set
		{
			// An unchanged value skips the PlayerPrefs write. Because the cache starts at 0,
			// setting 0 before any read is also skipped.
			if (m_fBGMVolume != value)
			{
				m_fBGMVolume = value;
				PlayerPrefs.SetFloat("BGMVolume", m_fBGMVolume);
				PlayerPrefs.Save();
                if (Instance.m_pobjBGM != null)
                {
                    Instance.m_pobjBGM.volume = m_fBGMVolume;
                }
			}
		}
	}
	
	public static float SFXVolume
	{
		get
		{
			m_fSFXVolume = PlayerPrefs.GetFloat("SFXVolume", 1f);
			// Reading also pushes the saved value into NGUITools.soundVolume, so one read at
			// startup applies the stored UI sound volume.
			NGUITools.soundVolume = m_fSFXVolume ;
			return m_fSFXVolume;
		}
		set
		{
			if (m_fSFXVolume != value)
			{
				m_fSFXVolume = value;
				NGUITools.soundVolume = m_fSFXVolume;
				PlayerPrefs.SetFloat("SFXVolume", m_fSFXVolume);
				PlayerPrefs.Save();
			}
		}
	}
	
	/// <summary>
	/// Records the name that IsPlaying(string) compares against; this overload always loops.
	/// </summary>
	public static void PlayBGM(AudioClip clip, string bgmName)
	{
		Instance.m_strBGMName = bgmName;
		PlayBGM (clip);
	}
	
	public static void PlayBGM(AudioClip clip, string bgmName, bool bLoop)
	{
		Instance.m_strBGMName = bgmName;
		PlayBGM(clip, bLoop);
	}
	
	private static void PlayBGM(AudioClip clip)
	{
		PlayBGM(clip, true);
	}
	
	/// <summary>
	/// Ensures the source exists; a null clip stops playback without clearing the stored clip or
	/// name. Otherwise it assigns clip, loop flag and the persisted volume, then starts after 0.1
	/// s.
	/// </summary>
	private static void PlayBGM(AudioClip clip, bool bLoop)
	{
		if (Instance.m_pobjBGM == null) 
		{
			GameObject bgm = new GameObject();
			bgm.transform.parent = Instance.transform;
			Instance.m_pobjBGM = bgm.AddComponent<AudioSource>();
			bgm.name = "BGM";
		}
		
		if (clip == null)
		{
			Instance.m_pobjBGM.Stop();
			return;
		}
		
		Instance.m_pobjBGM.clip = clip;
		Instance.m_pobjBGM.loop = bLoop;
		
		Instance.m_pobjBGM.volume = BGMVolume;
		Instance.m_pobjBGM.PlayDelayed(0.1f);
		// Pausing right away keeps the clip assigned, so clearing DisableBGM later can replay it.
		if (DisableBGM)
			Instance.m_pobjBGM.Pause();
	}

	public static bool IsPlaying()
	{
		bool bIsPlay = false;
		if (Instance.m_pobjBGM != null)
		{
			bIsPlay = Instance.m_pobjBGM.isPlaying;
		}
		
		return bIsPlay;
	}

	public static bool IsPlaying(string bgmName)
	{
		// True only while the source plays and bgmName equals the last name passed to a public
		// PlayBGM; null or empty names give false.
		return IsPlaying() && !string.IsNullOrEmpty(bgmName) && bgmName.Equals(Instance.m_strBGMName);
	}

	public static void Stop()
	{
		if (Instance.m_pobjBGM != null)
			Instance.m_pobjBGM.Stop();
	}
	
	/// <summary>
	/// Sets the global listener volume; it is not persisted and is separate from BGMVolume and
	/// SFXVolume.
	/// </summary>
	public static void SetVolume(float volume)
	{
		AudioListener.volume = volume;
	}
}
