/*
 * Shows the ball minigame's HUD. The window shows either a progression bar or a level and XP bar,
 * never both: SetProgression and SetExperience each switch one on and the other off. Update moves
 * each bar toward its target rather than jumping. The progression bar changes by 1.5 per second.
 * After a 1 s delay, the XP bar changes by 1 per second and wraps through a level-up. ShowHand
 * places tutorial hand animations over world objects by converting between the scene camera and
 * the UI camera.
 */
#region Using Directives

using TMPro;
using UnityEngine;
using UnityEngine.UI;

#endregion
namespace Nurture
{
    public class MinigameBallWindow : DaltaZo.Window
    {
        #region Variables

        [Header("Level Display")]
        public GameObject m_LevelDisplay;
        public TextMeshProUGUI m_LabelLevel;
        public Image m_FillLevel;
        private ProgressionManager.SeaAnimal m_Animal;
        /// <summary>
        /// Delay in seconds before the XP bar starts moving after SetExperience.
        /// </summary>
        private float m_TimeWait_ToDO = 1f;
        /// <summary>
        /// Seconds elapsed since SetExperience; reset to 0 there.
        /// </summary>
        private float m_TimeWait_Done;
        private float m_TargetXP;
        private float m_CurrentFillXP;
        public Animator m_GainXP;
        public Animator m_BarXP;

        [Header("Progression")]
        public GameObject m_Progression;
        public Image m_FillImage;
        public float m_MinValue;
        public float m_MaxValue;
        private float m_Target;
        private float m_CurrentFill;

        [Header("Hand Anims")]
        public GameObject m_HandAnim_Click;
        public GameObject m_HandAnim_Swipe;
        private Camera m_MainCam;
        private Camera m_UICam;

        public EventButton m_HomeBtn;

        #endregion Variables

        protected override void Awake()
        {
            base.Awake();
            m_UICam = DaltaZo.WindowManager.Instance.UICamera;
            m_MainCam = NurtureSystem.Instance.m_Camera.GetComponent<Camera>();

            m_LevelDisplay.SetActive(false);
            m_Progression.SetActive(true);
            // m_Target still has its default here unless set earlier, so the bar starts at that
            // value.
            m_CurrentFill = m_Target;
            SetFillValue(m_CurrentFill);
        }

        public override bool OnBackButton()
        {
            // The hardware back button follows the home button: ignored while it is disabled.
            if (!m_HomeBtn.disabled)
            {
                RenneVan.AudioManager.Instance.Play(RenneVan.AudioID_Global.ui_clic, null);
                OnClick_Quit();
            }
            return true;
        }

        public void OnClick_Quit()
        {
            NurtureSystem.Instance.m_Context.m_Character.OnMinigameEnd();
        }

        protected override void Update()
        {
            base.Update();
            if (m_Progression.activeInHierarchy)
            {
                // Moves 1.5 units per second toward the target and clamps so it never overshoots;
                // from 0 to 0.6 this takes 0.4 s.
                if (m_CurrentFill < m_Target)
                {
                    m_CurrentFill += Time.deltaTime * 1.5f;
                    if (m_CurrentFill > m_Target) m_CurrentFill = m_Target;
                    SetFillValue(m_CurrentFill);
                }
                else if (m_CurrentFill > m_Target)
                {
                    m_CurrentFill -= Time.deltaTime * 1.5f;
                    if (m_CurrentFill < m_Target) m_CurrentFill = m_Target;
                    SetFillValue(m_CurrentFill);
                }
            }

            if (m_LevelDisplay.activeInHierarchy)
            {
                m_TimeWait_Done += Time.deltaTime;
                if (m_TimeWait_Done > m_TimeWait_ToDO)
                {
                    if (m_CurrentFillXP < m_TargetXP)
                    {
                        m_CurrentFillXP += Time.deltaTime * 1.0f;
                        if (m_CurrentFillXP > m_TargetXP) m_CurrentFillXP = m_TargetXP;
                        m_FillLevel.fillAmount = m_CurrentFillXP;
                    }
                    else if (m_CurrentFillXP > m_TargetXP)
                    {
                        m_CurrentFillXP += Time.deltaTime * 1.0f;

                        if (m_CurrentFillXP >= 1)
                        {
                            m_CurrentFillXP = 0;
                            m_LabelLevel.text = m_Animal.m_Level.ToString();
                            DaltaZo.WindowManager.Instance.AddWindow(DaltaZo.WindowID.ID.AnimalLevelUpPopup);
                        }
                        m_FillLevel.fillAmount = m_CurrentFillXP;
                    }
                    else if (m_CurrentFillXP == m_TargetXP)
                    {
                        // The bar marker's animator gets "OFF" once the fill has reached its
                        // target.
                        m_BarXP.SetTrigger("OFF");
                    }
                    SetBarXP();
                }
            }
        }

