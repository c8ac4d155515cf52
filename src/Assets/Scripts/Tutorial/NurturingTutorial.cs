/*
 * Drives the nurturing tutorial as a chain of states on the base class's state machine m_SM. The
 * poke, rub and move prompts each wait in Proceed for their matching TutorialAction, then pass
 * through a timed Wait state before the next prompt. After the stats screen and the feed
 * selection, the player feeds twice, with a timed ShowEnergy pause in between, and the tutorial
 * ends when the quit action arrives in VisitOther. Enter_ callbacks run on state entry to set
 * TutorialManager's current action, show localized text and place hand hints. Update_ callbacks
 * advance the shared mTimeWait timer, which each timed state resets on entry.
 */
using UnityEngine;
using UnityEngine.UI;
using Nurture;
using DaltaZo;

public class NurturingTutorial : BaseTutorial
{
    /// <summary>
    /// Ids are cast to int for m_SM and count up from 0 in declaration order, so reordering members
    /// changes the ids that InitStateMachine registers.
    /// </summary>
    public enum State
    {
        Poke = 0,
        Wait_1,
        
        Rub,
        Wait_2,

        Move,
        Wait_3,

        Stats,
        SelectFeed,
        Feed,
        ShowEnergy,
        Feed_Again,
        VisitOther,
    };

    private RectTransform m_CurrentTransform;

    /// <summary>
    /// Seconds spent in the current timed state. Enter_Wait and Enter_ShowEnergy reset it, and
    /// their update callbacks add Time.deltaTime to it.
    /// </summary>
    private float mTimeWait;
    /// <summary>
    /// Threshold shared by Update_Wait and Update_ShowEnergy. The state advances on the first frame
    /// where mTimeWait is strictly greater than this value: with 0.5 s frames that is the fifth
    /// frame (2.5 &gt; 2.0), not the fourth (2.0).
    /// </summary>
    private float mTimeWaitTODO = 2.0f;

    public override TutorialState NextState()
    {
        return TutorialState.None;
    }

    protected override void InitStateMachine()
    {
        base.InitStateMachine();

        m_SM.AddState((int)State.Poke);
        m_SM.AddCallback((int)State.Poke, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_Poke);

        m_SM.AddState((int)State.Rub);
        m_SM.AddCallback((int)State.Rub, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_Rub);

        m_SM.AddState((int)State.Move);
        m_SM.AddCallback((int)State.Move, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_Move);

        m_SM.AddState((int)State.Stats);
        m_SM.AddCallback((int)State.Stats, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_Stats);

        m_SM.AddState((int)State.SelectFeed);
        m_SM.AddCallback((int)State.SelectFeed, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_SelectFeed);

        m_SM.AddState((int)State.Feed);
        m_SM.AddCallback((int)State.Feed, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_Feed);

        m_SM.AddState((int)State.ShowEnergy);
        m_SM.AddCallback((int)State.ShowEnergy, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_ShowEnergy);
        // ShowEnergy is the only non-wait state with an UPDATE callback, because it leaves on a
        // timer rather than on a player action.
        m_SM.AddCallback((int)State.ShowEnergy, DRAVATRO_StateMachine.StateMachine.CallbackType.UPDATE, Update_ShowEnergy);

        m_SM.AddState((int)State.Feed_Again);
        m_SM.AddCallback((int)State.Feed_Again, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_FeedAgain);

        m_SM.AddState((int)State.VisitOther);
        m_SM.AddCallback((int)State.VisitOther, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_VisitOther);

        // All three wait states share the same enter and update callbacks; Update_Wait reads
        // CurrentState to pick the prompt that follows.
        m_SM.AddState((int)State.Wait_1);
        m_SM.AddCallback((int)State.Wait_1, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_Wait);
        m_SM.AddCallback((int)State.Wait_1, DRAVATRO_StateMachine.StateMachine.CallbackType.UPDATE, Update_Wait);
        
        m_SM.AddState((int)State.Wait_2);
        m_SM.AddCallback((int)State.Wait_2, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_Wait);
        m_SM.AddCallback((int)State.Wait_2, DRAVATRO_StateMachine.StateMachine.CallbackType.UPDATE, Update_Wait);

        m_SM.AddState((int)State.Wait_3);
        m_SM.AddCallback((int)State.Wait_3, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, Enter_Wait);
        m_SM.AddCallback((int)State.Wait_3, DRAVATRO_StateMachine.StateMachine.CallbackType.UPDATE, Update_Wait);

        // Poke is the entry point of the chain.
        m_SM.SetState((int)State.Poke);
    }

