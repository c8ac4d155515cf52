using UnityEngine;
using UnityEngine.SceneManagement;
using RenneVan;

/// <summary>
/// The sound and music settings (slider values, 0 is off), saved in PlayerPrefs. The "EnableSound" and "EnableMusic"
/// messages change them; a setting at 0 mutes the sounds, or the music (events named mus_...), of the loaded sound banks.
/// </summary>
public class OptionsManager : Singleton<OptionsManager>
{
	#region Members
	private const string SOUNDS_KEY = "SoundsActive";
	private const string MUSIC_KEY = "MusicActive";
	private const string MUSIC_PREFIX = "mus_";
	#endregion

	#region Properties
	public float SoundsActive { get; private set; }
	public float MusicActive { get; private set; }
	#endregion

	#region Unity
	public override void Awake()
	{
		m_DontDestroyOnLoad = true;
		base.Awake();
		SoundsActive = PlayerPrefs.GetFloat(SOUNDS_KEY, 1f);
		MusicActive = PlayerPrefs.GetFloat(MUSIC_KEY, 1f);
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void Start()
	{
		ApplyToBanks();
	}

	public override void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
		base.OnDestroy();
	}

	private void OnSceneLoaded(Scene i_Scene, LoadSceneMode i_Mode)
	{
		ApplyToBanks();
	}
	#endregion

	#region Messages
	private void EnableSound(float i_Value)
	{
		SoundsActive = i_Value;
		PlayerPrefs.SetFloat(SOUNDS_KEY, i_Value);
		PlayerPrefs.Save();
		ApplyToBanks();
	}

	private void EnableMusic(float i_Value)
	{
		MusicActive = i_Value;
		PlayerPrefs.SetFloat(MUSIC_KEY, i_Value);
		PlayerPrefs.Save();
		ApplyToBanks();
	}
	#endregion

	/// <summary>Mutes or unmutes each sound event of the live banks after its setting.</summary>
	private void ApplyToBanks()
	{
		foreach (AudioEventBase l_Event in FindObjectsOfType<AudioEventBase>())
		{
			bool l_Mute = (l_Event.m_EventName.StartsWith(MUSIC_PREFIX) ? MusicActive : SoundsActive) <= 0f;
			if (l_Event.m_Mute != l_Mute)
			{
				l_Event.Mute(l_Mute);
			}
		}
	}
}
