/*
 * Tutorials drive this window: they place hands, show or hide the text, play one gesture animation
 * at a time and fade the game. The Next button and the trainer choice both report back through
 * TutorialManager.ActionCompleted. Hands are picked by index into m_Hands, and animations by
 * HandAnim value into m_HandAnims.
 */
using DaltaZo;
using TMPro;
using UnityEngine;

/// <summary>
/// The tutorial's layer over the game: a text box (with a Next button when the tutorial waits for it), two pointing hands
/// placed on a world or a UI object, the animated hands of each gesture, the fade, and the choice of the trainer (saved in the
/// profile).
/// </summary>
public class TutorialPopup : Window
{
	/// <summary>
	/// Each value is its index in m_HandAnims, so the array must follow this order.
	/// </summary>
	public enum HandAnim
	{
		JumpDolphin,
		MoveDolphin,
		DailySpin,
		MoveProps,
		NurtureClick,
		NurtureRub,
		NurtureFeed,
		StatsGlow,
	}

	#region Members
	[Header("Tutorial Popup")]
	public RectTransform[] m_Hands;
	public GameObject[] m_HandAnims;
	public RectTransform m_TextBox;
	public TextMeshProUGUI m_Text;
	public GameObject m_BtnNext;
	/// <summary>
	/// Distance of the text box from its anchor; ShowText picks the sign of each axis.
	/// </summary>
	public Vector2 m_TextOffset = new Vector2(200.0f, 500.0f);
	public GameObject m_Fade;
	public GameObject m_ChooseTrainer;
	#endregion

	#region Hands
	public void ShowHandWorld(Vector3 i_WorldPos, int i_Hand, float i_ScaleX, float i_ScaleY)
	{
		// The point goes through the main camera to the screen and back out through the UI camera,
		// so the hand lies over the object as seen.
		Vector3 l_Screen = Camera.main.WorldToScreenPoint(i_WorldPos);
		ShowHand(i_Hand, WindowManager.Instance.UICamera.ScreenToWorldPoint(l_Screen), Vector2.zero, i_ScaleX, i_ScaleY);
	}

	public void ShowHandUI(RectTransform i_UIObj, Vector2 i_Offset, int i_Hand, float i_ScaleX, float i_ScaleY)
	{
		ShowHand(i_Hand, i_UIObj.position, i_Offset, i_ScaleX, i_ScaleY);
	}

	private void ShowHand(int i_Hand, Vector3 i_Position, Vector2 i_Offset, float i_ScaleX, float i_ScaleY)
	{
		RectTransform l_Hand = m_Hands[i_Hand];
		l_Hand.gameObject.SetActive(true);
		l_Hand.position = i_Position;
		// The offset is added after placing, in anchored units: (0, 50) moves the hand 50 up from
		// the object's position.
		l_Hand.anchoredPosition += i_Offset;
		// A negative scale mirrors the hand, e.g. -1 on x.
		l_Hand.localScale = new Vector3(i_ScaleX, i_ScaleY, 1.0f);
	}

	public void RemoveHand(int i_Hand)
	{
		m_Hands[i_Hand].gameObject.SetActive(false);
	}

	public void ShowHandAnim_JumpDolphin() { ShowHandAnim(HandAnim.JumpDolphin); }
	public void ShowHandAnim_MoveDolphin() { ShowHandAnim(HandAnim.MoveDolphin); }
	public void ShowHandAnim_DailySpin() { ShowHandAnim(HandAnim.DailySpin); }
	public void ShowHandAnim_MoveProps() { ShowHandAnim(HandAnim.MoveProps); }
	public void ShowHandAnim_NurtureClick() { ShowHandAnim(HandAnim.NurtureClick); }
	public void ShowHandAnim_NurtureRub() { ShowHandAnim(HandAnim.NurtureRub); }
	public void ShowHandAnim_NurtureFeed() { ShowHandAnim(HandAnim.NurtureFeed); }
	public void ShowNurtureAnim_StatsGlow() { ShowHandAnim(HandAnim.StatsGlow); }

	private void ShowHandAnim(HandAnim i_Anim)
	{
		// Clearing first keeps at most one gesture showing.
		RemoveHandAnims();
		m_HandAnims[(int)i_Anim].SetActive(true);
	}

	public void RemoveHandAnims()
	{
		foreach (GameObject l_Anim in m_HandAnims)
		{
			l_Anim.SetActive(false);
		}
	}
	#endregion

	#region Text
	public void ShowText(string i_Text, bool i_ShowButton, bool i_TopPos, bool i_RightPos)
	{
		m_TextBox.gameObject.SetActive(true);
		// For example, top-left with the default offset gives (-200, 500).
		m_TextBox.anchoredPosition = new Vector2(i_RightPos ? m_TextOffset.x : -m_TextOffset.x, i_TopPos ? m_TextOffset.y : -m_TextOffset.y);
		m_Text.text = i_Text;
		// Without the button the tutorial goes on from some other action.
		m_BtnNext.SetActive(i_ShowButton);
	}

	public void RemoveText()
	{
		m_TextBox.gameObject.SetActive(false);
	}

	public void OnClick_Next()
	{
		Singleton<TutorialManager>.Instance.ActionCompleted(TutorialAction.TutorialNext);
	}
	#endregion

	public void EnableFade(bool i_Enable)
	{
		m_Fade.SetActive(i_Enable);
	}

	public void ShowChooseTrainer()
	{
		m_ChooseTrainer.SetActive(true);
	}

	public void OnClick_TrainerBoy() { ChooseTrainer(Gender.Boy); }
	public void OnClick_TrainerGirl() { ChooseTrainer(Gender.Girl); }

	private void ChooseTrainer(Gender i_Gender)
	{
		// The gender is set before the action is reported, so the step run by ChooseTrainer_Choose
		// already sees it.
		Singleton<ProfileManager>.Instance.TrainerGender = i_Gender;
		m_ChooseTrainer.SetActive(false);
		Singleton<TutorialManager>.Instance.ActionCompleted(TutorialAction.ChooseTrainer_Choose);
	}

	/// <summary>Back does nothing while a tutorial shows.</summary>
	public override bool OnBackButton()
	{
		return true;
	}
}
