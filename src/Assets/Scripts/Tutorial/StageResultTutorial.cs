/*
 * Guides the player from a stage result toward nurturing. GoToNurture polls each frame for the
 * result popup or the level selector and points a hand at its nurture button. Finding the level
 * selector sets m_NeedSelectAnimal, so the nurture click leads into animal selection instead of
 * ending the tutorial. SelectAnimal waits for the animal window and points at its continue button,
 * and the play action ends the tutorial in any state.
 */
using UnityEngine;
using UnityEngine.UI;
using DaltaZo;

public class StageResultTutorial : BaseTutorial
{
    public enum State
    {
        GoToNurture,
        SelectAnimal,
        Continue
    };

    private RectTransform m_CurrentTransform;
    private Vector2 m_CurrentOffset;

    /// <summary>
    /// Set only in Update_GoToNurture when the level selector is found. Proceed reads it to decide
    /// whether a nurture click finishes the tutorial or goes to SelectAnimal.
    /// </summary>
    private bool m_NeedSelectAnimal;

    public override TutorialState NextState()
    {
        return TutorialState.None;
    }
    
    protected override void InitStateMachine()
    {
        base.InitStateMachine();

        m_SM.AddState((int)State.GoToNurture);
        m_SM.AddCallback((int)State.GoToNurture, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD,   Enter_GoToNurture);
        m_SM.AddCallback((int)State.GoToNurture, DRAVATRO_StateMachine.StateMachine.CallbackType.UPDATE, Update_GoToNurture);

        m_SM.AddState((int)State.SelectAnimal);
        m_SM.AddCallback((int)State.SelectAnimal, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD,   Enter_SelectAnimal);
        m_SM.AddCallback((int)State.SelectAnimal, DRAVATRO_StateMachine.StateMachine.CallbackType.UPDATE, Update_SelectAnimal);

        m_SM.AddState((int)State.Continue);
        m_SM.AddCallback((int)State.Continue, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_Continue);

        m_SM.SetState((int)State.GoToNurture);
    }
    
    public override void Proceed(TutorialAction i_Action)
    {
        base.Proceed(i_Action);

        switch (i_Action)
        {
            case TutorialAction.ClickNurture:

                if (!m_NeedSelectAnimal)
                {
                    FinishTutorial();
                    EnablePopupInstant(true);
                }
                else
                {
                    m_SM.SetState((int)State.SelectAnimal);
                }
                
                break;

            // Unlike ClickNurture, this case and the next do not depend on the current state or
            // flag.
            case TutorialAction.PlayCustom_SelectAnimal:

                m_SM.SetState((int)State.Continue);

                break;

            case TutorialAction.PlayCustom_ClickPlay:
                FinishTutorial();
                EnablePopupInstant(true);
                break;

            default:

                break;
        }
    }

    private void Enter_GoToNurture()
    {   
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.ClickNurture;

        // The last ShowText flag is true only when the level selector window exists.
        if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.LevelSelectorWindow) == null)
        {
            ShowText(LocID.id_Tutorial_StageResult_0, false, true, false);
        }
        else
        {
            ShowText(LocID.id_Tutorial_StageResult_0, false, true, true);
        }

        m_CurrentOffset = Vector2.zero;
    }

    private void Update_GoToNurture()
    {
        // Polls until a target is found. The level selector is checked after the result popup, so
        // if both exist, its nurture button wins and m_NeedSelectAnimal is set.
        if (m_CurrentTransform == null)
        {
            ResultPopup _resultPopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ResultPopup) as ResultPopup;

            if (_resultPopup != null)
            {
                m_CurrentTransform = _resultPopup.m_BtnNurture.GetComponent<RectTransform>();
            }

            LevelSelectorWindow _selectorPopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.LevelSelectorWindow) as LevelSelectorWindow;

            if (_selectorPopup != null)
            {
                // Vertical scrolling is turned off while the hand points at this button.
                _selectorPopup.m_ScrollRect.vertical = false;
                m_CurrentTransform = _selectorPopup.m_BtnNurture;
                m_NeedSelectAnimal = true;
            }
        }
        else
        {
            // Once a target is known, the hand is re-placed every frame.
            ShowHand(m_CurrentTransform, m_CurrentOffset);
        }
    }

    private void Enter_SelectAnimal()
    {   
        // Raises the dolphin's energy to at least the standard loss value: with a loss of 0.2,
        // energy 0.1 becomes 0.2, and 0.5 is left as it is.
        if (Singleton<ProgressionManager>.Instance.GetSeaAnimal(AnimalType.Dolphin).m_Energy < Singleton<GameplayValues>.Instance.m_EnergyLost_Standard)
        {
            Singleton<ProgressionManager>.Instance.GetSeaAnimal(AnimalType.Dolphin).m_Energy = Singleton<GameplayValues>.Instance.m_EnergyLost_Standard;
        }

        // Cleared so Update_SelectAnimal starts polling for the animal window instead of reusing
        // the nurture button.
        m_CurrentTransform = null;
        RemoveText();

        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.PlayCustom_ClickPlay;
    }

    private void Update_SelectAnimal()
    {
        if (m_CurrentTransform != null)
        {
            ShowHand(m_CurrentTransform, m_CurrentOffset);
        }
        else
        {
            SelectAnimalWindow _animalSelectPopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.SelectAnimalWindow) as SelectAnimalWindow;

            if (_animalSelectPopup != null)
            {
                // Text, target and offset are set together the first time the window is seen;
                // after that only the hand is refreshed.
                ShowText(LocID.id_Tutorial_AnimalSelector_0, false, true, true);
                m_CurrentTransform = _animalSelectPopup.m_BtnContinue.GetComponent<RectTransform>();
                m_CurrentOffset = Vector3.zero;
            }
        }
    }

    private void Enter_Continue()
    {
        SelectAnimalWindow _animalSelectPopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.SelectAnimalWindow) as SelectAnimalWindow;
              
        // Points at the same continue button that Update_SelectAnimal targets, and keeps play as
        // the current action.
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.PlayCustom_ClickPlay;
        ShowHand(_animalSelectPopup.m_BtnContinue.GetComponent<RectTransform>(), Vector3.zero);
    }

    //------------------------------------------------------------
}
