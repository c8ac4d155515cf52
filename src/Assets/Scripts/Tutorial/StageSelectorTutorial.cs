/*
 * Walks the player through picking stage 1 and then an animal. SelectStage1 turns off vertical
 * scrolling in the level selector and polls each frame for its stage 1 panel to point a hand at.
 * The go-to-stage-1 action moves to SelectAnimal, which raises the dolphin's energy to a floor and
 * polls for the animal window's continue button. Proceed switches state on these actions without
 * checking the current state, and the play action finishes the tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using DaltaZo;

public class StageSelectorTutorial : BaseTutorial
{
    public enum State
    {
        SelectStage1,
        SelectAnimal,
        Continue
    };

    private RectTransform m_CurrentTransform;
    private Vector2 m_CurrentOffset;

    public override TutorialState NextState()
    {
        return TutorialState.None;
    }

    protected override void InitStateMachine()
    {
        base.InitStateMachine();

        m_SM.AddState((int)State.SelectStage1);
        m_SM.AddCallback((int)State.SelectStage1, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD,   Enter_SelectStage1);
        m_SM.AddCallback((int)State.SelectStage1, DRAVATRO_StateMachine.StateMachine.CallbackType.UPDATE, Update_SelectStage1);

        m_SM.AddState((int)State.SelectAnimal);
        m_SM.AddCallback((int)State.SelectAnimal, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD,   Enter_SelectAnimal);
        m_SM.AddCallback((int)State.SelectAnimal, DRAVATRO_StateMachine.StateMachine.CallbackType.UPDATE, Update_SelectAnimal);

        m_SM.AddState((int)State.Continue);
        m_SM.AddCallback((int)State.Continue, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_Continue);

        m_SM.SetState((int)State.SelectStage1);
    }

    public override void Proceed(TutorialAction i_Action)
    {
        base.Proceed(i_Action);

        switch (i_Action)
        {
            case TutorialAction.StageSelector_GoToStage1:

                m_SM.SetState((int)State.SelectAnimal);
                
                break;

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

    private void Enter_SelectStage1()
    {
        RemoveHand(1);

        LevelSelectorWindow _Window = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.LevelSelectorWindow) as LevelSelectorWindow;
        
        // Scrolling is turned off only if the level selector is already open.
        if (_Window != null)
        {
            _Window.m_ScrollRect.vertical = false;
        }

        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.StageSelector_GoToStage1;
        ShowText(LocID.id_Tutorial_StageSelector_0, false, true, false);
    }

    private void Update_SelectStage1()
    {
        // GetStage1Panel is read once, and the stored transform is then reused for the hand each
        // frame.
        if (m_CurrentTransform == null)
        {
            LevelSelectorWindow _selectorPopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.LevelSelectorWindow) as LevelSelectorWindow;

            if (_selectorPopup != null)
            {
                m_CurrentTransform = _selectorPopup.GetStage1Panel;
                m_CurrentOffset = Vector3.zero;
            }
        }
        else
        {
            ShowHand(m_CurrentTransform, m_CurrentOffset);
        }
    }

    private void Enter_SelectAnimal()
    {
        // Raises the dolphin's energy to at least the standard loss value: with a loss of 0.2,
        // energy 0.1 becomes 0.2, and higher values stay unchanged.
        if (Singleton<ProgressionManager>.Instance.GetSeaAnimal(AnimalType.Dolphin).m_Energy < Singleton<GameplayValues>.Instance.m_EnergyLost_Standard)
        {
            Singleton<ProgressionManager>.Instance.GetSeaAnimal(AnimalType.Dolphin).m_Energy = Singleton<GameplayValues>.Instance.m_EnergyLost_Standard;
        }

        // Cleared so Update_SelectAnimal polls for the animal window rather than pointing at the
        // stage panel.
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
                // The text and target are set once when the animal window first appears, and later
                // frames only refresh the hand.
                ShowText(LocID.id_Tutorial_AnimalSelector_0, false, true, true);
                m_CurrentTransform = _animalSelectPopup.m_BtnContinue.GetComponent<RectTransform>();
                m_CurrentOffset = Vector3.zero;
            }
        }
    }

    private void Enter_Continue()
    {
        SelectAnimalWindow _animalSelectPopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.SelectAnimalWindow) as SelectAnimalWindow;

        // Keeps play as the current action and points at the continue button that
        // Update_SelectAnimal also targets.
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.PlayCustom_ClickPlay;
        ShowHand(_animalSelectPopup.m_BtnContinue.GetComponent<RectTransform>(), Vector3.zero);
    }

    //------------------------------------------------------------
}