        private void SetBarXP()
        {
            Vector2 barPos = m_FillLevel.GetComponent<RectTransform>().anchoredPosition;
            float width = m_FillLevel.GetComponent<RectTransform>().rect.width;
            // Moves the marker from the bar's centre to the fill edge, taking the bar's pivot as
            // centred; width 200 and fill 0.25 give an offset of −100 + 50 = −50.
            barPos.x += (-0.5f * width) + (width * m_CurrentFillXP);
            m_BarXP.GetComponent<RectTransform>().anchoredPosition = barPos;
        }

        public void HideProgression()
        {
            m_Progression.SetActive(false);
        }

        /// <summary>
        /// Sets the bar's target value; on first showing, the bar restarts from 0 and Update
        /// animates it upward.
        /// </summary>
        public void SetProgression(float _target)
        {
            m_Target = _target;
            if (m_LevelDisplay.activeInHierarchy)
            {
                m_LevelDisplay.SetActive(false);
            }
            if (!m_Progression.activeInHierarchy)
            {
                m_Progression.SetActive(true);
                SetFillValue(0);
                m_CurrentFill = 0;
            }
        }

        public void HomeDisable(bool _disable)
        {
            m_HomeBtn.disabled = _disable;
        }

        private void SetFillValue(float i_Value)
        {
            // Maps a 0 to 1 value onto the image's [m_MinValue, m_MaxValue] range; min 0.1, max
            // 0.9, value 0.5 gives 0.5.
            float _pct = (m_MaxValue - m_MinValue);
            m_FillImage.fillAmount = m_MinValue + (_pct * i_Value);
        }

        /// <summary>
        /// The bar and level label are set from the animal's state before GainExp, and m_TargetXP
        /// is read after it. Update then animates the difference, including the wrap on level-up.
        /// GainExp must run after the display is set up, or the starting point would already
        /// include the gain.
        /// </summary>
        public void SetExperience(int _exp)
        {
           if (!m_LevelDisplay.activeInHierarchy)
            {
                m_LevelDisplay.SetActive(true);
            }
            if (m_Progression.activeInHierarchy)
            {
                m_Progression.SetActive(false);
            }
            m_Animal = Singleton<ProgressionManager>.Instance.GetSeaAnimal(ProgressionManager.m_CurrentAnimalType);
            m_LabelLevel.text = m_Animal.m_Level.ToString();
            m_FillLevel.fillAmount = m_Animal.LevelProgression();
            m_CurrentFillXP = m_FillLevel.fillAmount;

            m_GainXP.SetTrigger("XPGain");
            SetBarXP();
            m_BarXP.SetTrigger("ON");

            m_TimeWait_Done = 0;
            m_Animal.GainExp(_exp, true);
            m_TargetXP = m_Animal.LevelProgression();
        }

        public void HideExperience()
        {
            m_LevelDisplay.SetActive(false);
        }

        public enum HandType
        {
            click, Swipe
        }

        public void ShowHand(Transform _target, HandType _type, bool _Show)
        {
            if (_Show)
            {
                // The target's world position becomes a screen point on the scene camera, then a
                // world point on the UI camera, so the hand sits over the object on screen.
                Vector3 _pos = m_MainCam.WorldToScreenPoint(_target.position);
                Vector3 _pos2 = m_UICam.ScreenToWorldPoint(_pos);
                switch (_type)
                {
                    case HandType.click:
                        m_HandAnim_Click.SetActive(true);
                        m_HandAnim_Click.transform.position = _pos2;
                        break;
                    case HandType.Swipe:
                        m_HandAnim_Swipe.SetActive(true);
                        m_HandAnim_Swipe.transform.position = _pos2;
                        break;
                }
            }
            else
            {
                // Hiding ignores the type and turns off both hands.
                m_HandAnim_Click.SetActive(false);
                m_HandAnim_Swipe.SetActive(false);
            }
        }
    }
}
