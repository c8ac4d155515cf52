/*
 * Runs the first stage's guided sequence on m_SM. It starts in Wait with the HUD pause button
 * disabled and moves forward as Proceed receives rotate, move-building and sequence-complete
 * actions, each accepted only in particular states. Enter_ callbacks set TutorialManager's current
 * action and show or clear text and hand animations. In Fishes and ThirdSequence they also report
 * a move-building completion to TutorialManager with a delay argument. The tutorial finishes when
 * a move-building action arrives in ThirdSequence.
 */
using UnityEngine;
using UnityEngine.UI;
using DaltaZo;

public class Stage1Tutorial : BaseTutorial
{
    /// <summary>
    /// Members are numbered from 0 in declaration order, which is not the order in which Proceed
    /// walks through them.
    /// </summary>
    public enum State
    {
        Wait,
        FirstSequence,
        WaitSequenceTwo,
        Fishes,
        FishesTop,
        FishesClear,
        SecondSequence,
        WaitSequenceThree,
        WaitFishes,
        ThirdSequence,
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
        m_SM.AddState((int)State.Wait);

        m_SM.AddState((int)State.Wait);
        m_SM.AddCallback((int)State.Wait, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_Wait);

        m_SM.AddState((int)State.FirstSequence);
        m_SM.AddCallback((int)State.FirstSequence, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_FirstSequence);

        m_SM.AddState((int)State.Fishes);
        m_SM.AddCallback((int)State.Fishes, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_Fishes);

        m_SM.AddState((int)State.FishesTop);
        m_SM.AddCallback((int)State.FishesTop, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_FishesTop);

        m_SM.AddState((int)State.SecondSequence);
        m_SM.AddCallback((int)State.SecondSequence, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_SecondSequence);

        m_SM.AddState((int)State.WaitFishes);
        m_SM.AddCallback((int)State.WaitFishes, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_WaitFishes);

        m_SM.AddState((int)State.FishesClear);
        m_SM.AddCallback((int)State.FishesClear, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_FishesClear);

        m_SM.AddState((int)State.ThirdSequence);
        m_SM.AddCallback((int)State.ThirdSequence, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_ThirdSequence);

        m_SM.AddState((int)State.WaitSequenceTwo);
        m_SM.AddCallback((int)State.WaitSequenceTwo, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_WaitSequenceTwo);

        m_SM.AddState((int)State.WaitSequenceThree);
        m_SM.AddCallback((int)State.WaitSequenceThree, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_WaitSequenceThree);

        // Wait is the only state before the first rotate action.
        m_SM.SetState((int)State.Wait);

        // Set after SetState, so on start the current action is rotate, the action that leaves
        // Wait.
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.BuildTutorial_Rotate;
    }

    /// <summary>
    /// Gives outside code read access to the state machine.
    /// </summary>
    public DRAVATRO_StateMachine.StateMachine myStateMachine
    {
        get
        {
            return m_SM;
        }
    }

