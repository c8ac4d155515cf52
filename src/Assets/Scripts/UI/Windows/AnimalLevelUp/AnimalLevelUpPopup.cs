/*
 * Shows the level-up popup for the sea animal held in ProgressionManager.m_CurrentAnimalType, so
 * that type must be set before the window starts. Start fills the localized labels, the title with
 * name and level, the speed and jump pips for the current level, the icon and the progress fill,
 * then plays a sound and tells the tutorial. Confirming, by the OK button or by back outside the
 * tutorial, closes the popup and adds the result popup only when no hunt or ball minigame window
 * is present.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using RenneVan;
using DaltaZo;
using Nurture;

public class AnimalLevelUpPopup : Window
{
    [Header("Animal Level Up Popup")]
    public TextMeshProUGUI m_Title;
    public GameObject[] m_StatSpeed;
    public TextMeshProUGUI m_AddSpeed;
    public RectTransform m_AddTransSpeed;

    public GameObject[] m_StatJump;
    public TextMeshProUGUI m_AddJump;
    public RectTransform m_AddTransJump;

    public TextMeshProUGUI m_NameAnimal;
    public TextMeshProUGUI m_LevelAnimal;

    public Image m_IconAnimal;
    public Image m_LevelProgression;

    [Header("Localization")]
    public TextMeshProUGUI m_TitleLabel;
    public TextMeshProUGUI m_ButtonLabel;

    protected override void Start()
    {
        base.Start();
        m_TitleLabel.text  = Singleton<LocalizationManager>.Instance.GetString(LocID.id_AnimalLevelUpPopup_Title);
        m_ButtonLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_AnimalLevelUpPopup_Button);

        var lSeaAnimal = Singleton<ProgressionManager>.Instance.GetSeaAnimal(ProgressionManager.m_CurrentAnimalType);

        string lName  = Singleton<LocalizationManager>.Instance.GetString(lSeaAnimal.Data.m_NameLocID);
        string lLevel = lSeaAnimal.m_Level.ToString();

        // The Info string takes the localized animal name as {0} and the level number as {1}.
        m_Title.text      = string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_AnimalLevelUpPopup_Info), lName, lLevel);


        int lSpeed = lSeaAnimal.Data.GetSpeedValue(lSeaAnimal.m_Level);
        int lJump  = lSeaAnimal.Data.GetJumpValue(lSeaAnimal.m_Level);

        const float lCooseIcon = 80f;
        const float lStep      = 11;

        // Places each "+1" label just past the lit pips, at 80 plus 11 per stat point, so a speed
        // of 3 gives 80 + 3 * 11 = 113.
        float lSpeedValue = lCooseIcon + (float)lSpeed * lStep;
        float lJumpValue  = lCooseIcon + (float)lJump  * lStep;
        
        // Only the x of offsetMin changes; the existing y is kept.
        m_AddTransSpeed.offsetMin = new Vector2(lSpeedValue, m_AddTransSpeed.offsetMin.y);
        m_AddTransJump.offsetMin  = new Vector2(lJumpValue,  m_AddTransJump.offsetMin.y);

        // Pip i is shown when i is below the stat value, so a value of 3 lights elements 0 to 2,
        // and a value above the array length lights them all.
        for (int i = 0; i < m_StatSpeed.Length; ++i)
        {
            m_StatSpeed[i].SetActive(i < lSpeed);
        }

        for (int i = 0; i < m_StatJump.Length; ++i)
        {
            m_StatJump[i].SetActive(i < lJump);
        }

        m_AddSpeed.text = "+1";
        m_AddJump.text  = "+1";

        m_NameAnimal.text  = lName;
        m_LevelAnimal.text = lLevel;

        m_IconAnimal.sprite        = lSeaAnimal.Data.m_IconAnimal.Load<Sprite>();
        m_LevelProgression.fillAmount = lSeaAnimal.LevelProgression();
        
        AudioManager.Instance.Play(AudioID_Global.ui_animals_levelup);
        
        TutorialManager.Instance.AnimalLevelUp();
    }

    public override bool OnBackButton ()
    {
        // During the tutorial the back press is still consumed by returning true, but the popup
        // stays open.
        if (!TutorialManager.Instance.InTutorial())
        {
            OnClick_OK();
        }
        return true;
    }


    public void OnClick_OK()
    {
        Close(false);

        MinigameHuntWindow lHuntWindow = WindowManager.Instance.GetWindow (WindowID.ID.MinigameHuntWindow) as MinigameHuntWindow;
        MinigameBallWindow lBallWindow = WindowManager.Instance.GetWindow (WindowID.ID.MinigameBallWindow) as MinigameBallWindow;
        // The result popup is added only when neither minigame window is found.
        if (lHuntWindow == null && lBallWindow == null)
        {
            WindowManager.Instance.AddWindow(WindowID.ID.ResultPopup);
        }
    }
}
