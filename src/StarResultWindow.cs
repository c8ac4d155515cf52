using UnityEngine;
using DaltaZo;
using TMPro;

/// <summary>
/// The end of a show: the stars the crowd gives (its share of the largest crowd the level's waves allow, against m_StarRatios),
/// kept for the level; a first success gives the level's prop and opens the next level; the animal gains the show's
/// experience. Continue shows the level up, then the ResultPopup (back to the level map, or on to nurture).
/// </summary>
public class StarResultWindow : Window
{
	#region Members
	private const int MAX_WAVE_SPECTATORS = 10;

	[Header("Star Result Window")]
	public TextMeshProUGUI m_LabelTitle;
	public GameObject[] m_Stars;
	public float[] m_StarRatios = { 0.25f, 0.5f, 0.8f };

	private bool m_LevelUp = false;
	#endregion

	#region Unity
	protected override void Start()
	{
		base.Start();

		int l_Level = ProgressionManager.m_CurrentLevel;
		m_LabelTitle.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_MinigameResult_Title).Replace("{0}", (l_Level + 1).ToString());

		int l_Stars = GetStars();
		for (int i = 0; i < m_Stars.Length; ++i)
		{
			m_Stars[i].SetActive(i < l_Stars);
		}

		ProgressionManager l_Progression = Singleton<ProgressionManager>.Instance;
		bool l_FirstSuccess = l_Stars > 0 && l_Progression.GetStarsForLevel(l_Level) == 0;
		if (l_Progression.SaveStarsForLevel(l_Level, l_Stars) && l_Stars == m_StarRatios.Length)
		{
			LevelSelectorWindow.m_AllStarLevel = l_Level;
		}
		if (l_FirstSuccess)
		{
			Singleton<PropsManager>.Instance.AddPropQuantity();
		}
		if (l_Stars > 0 && l_Progression.NextLevelAvailable() && l_Progression.NextLevelGateUnlock())
		{
			l_Progression.SetNextLevel();
		}

		ProgressionManager.SeaAnimal l_Animal = l_Progression.GetSeaAnimal(ProgressionManager.m_CurrentAnimalType);
		int l_AnimalLevel = l_Animal.m_Level;
		l_Animal.GainExp(l_Animal.mCurrent_XP_Progression);
		l_Animal.mCurrent_XP_Progression = 0;
		m_LevelUp = l_Animal.m_Level > l_AnimalLevel;

		Singleton<SaveServerManager>.Instance.SendSaveToServer();
	}
	#endregion

	#region Result
	private int GetStars()
	{
		SpectatorHandler l_Crowd = Singleton<PropsManager>.Instance.m_SpectatorHandler;
		ShowTimeline l_Timeline = FindObjectOfType<TimelineContainer>().m_Timeline;
		// Each wave brings at most MAX_WAVE_SPECTATORS more (PropsManager.CompleteWaveTransition).
		int l_Largest = Mathf.Min(l_Crowd.mMaxSpectator, l_Timeline.m_InitialNumberOfSpectators + MAX_WAVE_SPECTATORS * l_Timeline.m_Sequences.Count);
		float l_Ratio = (float)l_Crowd.CurrentSpectators / Mathf.Max(1, l_Largest);

		int l_Stars = 0;
		while (l_Stars < m_StarRatios.Length && l_Ratio >= m_StarRatios[l_Stars])
		{
			++l_Stars;
		}
		return l_Stars;
	}

	public void OnClick_Continue()
	{
		Close();
		WindowManager.Instance.AddWindow(m_LevelUp ? WindowID.ID.AnimalLevelUpPopup : WindowID.ID.ResultPopup);
	}
	#endregion
}