    public override void Proceed(TutorialAction i_Action)
    {
        // Every branch checks CurrentState, so an action arriving outside its expected state
        // leaves the machine where it is.
        base.Proceed(i_Action);

        switch (i_Action)
        {
            // Only ends the second wait, starting the fish phase.
            case TutorialAction.Stage_SequenceComplete:

                if (m_SM.CurrentState == (int)State.WaitSequenceTwo)
                {
                    m_SM.SetState((int)State.Fishes);
                }

                break;

            // Rotate drives three exits: Wait to FirstSequence, WaitSequenceThree to
            // ThirdSequence, and any of Fishes, FishesTop or FishesClear to SecondSequence.
            case TutorialAction.BuildTutorial_Rotate:

                if (m_SM.CurrentState == (int)State.Wait)
                {
                    m_SM.SetState((int)State.FirstSequence);
                }
                else if (m_SM.CurrentState == (int)State.WaitSequenceThree)
                {
                    m_SM.SetState((int)State.ThirdSequence);
                }
                else if (m_SM.CurrentState == (int)State.FishesClear || m_SM.CurrentState == (int)State.Fishes || m_SM.CurrentState == (int)State.FishesTop)
                {
                    m_SM.SetState((int)State.SecondSequence);
                }

                break;

            // Move-building ends both player sequences and steps Fishes to FishesTop to
            // FishesClear. From ThirdSequence it finishes the tutorial.
            case TutorialAction.BuildTutorial_MoveBuilding:

                if (m_SM.CurrentState == (int)State.FirstSequence)
                {
                    m_SM.SetState((int)State.WaitSequenceTwo);
                }
                else if (m_SM.CurrentState == (int)State.SecondSequence)
                {
                    m_SM.SetState((int)State.WaitSequenceThree);
                }
                else if (m_SM.CurrentState == (int)State.Fishes)
                {
                    m_SM.SetState((int)State.FishesTop);
                }
                else if (m_SM.CurrentState == (int)State.FishesTop)
                {
                    m_SM.SetState((int)State.FishesClear);
                }
                else if (m_SM.CurrentState == (int)State.ThirdSequence)
                {
                    FinishTutorial();
                    EnablePopupInstant(true);
                }

                break;
            default:

                break;
        }
    }

    //------------------------------------------------------------

    private void Enter_Wait()
    {
        ShowHudWindow _Window = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ShowHudWindow) as ShowHudWindow;

        // The HUD may not be open yet; the pause button is disabled only when the window is found.
        if (_Window != null)
        {
            _Window.m_BtnPause.GetComponent<EventButton>().disabled = true;
        }
    }

    private void Enter_FirstSequence()
    {  
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.BuildTutorial_MoveBuilding;
        ShowText(LocID.id_Tutorial_Stage1_0, false, true, false);
        ShowHandAnimMoveDolphin();
    }

    private void Enter_Fishes()
    {
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.BuildTutorial_MoveBuilding;
        // Reports a move-building completion with 1.75 as its delay argument. Handled while still
        // in Fishes, that action leads to FishesTop without input from the player.
        Singleton<TutorialManager>.Instance.ActionCompleted(TutorialAction.BuildTutorial_MoveBuilding, 1.75f);

        RemoveText();
        RemoveHandAnims();
    }

    private void Enter_FishesTop()
    {
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.BuildTutorial_MoveBuilding;
        // Keeps move-building as the current action, so the next such action leads to FishesClear.
        ShowText(LocID.id_Tutorial_Stage1_1, false, true, true);
    }

    private void Enter_SecondSequence()
    {   
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.BuildTutorial_MoveBuilding;
        ShowText(LocID.id_Tutorial_Stage1_2, false, false, false);
        ShowHandAnimJumpDolphin();
    }

    private void Enter_WaitFishes()
    {
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.Stage_SequenceComplete;

        RemoveText();
        RemoveHandAnims();
    }

    private void Enter_FishesClear()
    {
        // Switches the current action to rotate, the action that takes FishesClear to
        // SecondSequence.
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.BuildTutorial_Rotate;

        RemoveText();
        RemoveHandAnims();
    }

    private void Enter_ThirdSequence()
    {
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.BuildTutorial_MoveBuilding;
        ShowText(LocID.id_Tutorial_Stage1_3, false, false, false);
        // Reports a move-building completion with a 3.0 delay argument; in ThirdSequence that
        // action finishes the tutorial.
        Singleton<TutorialManager>.Instance.ActionCompleted(TutorialAction.BuildTutorial_MoveBuilding, 3.0f);
    }

    private void Enter_WaitSequenceTwo()
    {
        // The wait states only clear the prompt and are left through Proceed.
        RemoveText();
        RemoveHandAnims();
    }

    private void Enter_WaitSequenceThree()
    {
        RemoveText();
        RemoveHandAnims();
    }

    //------------------------------------------------------------
}