    public override void Proceed(TutorialAction i_Action)
    {
        base.Proceed(i_Action);

        // Each case advances only when the machine is in the state expecting that action, so
        // repeated or out-of-order actions leave the state unchanged.
        switch (i_Action)
        {
            // Feed is accepted twice: from Feed it leads to the energy display, and from
            // Feed_Again it leads to the visit step.
            case TutorialAction.Nurturing_Feed:

                if (m_SM.CurrentState == (int)State.Feed)
                {
                    m_SM.SetState((int)State.ShowEnergy);
                }
                else if (m_SM.CurrentState == (int)State.Feed_Again)
                {
                    m_SM.SetState((int)State.VisitOther);
                }

                break;
            case TutorialAction.Nurturing_Poke:
                if (m_SM.CurrentState == (int)State.Poke)
                {
                    m_SM.SetState((int)State.Wait_1);
                }
                break;
            case TutorialAction.Nurturing_Rub:
                if (m_SM.CurrentState == (int)State.Rub)
                {
                    m_SM.SetState((int)State.Wait_2);
                }
                break;
            case TutorialAction.Nurturing_Move:
                if (m_SM.CurrentState == (int)State.Move)
                {
                    m_SM.SetState((int)State.Wait_3);
                }
                break;
            // TutorialNext is only acted on while the stats step is showing.
            case TutorialAction.TutorialNext:
                if (m_SM.CurrentState == (int)State.Stats)
                {
                    m_SM.SetState((int)State.SelectFeed);
                }
                break;
            case TutorialAction.ClickFeed:
                if (m_SM.CurrentState == (int)State.SelectFeed)
                {
                    m_SM.SetState((int)State.Feed);
                }
                break;

            case TutorialAction.ClickQuit:
                // The tutorial ends only from VisitOther; quitting in an earlier state does
                // nothing here.
                if (m_SM.CurrentState == (int)State.VisitOther)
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
        // Resets the shared timer and clears hand 0, the hand animations and the text, so no
        // prompt is shown during the pause.
        mTimeWait = 0.0f;
        RemoveHand(0);
        RemoveHandAnims();
        RemoveText();
    }

    private void Update_Wait()
    {
        mTimeWait += Time.deltaTime;

        if (mTimeWait > mTimeWaitTODO)
        {
            // Maps each wait to the prompt that follows it: Wait_1 goes to Rub, Wait_2 to Move and
            // Wait_3 to Stats. Any other state is left unchanged.
            switch (m_SM.CurrentState)
            {
                case (int)State.Wait_1:
                    m_SM.SetState((int)State.Rub);
                    break;
                case (int)State.Wait_2:
                    m_SM.SetState((int)State.Move);
                    break;
                case (int)State.Wait_3:
                    m_SM.SetState((int)State.Stats);
                    break;
                default:
                    break;
            }
        }
    }

    private void Enter_Poke()
    {
        // Records poke as the current action before showing its text and tap animation; the other
        // Enter_ methods follow the same order.
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.Nurturing_Poke;
        ShowText(LocID.id_Tutorial_Nurturing_01, false, true, false);
        RemoveHandAnims();
        ShowHandAnimNurtureClick();
    }

    private void Enter_Rub()
    {
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.Nurturing_Rub;
        ShowText(LocID.id_Tutorial_Nurturing_02, false, true, false);
        RemoveHandAnims();
        ShowHandAnimNurtureRub();
    }

    private void Enter_Move()
    {
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.Nurturing_Move;
        ShowText(LocID.id_Tutorial_Nurturing_03, false, true, false);

        // The cast result is used without a null check, so GetWindow must return a NurtureWindow
        // while Move is entered.
        NurtureWindow _Window = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.NurtureWindow) as NurtureWindow;

        RemoveHandAnims();
        // Anchors hand 0 on the feed button with a (3, 2) offset; Enter_Stats removes it.
        this.ShowHand(_Window.m_FeedBtn.GetComponent<RectTransform>(), new Vector2(3.0f, 2.0f), 0);
    }

    private void Enter_Stats()
    {
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.Nurturing_Stats;
        // Uses the two-argument ShowText form, unlike the other steps, and removes the hand left
        // over from Move before the stats glow starts.
        ShowText(LocID.id_Tutorial_Nurturing_04, true);
        RemoveHand(0);

        ShowNurtureAnimStatsGlow();
    }
    
    private void Enter_SelectFeed()
    {
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.ClickFeed;
        ShowText(LocID.id_Tutorial_Nurturing_05, false, true, false);
        RemoveHandAnims();

        NurtureWindow _Window = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.NurtureWindow) as NurtureWindow;

        // Points at the same feed button as Move, this time with no offset.
        this.ShowHand(_Window.m_FeedBtn.GetComponent<RectTransform>(), Vector2.zero);
    }

    private void Enter_Feed()
    {
        // Sets the current animal's energy to 1 minus the dolphin food gain, e.g. a gain of 0.25
        // gives 0.75.
        Singleton<ProgressionManager>.Instance.GetSeaAnimal(ProgressionManager.m_CurrentAnimalType).m_Energy = 1.0f - Singleton<GameplayValues>.Instance.m_EnergyGain_DolphinFood;

        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.Nurturing_Feed;
        ShowText(LocID.id_Tutorial_Nurturing_06, false, true, false);

        ShowHandAnimNurtureFeed();

        RemoveHand(0);
    }

    private void Enter_ShowEnergy()
    {
        // Restarts the shared timer for Update_ShowEnergy. No hand is placed, and the text flags
        // differ from the feed prompts.
        mTimeWait = 0.0f;
        ShowText(LocID.id_Tutorial_Nurturing_07, false, false, false);
        RemoveHandAnims();
    }

    private void Enter_FeedAgain()
    {
        // m_CurrentAction still holds Nurturing_Feed from Enter_Feed, because ShowEnergy does not
        // change it, so Proceed can recognise the second feed.
        ShowText(LocID.id_Tutorial_Nurturing_08, false, true, false);
        ShowHandAnimNurtureFeed();
    }
    
    private void Enter_VisitOther()
    {
        Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.ClickQuit;
        ShowText(LocID.id_Tutorial_Nurturing_09, false, false, true);

        // The hand is anchored on the feed minigame window's exit button, which is passed without
        // GetComponent, and the cast result is used without a null check.
        MinigameFeedWindow _Window = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MinigameFeedWindow) as MinigameFeedWindow;
        ShowHand(_Window.m_ExitBtn, Vector2.zero, 0, 1.0f, -1.0f);

        RemoveHandAnims();
    }

    private void Update_ShowEnergy()
    {
        mTimeWait += Time.deltaTime;

        // Uses the same strict-greater threshold as Update_Wait, then moves to Feed_Again.
        if (mTimeWait > mTimeWaitTODO)
        {
            m_SM.SetState((int)State.Feed_Again);
        }
    }

    //------------------------------------------------------------
}
